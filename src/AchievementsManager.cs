using System;
using UnityEngine;

/// <summary>
/// The player's gold and level, kept in PlayerPrefs.
/// </summary>
public static class AchievementsManager
{
    private const string GoldKey = "gold";
    private const string LvlKey = "level";

    public static event Action onGoldChanged;
    public static event Action<int> OnLevelUp;

    public static int CurrentGold
    {
        get { return PlayerPrefs.GetInt(GoldKey, 0); }
    }

    /// <summary>
    /// Raises OnLevelUp(level) when the level rises.
    /// </summary>
    public static int CurrentLvl
    {
        get { return PlayerPrefs.GetInt(LvlKey, 1); }
        set
        {
            int oldLvl = CurrentLvl;
            PlayerPrefs.SetInt(LvlKey, value);
            if (value > oldLvl && OnLevelUp != null)
            {
                OnLevelUp(value);
            }
        }
    }

    /// <summary>
    /// A negative amount spends gold.
    /// </summary>
    public static void AddGold(int amount)
    {
        PlayerPrefs.SetInt(GoldKey, CurrentGold + amount);
        if (onGoldChanged != null)
        {
            onGoldChanged();
        }
    }
}
