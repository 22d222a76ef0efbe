using UnityEngine;

/// <summary>
/// What a character owns: the Weapons under it.
/// </summary>
public class Inventory : MonoBehaviour
{
    public Weapon[] Weapons
    {
        get { return GetComponentsInChildren<Weapon>(true); }
    }

    public bool HasWeapon(Weapon.WeaponID id)
    {
        return GetWeapon(id) != null;
    }

    // Ammo of the owned weapon, 0 if not owned.
    public int BulletsCount(Weapon.WeaponID id)
    {
        Weapon weapon = GetWeapon(id);
        return weapon ? weapon.WeaponAmmo : 0;
    }

    private Weapon GetWeapon(Weapon.WeaponID id)
    {
        foreach (Weapon weapon in Weapons)
        {
            if (weapon.id == id)
                return weapon;
        }
        return null;
    }
}
