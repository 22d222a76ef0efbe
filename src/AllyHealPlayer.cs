using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class AllyHealPlayer : MonoBehaviour 
{
    private CharLife _playerCharLife;
    private GTAThirdPersonCharacter _tpc;
    private Animator _animator;
    [SerializeField] private ParticleSystem _particleInHand;
    [SerializeField] private ParticleSystem _healParticles;
    [SerializeField] private AudioClip _healSound;
    [SerializeField] private float _healTimer;
    [SerializeField] private float _effectForce = 10f;
    [SerializeField] private float _minHpToHeal = 50f;
    [SerializeField] private float _healCoolDown = 3f;
    private string _healtrigger = "Heal";

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _tpc = GetComponent<GTAThirdPersonCharacter>();
    }

    /// <summary>
    /// Finds the player lazily on the first frame and skips that frame's logic; throws if no object
    /// is tagged "Player".
    /// </summary>
    private void Update()
    {
        if (_playerCharLife == null)
        {
            GameObject _player = GameObject.FindGameObjectWithTag("Player");
            _playerCharLife = _player.GetComponent<CharLife>();
            return;
        }

        // The ally is never left stunned.
        if (_tpc.TPCState is StunState)
            _tpc.SetStun(false, 0f, 0f);

        // The cooldown counts up to _healCoolDown, then a heal is tried every frame until one
        // triggers.
        if (_healTimer < _healCoolDown)
            _healTimer += Time.deltaTime;
        else
            CheckHeal();
    }

    private void CheckHeal()
    {
        // Heals only at or below _minHpToHeal; the timer stays full so the check repeats each
        // frame.
        if (_playerCharLife.currentHealth > _minHpToHeal)
            return;

        _animator.SetTrigger(_healtrigger);
        _healTimer = 0f;
    }

    /// <summary>
    /// Called from the heal animation; negative damage adds health, e.g. _effectForce 10 restores
    /// 10 HP.
    /// </summary>
    public void Heal()
    {
        _playerCharLife.TakeDamage(-_effectForce);
        _playerCharLife.GetComponent<GTAThirdPersonCharacter>().SetStun(false, 0f, 0f);

        Transform bone = _animator.GetBoneTransform(HumanBodyBones.RightHand);
        ParticleSystem ps = Instantiate(_particleInHand, bone.position, _particleInHand.transform.rotation, bone);
        // Both effects are parented to bones so they move with the hands and chest, and are
        // removed after one cycle.
        Destroy(ps.gameObject, ps.main.duration);

        Transform bone2 = _playerCharLife.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Chest);
        ParticleSystem ps2 = Instantiate(_healParticles, bone2.position, _healParticles.transform.rotation, bone2);
        Destroy(ps2.gameObject, ps2.main.duration);

        AudioSource.PlayClipAtPoint(_healSound, _playerCharLife.transform.position, MSound.volume);
    }
}
