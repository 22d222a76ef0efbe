/*
 * Each count reads and writes its own PlayerPrefs key on every access, with nothing cached. A
 * value that is set is seen at once by any reader, and a key never set reads as 0.
 */
using UnityEngine;

/// <summary>
/// Counts of the player's consumables, kept in PlayerPrefs.
/// </summary>
public static class HeroesConsumables
{
    public static int EnergyBig
    {
        get { return PlayerPrefs.GetInt("EnergyBig", 0); }
        set { PlayerPrefs.SetInt("EnergyBig", value); }
    }

    public static int EnergySmall
    {
        get { return PlayerPrefs.GetInt("EnergySmall", 0); }
        set { PlayerPrefs.SetInt("EnergySmall", value); }
    }

    public static int HealthBig
    {
        get { return PlayerPrefs.GetInt("HealthBig", 0); }
        set { PlayerPrefs.SetInt("HealthBig", value); }
    }

    public static int HealthSmall
    {
        get { return PlayerPrefs.GetInt("HealthSmall", 0); }
        set { PlayerPrefs.SetInt("HealthSmall", value); }
    }
}
