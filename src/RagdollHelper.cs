using UnityEngine;

/// <summary>
/// Knock-down of a character: while ragdolled it lies and cannot move; the living get up after
/// _getUpTime.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
    [SerializeField] private float _getUpTime = 2f;

    private bool _ragdolled;
    private float _getUpTimer;
    private CharLife _life;
    private Animator _animator;

    public bool ragdolled
    {
        get { return _ragdolled; }
        set
        {
            _ragdolled = value;
            _getUpTimer = _getUpTime;
            if (_animator)
                _animator.SetBool("Ragdolled", value);
        }
    }

    private void Awake()
    {
        _life = GetComponent<CharLife>();
        _animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (!_ragdolled || (_life && _life.CurrentHealth <= 0))
            return;
        _getUpTimer -= Time.deltaTime;
        if (_getUpTimer <= 0)
            ragdolled = false;
    }
}
