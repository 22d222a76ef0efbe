using UnityEngine;

/// <summary>
/// Marks its object on the map: a flat coloured quad of the given scale above it.
/// </summary>
public class IndicateObjOnMap : MonoBehaviour
{
    public Color Color = Color.white;
    public Vector3 Scale = Vector3.one;

    private void Start()
    {
        // Made in Start so the values set right after AddComponent are used.
        GameObject mark = GameObject.CreatePrimitive(PrimitiveType.Quad);
        mark.name = "MapMark";
        Destroy(mark.GetComponent<Collider>());
        mark.transform.SetParent(transform, false);
        mark.transform.localPosition = Vector3.up * 10f;
        mark.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        mark.transform.localScale = Scale;
        mark.GetComponent<Renderer>().material.color = Color;
    }
}
