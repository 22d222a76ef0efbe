using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// A weapon under a character; the character's Inventory owns it.
/// </summary>
public abstract class Weapon : MonoBehaviour
{
    public enum WeaponID
    {
        noWeapon,
        knife,
        pistol,
        shotgun,
        automatic,
        rocketgun,
        molotov
    }

    public WeaponID id;
    public float damage = 10f;
    public int WeaponAmmo;

    protected GTAThirdPersonCharacter Owner
    {
        get { return GetComponentInParent<GTAThirdPersonCharacter>(); }
    }

    // strength scales the damage of the attack.
    public abstract void StartAttack(float strength);

    public abstract void StopAttack();
}
