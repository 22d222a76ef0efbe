/*
 * Watches the Player-tagged character's CharLife every physics step and raises static events when
 * its health falls to or below 17% of maximum, or rises back above it. One instance is kept in a
 * static field; any later copy destroys its GameObject in Awake. The static CurrentHealth and
 * MaxHealth read and write through that instance to the CharLife. They throw when there is no
 * instance and read 0 until a CharLife is found. Two flags make each event fire once per crossing
 * instead of on every step.
 */
using System;
using UnityEngine;

public class ControllerHealthPlayer : MonoBehaviour
{
    private enum CurrentState
    {
        CriticalHealth,
        LowHealth,
        HighHealth
    }

    private static ControllerHealthPlayer Instance;

    private const string tagPlayer = "Player";

    private CharLife _playerLife;

    private bool _postMessageLowHealth;
    /// <summary>
    /// Fraction of MaxHealth at or below which health counts as low; with MaxHealth 200 the
    /// threshold is 34.
    /// </summary>
    private float _percentLowHealth = 0.17f;
    private CurrentState _currentState = CurrentState.HighHealth;
    /// <summary>
    /// Starts true so that no restore event fires while health starts out high.
    /// </summary>
    private bool _postMessageRestoreHealth = true;

    public static event Action CriticalHealthPlayer;
    public static event Action LowHealthPlayer;
    public static event Action RestoreLowHealthPlayer;

    public static float CurrentHealth
    {
        get
        {
            if (Instance)
            {
                return Instance._currentHealth;
            }
            throw new Exception("no Controller Health");
        }
        set
        {
            if (Instance)
            {
                // Clamped to the range 0 to MaxHealth, so setting 250 with MaxHealth 200 stores
                // 200. Without a CharLife the write is dropped.
                Instance._currentHealth = Mathf.Clamp(value, 0, MaxHealth);
            }
            else
            {
                throw new Exception("no Controller Health");
            }
        }
    }

    public static float MaxHealth
    {
        get
        {
            if (Instance)
            {
                return Instance._maxHeatlth;
            }
            throw new Exception("no Controller Health");
        }
    }

    /// <summary>
    /// Reads 0 and ignores writes until SearchPlayerLife has found a CharLife.
    /// </summary>
    private float _currentHealth
    {
        get
        {
            if (_playerLife)
            {
                return _playerLife.currentHealth;
            }
            return 0;
        }
        set
        {
            if (_playerLife)
            {
                _playerLife.currentHealth = value;
            }
        }
    }

    private float _maxHeatlth
    {
        get
        {
            if (_playerLife)
            {
                return _playerLife.MaxHealth;
            }
            return 0;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // The duplicate removes its whole GameObject, not just this component.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        SearchPlayerLife();
    }

    void FixedUpdate()
    {
        // The lookup is retried every step, so a player that spawns later is picked up.
        if (_playerLife == null)
        {
            SearchPlayerLife();
        }
        // The event for the current state is posted before the state is recomputed below, so a
        // crossing is reported one physics step after it happens.
        switch (_currentState)
        {
            case CurrentState.HighHealth:
                PostMessageRestoreHealth();
                break;
            case CurrentState.LowHealth:
                PostMessageLowHealth();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        if (_playerLife != null)
        {
            // A value equal to the threshold counts as low. With max 200, health 30 gives
            // LowHealth and 40 gives HighHealth. With no player the state is left as it was.
            if (_playerLife.currentHealth <= _playerLife.MaxHealth * _percentLowHealth)
            {
                _currentState = CurrentState.LowHealth;
            }
            else
            {
                _currentState = CurrentState.HighHealth;
            }
        }
    }

    private void PostMessageLowHealth()
    {
        // Once the low event has fired, nothing more is posted until PostMessageRestoreHealth
        // clears the flag.
        if (_postMessageLowHealth)
        {
            return;
        }
        if (LowHealthPlayer != null)
        {
            LowHealthPlayer();
        }
        // Setting one flag and clearing the other is what allows the opposite event to fire on the
        // next crossing.
        _postMessageLowHealth = true;
        _postMessageRestoreHealth = false;
    }

    private void PostMessageRestoreHealth()
    {
        if (_postMessageRestoreHealth)
        {
            return;
        }
        if (RestoreLowHealthPlayer != null)
        {
            RestoreLowHealthPlayer();
        }
        _postMessageLowHealth = false;
        _postMessageRestoreHealth = true;
    }

    private void SearchPlayerLife()
    {
        GameObject player = GameObject.FindGameObjectWithTag(tagPlayer);
        if (player)
        {
            _playerLife = player.GetComponent<CharLife>();
        }
    }
}
