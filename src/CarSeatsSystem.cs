using UnityEngine;

/// <summary>
/// Seats of a car (on a child of the car): the driver seat, its doors and who sits there.
/// </summary>
public class CarSeatsSystem : MonoBehaviour
{
    public CarDoor DriverDoor;
    public CarDoor DriverPassangerDoor;
    public Transform DriverSeatPlace;

    // The character in the driver seat, or null.
    [HideInInspector]
    public Transform HumanDriver;
}
