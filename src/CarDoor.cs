using UnityEngine;

/// <summary>
/// A car door; a character getting out through it leaves it open.
/// </summary>
public class CarDoor : MonoBehaviour
{
    public bool IsOpened;
}
