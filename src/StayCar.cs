using UnityEngine;

/// <summary>
/// Marks a scripted car that the player may be offered to enter.
/// </summary>
public class StayCar : MonoBehaviour
{
    /// <summary>
    /// The nearest scripted car within maxDistance of position, or null.
    /// </summary>
    public static Transform CompareDistanceToCar(Vector3 position, float maxDistance)
    {
        Transform nearest = null;
        foreach (StayCar car in FindObjectsOfType<StayCar>())
        {
            float distance = Vector3.Distance(position, car.transform.position);
            if (distance <= maxDistance)
            {
                nearest = car.transform;
                maxDistance = distance;
            }
        }
        return nearest;
    }
}
