using UnityEngine;

/// <summary>
/// A gun: from StartAttack to StopAttack it fires at the owner's AimTargetPos every _fireInterval
/// while WeaponAmmo lasts.
/// </summary>
public class RangedWeapon : Weapon
{
    [SerializeField] private float _fireInterval = 0.3f;
    [SerializeField] private float _range = 100f;

    private bool _attacking;
    private float _strength;
    private float _nextShotTime;

    public float Range { get { return _range; } }

    public override void StartAttack(float strength)
    {
        _attacking = true;
        _strength = strength;
    }

    public override void StopAttack()
    {
        _attacking = false;
    }

    private void Update()
    {
        if (!_attacking || Time.time < _nextShotTime)
            return;
        if (WeaponAmmo <= 0)
        {
            _attacking = false;
            return;
        }
        _nextShotTime = Time.time + _fireInterval;
        Fire();
    }

    /// <summary>
    /// Spends a bullet and damages what the shot hits first, skipping the shooter itself.
    /// </summary>
    private void Fire()
    {
        WeaponAmmo--;
        Transform owner = Owner.transform;
        Vector3 direction = Owner.AimTargetPos - transform.position;
        RaycastHit[] hits = Physics.RaycastAll(transform.position, direction, _range);
        DestroyableObject victim = null;
        float nearest = float.MaxValue;
        foreach (RaycastHit hit in hits)
        {
            if (hit.transform.root != owner.root && hit.distance < nearest)
            {
                nearest = hit.distance;
                victim = hit.transform.root.GetComponent<DestroyableObject>();
            }
        }
        CharLife life = victim as CharLife;
        if (life)
            life.TakeDamage(damage * _strength, owner.gameObject, 0f);
        else if (victim)
            victim.TakeDamage(damage * _strength);
    }
}
