/*
 * Describes one consumable through serialized settings: localization keys for name and
 * description, a price, an action strength and an action type. Name and Description pass the keys
 * through XLocalization.Get. The count is not stored here. CurrentCountMainCharacter maps the raw
 * name key to one of four HeroesConsumables counters, so items with the same key share one count.
 */
using UnityEngine;

public class ItemInventory : MonoBehaviour
{
    public Sprite Icon;
    public Sprite InNoActiveIcon;

    public enum TypeAction
    {
        Health,
        Energy,
        Money,
        SuperHeroCoins
    }
    /// <summary>
    /// The raw, unlocalized key; CurrentCountMainCharacter compares against this value, not against
    /// the localized Name.
    /// </summary>
    [SerializeField]
    private string name;
    [SerializeField]
    private string description;
    [SerializeField]
    private int price;
    /// <summary>
    /// ControllerItemInventory reads this as the fraction of maximum health or stamina to restore.
    /// </summary>
    [SerializeField]
    private float forceAction;
    [SerializeField]
    private TypeAction currentTypeAction;
    private const string _predicateKeyPlayerPrefs = "character_main_item_inventory_";

    public string Name
    {
        get { return XLocalization.Get(name); }
    }

    public string Description
    {
        get { return XLocalization.Get(description); }
    }

    public int Price
    {
        get { return price; }
    }

    public float ForceAction
    {
        get { return forceAction; }
    }

    public TypeAction CurrentTypeAction
    {
        get { return currentTypeAction; }
    }

    public int CurrentCountMainCharacter
    {
        get
        {
            if (name == "energy_cocktail_lux")
            {
                return HeroesConsumables.EnergyBig;
            }
            if (name == "energy_cocktail")
            {
                return HeroesConsumables.EnergySmall;
            }
            if (name == "life_extract_lux")
            {
                return HeroesConsumables.HealthBig;
            }
            if (name == "life_extract")
            {
                return HeroesConsumables.HealthSmall;
            }
            // Any key other than these four reads as 0, and the setter ignores writes to it.
            return 0;
        }
        set
        {
            if (name == "energy_cocktail_lux")
            {
                HeroesConsumables.EnergyBig = value;
            }
            if (name == "energy_cocktail")
            {
                HeroesConsumables.EnergySmall = value;
            }
            if (name == "life_extract_lux")
            {
                HeroesConsumables.HealthBig = value;
            }
            if (name == "life_extract")
            {
                HeroesConsumables.HealthSmall = value;
            }
        }
    }
}
