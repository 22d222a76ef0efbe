using System;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Watches the player's stamina and raises static events once each time it crosses the low
/// threshold; on low energy it shows the low-energy alert.
/// </summary>
public class ControllerEnegryPlayer : MonoBehaviour
{
    private const string tagPlayer = "Player";

    public static event Action LowEnergyPlayer;
    public static event Action RestoreEnergyPlayer;

    /// <summary>
    /// Fraction of max stamina under which energy is low.
    /// </summary>
    [SerializeField]
    private float _percentLowEnergy = 0.2f;

    private GTAThirdPersonCharacter _player;
    private bool _lowEnergy;

    private void FixedUpdate()
    {
        if (_player == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag(tagPlayer);
            _player = player ? player.GetComponent<GTAThirdPersonCharacter>() : null;
            if (_player == null)
            {
                return;
            }
        }

        bool lowEnergy = _player.staminaParam < _player.staminaMaxParam * _percentLowEnergy;
        if (lowEnergy == _lowEnergy)
        {
            return;
        }
        _lowEnergy = lowEnergy;
        if (lowEnergy)
        {
            LowEnergyAllertPanel.ShowLowEnergyAllertPanel();
            if (LowEnergyPlayer != null)
            {
                LowEnergyPlayer();
            }
        }
        else if (RestoreEnergyPlayer != null)
        {
            RestoreEnergyPlayer();
        }
    }
}
