/*
 * A throw detaches the shield and stores its parent and local pose. Update then moves it each
 * frame toward the target, hits once on arrival, and flies back to reattach. A non-null _owner
 * marks a shield in flight.
 */
using UnityEngine;

/// <summary>
/// A character's shield: thrown, it flies to the target, damages its CharLife and comes back to
/// its place.
/// </summary>
public class ShieldController : MonoBehaviour
{
    [SerializeField] private float _speed = 15f;
    [SerializeField] private float _damage = 20f;

    private Transform _holder;
    private Vector3 _localPosition;
    private Quaternion _localRotation;
    private Transform _target;
    private GameObject _owner;
    private bool _returning;

    public void Throw(Transform target, GameObject owner)
    {
        // A throw made while the shield is already in flight is ignored.
        if (_owner != null)
            return;
        _owner = owner;
        _target = target;
        _returning = false;
        _holder = transform.parent;
        _localPosition = transform.localPosition;
        _localRotation = transform.localRotation;
        transform.SetParent(null);
    }

    private void Update()
    {
        if (_owner == null)
            return;
        // If the target is destroyed mid-flight, the shield turns back without dealing damage.
        if (_target == null)
            _returning = true;

        // The aim point is one unit above the target's pivot. The return point is recomputed from
        // the holder each frame, so the shield follows it as it moves.
        Vector3 goal = _returning ? _holder.TransformPoint(_localPosition) : _target.position + Vector3.up;
        transform.position = Vector3.MoveTowards(transform.position, goal, _speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, goal) > 0.1f)
            return;

        if (!_returning)
        {
            CharLife life = _target.GetComponent<CharLife>();
            if (life)
                life.TakeDamage(_damage, _owner, 0f);
            _returning = true;
            return;
        }
        transform.SetParent(_holder);
        transform.localPosition = _localPosition;
        transform.localRotation = _localRotation;
        _owner = null;
    }
}
