using UnityEngine;

/// <summary>
/// Ammo counter of the shop.
/// </summary>
public class PatronsText : MonoBehaviour
{
    public static int patronsCount;
}
