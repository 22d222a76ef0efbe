/*
 * Every 0.75 seconds, shows this button while the tagged Player's inventory holds a usable weapon.
 * Otherwise it hides the button, unless the equipped ranged weapon still has ammo. Until a Player
 * with a CharInventory is found, each tick only searches for it.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

//проверка кнопки "спрятать оружие"
public class HideWeaponBtn : MonoBehaviour {
    private CharInventory _characterInventory;
    private void Start() {
        InvokeRepeating("Work", 0, 0.75f);
    }

    private void Work() {
        if (_characterInventory == null)
            FindPlayer();
        else
            {
            if (CheckWeapon())
            {
                gameObject.SetActive(true);
            } else
            {
                // When the inventory check fails, the equipped weapon is the fallback: a ranged
                // weapon with ammo above zero returns early and leaves the button's state
                // unchanged.
                GTAThirdPersonCharacter _char = GameObject.FindWithTag("Player").GetComponent<GTAThirdPersonCharacter>();
                if(_char.currentWeapon)
                    if (_char.currentWeapon is RangedWeapon)
                        if (_char.currentWeapon.WeaponAmmo > 0)
                        {
                            return;
                        }
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Leaves the field null when nothing is tagged Player, so the next tick searches again.
    /// </summary>
    private void FindPlayer() {
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
            _characterInventory = player.GetComponent<CharInventory>();
    }
    

    private void OnDisable()
    {
        GameObject MainChar = GameObject.FindWithTag("Player");
        if (MainChar == null)
            return;
        if(MainChar.GetComponent<GTAThirdPersonCharacter>() == null)
            return;

    }
    /// <summary>
    /// A knife counts whatever its ammo, and molotovs count when any are held, without a HasWeapon
    /// check. Pistol, automatic, shotgun and rocketgun count only when owned and with bullets above
    /// zero. Example: a pistol with 0 bullets and nothing else gives false.
    /// </summary>
    private bool CheckWeapon() {
        if (_characterInventory.HasWeapon(Weapon.WeaponID.knife))
            return true;
        if (_characterInventory.BulletsCount(Weapon.WeaponID.molotov) > 0)
            return true;
        if (_characterInventory.HasWeapon(Weapon.WeaponID.pistol) && _characterInventory.BulletsCount(Weapon.WeaponID.pistol) > 0)
            return true;
        if (_characterInventory.HasWeapon(Weapon.WeaponID.automatic) && _characterInventory.BulletsCount(Weapon.WeaponID.automatic) > 0)
            return true;
        if (_characterInventory.HasWeapon(Weapon.WeaponID.shotgun) && _characterInventory.BulletsCount(Weapon.WeaponID.shotgun) > 0)
            return true;
        if (_characterInventory.HasWeapon(Weapon.WeaponID.rocketgun) && _characterInventory.BulletsCount(Weapon.WeaponID.rocketgun) > 0)
            return true;
        return false;
    }
  
}
