/// <summary>
/// The player's inventory: weapons plus consumables.
/// </summary>
public class CharInventory : Inventory
{
    public int AidKit;
    public int EnergyDrink;
    public int Armor;
}
