/*
 * Writes one inventory figure into the Text on the same object every frame, picked by the type
 * string. The player's CharInventory is looked up by the "Player" tag each time the component is
 * enabled, and Update reads counts from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurKnifeCount_Kostil : MonoBehaviour
{

    Text txt;
    CharInventory _characterInventory;
    /// <summary>
    /// Only the strings compared in Update have an effect; any other value leaves the text
    /// unchanged.
    /// </summary>
    public string type = "knife";

    void Awake()
    {
        txt = gameObject.GetComponent<Text>();
    }

    void OnEnable()
    {
        FindPlayer();
    }

    void FindPlayer()
    {
        GameObject go = GameObject.FindGameObjectWithTag("Player");
        // If no tagged object exists, the previous inventory reference, null at first, is kept.
        if (go != null)
        {
            _characterInventory = go.GetComponent<CharInventory>();
        }
    }


    void Update()
    {

        if (type == "knife")
        {
            // The knife has no ammo count, so the text shows 1 while the knife is owned and 0
            // otherwise.
            txt.text = _characterInventory.HasWeapon(Weapon.WeaponID.knife) ? 1.ToString() : 0.ToString();

        }
        else if (type == "gun")
        {
            txt.text = _characterInventory.BulletsCount(Weapon.WeaponID.pistol).ToString();
        }
        else if (type == "shotgun")
        {
            txt.text = _characterInventory.BulletsCount(Weapon.WeaponID.shotgun).ToString();
        }
        else if (type == "ak47")
        {
            txt.text = _characterInventory.BulletsCount(Weapon.WeaponID.automatic).ToString();
        }
        else if (type == "rpg")
        {
            txt.text = _characterInventory.BulletsCount(Weapon.WeaponID.rocketgun).ToString();
        }
        else if (type == "ammo_armor")
        {
            // Armor, aid kits and energy drinks are read as properties rather than through
            // BulletsCount.
            txt.text = _characterInventory.Armor.ToString();
        }
        else if (type == "aid")
        {
            txt.text = _characterInventory.AidKit.ToString();
        }
        else if (type == "energetic")
        {
            txt.text = _characterInventory.EnergyDrink.ToString();
        }
        else if (type == "molotov")
        {
            txt.text = _characterInventory.BulletsCount(Weapon.WeaponID.molotov).ToString();
        }
    }
}
