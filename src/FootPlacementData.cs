using UnityEngine;

/// <summary>
/// Ground contact of one foot, from a ray cast down from above it each fixed step: OnGraund within
/// _contactDistance over the ground, InAir higher, BeforeContact when the ray meets the ground
/// before it reaches the foot (the foot has sunk in).
/// </summary>
public class FootPlacementData : MonoBehaviour
{
    public enum OnGraundState
    {
        InAir,
        BeforeContact,
        OnGraund
    }

    // The foot bone sits this much over the sole when standing.
    [SerializeField] private float _contactDistance = 0.1f;
    // The ray starts this far above the foot and reaches as far below it.
    [SerializeField] private float _rayOffset = 0.5f;

    public OnGraundState onGraund;
    private float _groundDistance = float.MaxValue;

    private void FixedUpdate()
    {
        RaycastHit hit;
        _groundDistance = float.MaxValue;
        if (Physics.Raycast(transform.position + Vector3.up * _rayOffset, Vector3.down, out hit, _rayOffset * 2))
            _groundDistance = hit.distance - _rayOffset;

        if (_groundDistance < 0)
            onGraund = OnGraundState.BeforeContact;
        else if (_groundDistance <= _contactDistance)
            onGraund = OnGraundState.OnGraund;
        else
            onGraund = OnGraundState.InAir;
    }

    /// <summary>
    /// 1 on the ground, falling to 0 at _rayOffset above it.
    /// </summary>
    public float GetCurrentFootWeight()
    {
        return 1f - Mathf.Clamp01((_groundDistance - _contactDistance) / (_rayOffset - _contactDistance));
    }
}
