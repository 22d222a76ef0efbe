using UnityEngine;

/// <summary>
/// The player's inventory: weapons plus consumables, whose counts are kept in PlayerPrefs.
/// </summary>
public class CharInventory : Inventory
{
    public int AidKit
    {
        get { return PlayerPrefs.GetInt("AidKit", 0); }
        set { PlayerPrefs.SetInt("AidKit", value); }
    }

    public int EnergyDrink
    {
        get { return PlayerPrefs.GetInt("EnergyDrink", 0); }
        set { PlayerPrefs.SetInt("EnergyDrink", value); }
    }

    public int Armor
    {
        get { return PlayerPrefs.GetInt("Armor", 0); }
        set { PlayerPrefs.SetInt("Armor", value); }
    }
}
