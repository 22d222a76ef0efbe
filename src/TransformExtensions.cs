/*
 * Sorts the given array in place by rising distance from t's position. Equal distances compare as
 * 0, and Array.Sort is not stable, so tied transforms may change order.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void SortTransformsByDistance(
    this Transform t,
    Transform[] tArray)
    {
        System.Array.Sort(
            tArray,
            delegate (Transform x, Transform y) {
                float xdistance = Vector3.Distance(t.position, x.position);
                float ydistance = Vector3.Distance(t.position, y.position);
                if (xdistance > ydistance)
                    return 1;
                else if (xdistance < ydistance)
                    return -1;
                else
                    return 0;
            }
        );
    }
}
