/*
 * Heals the player from an ally: after a cooldown, if the player's health is at or below a
 * threshold, it fires the Heal animation trigger. Update finds the player's CharLife by tag, keeps
 * this character out of stun and advances the timer. Heal restores health, clears the player's
 * stun, spawns bone-attached particles and plays a sound at the player.
 */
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

    private void Update()
    {
        // The lookup repeats until a CharLife is found, and the frame that finds it returns early,
        // so healing checks start on the next frame.
        if (_playerCharLife == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            _playerCharLife = player.GetComponent<CharLife>();
            return;
        }

        if (_tpc.TPCState is StunState)
            _tpc.SetStun(false, 0f, 0f);

        // Only CheckHeal resets the timer, so once it reaches _healCoolDown (3 s by default) the
        // check runs every frame until health drops low enough.
        if (_healTimer < _healCoolDown)
            _healTimer += Time.deltaTime;
        else
            CheckHeal();
    }

    private void CheckHeal()
    {
        if (_playerCharLife.currentHealth > _minHpToHeal)
            return;

        _animator.SetTrigger(_healtrigger);
        _healTimer = 0f;
    }

    public void Heal()
    {
        _playerCharLife.TakeDamage(-_effectForce);
        _playerCharLife.GetComponent<GTAThirdPersonCharacter>().SetStun(false, 0f, 0f);

        Transform handBone = _animator.GetBoneTransform(HumanBodyBones.RightHand);
        // Each particle effect is parented to its bone so it follows the animation, and is
        // destroyed once its main duration has passed.
        ParticleSystem handParticles = Instantiate(_particleInHand, handBone.position, _particleInHand.transform.rotation, handBone);
        Destroy(handParticles.gameObject, handParticles.main.duration);

        Transform chestBone = _playerCharLife.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Chest);
        ParticleSystem chestParticles = Instantiate(_healParticles, chestBone.position, _healParticles.transform.rotation, chestBone);
        Destroy(chestParticles.gameObject, chestParticles.main.duration);

        AudioSource.PlayClipAtPoint(_healSound, _playerCharLife.transform.position, MSound.volume);
    }
}
