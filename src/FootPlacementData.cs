using UnityEngine;

/// <summary>
/// Ground contact of one foot, from a ray under it each fixed step.
/// </summary>
public class FootPlacementData : MonoBehaviour
{
    public enum OnGraundState
    {
        InAir,
        BeforeContact,
        OnGraund
    }

    [SerializeField] private float _contactDistance = 0.05f;
    [SerializeField] private float _beforeContactDistance = 0.3f;
    // The ray starts this much above the foot, so ground just under the sole is still found.
    [SerializeField] private float _rayOffset = 0.2f;

    public OnGraundState onGraund;
    private float _groundDistance = float.MaxValue;

    private void FixedUpdate()
    {
        RaycastHit hit;
        _groundDistance = float.MaxValue;
        if (Physics.Raycast(transform.position + Vector3.up * _rayOffset, Vector3.down, out hit, _rayOffset + _beforeContactDistance))
            _groundDistance = hit.distance - _rayOffset;

        if (_groundDistance <= _contactDistance)
            onGraund = OnGraundState.OnGraund;
        else if (_groundDistance <= _beforeContactDistance)
            onGraund = OnGraundState.BeforeContact;
        else
            onGraund = OnGraundState.InAir;
    }

    /// <summary>
    /// 1 on the ground, falling to 0 at _beforeContactDistance above it.
    /// </summary>
    public float GetCurrentFootWeight()
    {
        return 1f - Mathf.Clamp01((_groundDistance - _contactDistance) / (_beforeContactDistance - _contactDistance));
    }
}
