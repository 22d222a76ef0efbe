using UnityEngine;

/// <summary>
/// Marks an object (with a Rigidbody above it) that a character can lift and carry.
/// </summary>
public class PickableObject : MonoBehaviour
{
    /// <summary>
    /// The nearest pickable object within maxDistance of position, else null.
    /// </summary>
    public static Transform CompareDistanceToPickableObjects(Vector3 position, float maxDistance)
    {
        Transform nearest = null;
        float nearestDistance = maxDistance;
        foreach (PickableObject obj in FindObjectsOfType<PickableObject>())
        {
            float distance = Vector3.Distance(position, obj.transform.position);
            if (distance <= nearestDistance)
            {
                nearest = obj.transform;
                nearestDistance = distance;
            }
        }
        return nearest;
    }
}
