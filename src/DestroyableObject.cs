using System;
using UnityEngine;

/// <summary>
/// Something with health that damage lowers and repairs restore (cars, characters).
/// </summary>
public class DestroyableObject : MonoBehaviour
{
    [SerializeField] protected float _maxHealth = 100f;
    private float _currentHealth;

    // Current and max health after every change.
    public event Action<float, float> OnHealthChanged;

    public float MaxHealth
    {
        get { return _maxHealth; }
        set { _maxHealth = value; }
    }

    public float CurrentHealth
    {
        get { return _currentHealth; }
        set
        {
            _currentHealth = value;
            if (OnHealthChanged != null)
                OnHealthChanged(_currentHealth, _maxHealth);
        }
    }

    public float currentHealth
    {
        get { return CurrentHealth; }
        set { CurrentHealth = value; }
    }

    protected virtual void Start()
    {
        _currentHealth = _maxHealth;
    }

    protected virtual void OnDestroy()
    {
        // Listeners of a destroyed object are dropped.
        OnHealthChanged = null;
    }

    /// <summary>
    /// Lowers health, clamped to 0..MaxHealth (negative damage heals).
    /// </summary>
    public virtual void TakeDamage(float damage)
    {
        CurrentHealth = Mathf.Clamp(CurrentHealth - damage, 0, _maxHealth);
    }

    public virtual void RestoreHealth()
    {
        CurrentHealth = _maxHealth;
    }

    public virtual void RestoreHealth(float count)
    {
        CurrentHealth = Mathf.Min(CurrentHealth + count, _maxHealth);
    }

    // p is a percentage of MaxHealth: 25 restores a quarter.
    public virtual void RestoreHealthPercentage(float p)
    {
        RestoreHealth(_maxHealth * p / 100f);
    }

    public virtual void DestroyObject()
    {
        Destroy(gameObject);
    }
}
