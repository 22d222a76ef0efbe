using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Runs the character to a pickable object, then holds it overhead. Destroying the component
/// cancels the run or drops the object in front of the character.
/// </summary>
public class CharPickingUpObject : MonoBehaviour
{
    public enum PickingState
    {
        runToObj,
        holding
    }

    [SerializeField] private float _reachDistance = 1.5f;
    [SerializeField] private float _holdHeight = 2.2f;

    private GTAThirdPersonCharacter _character;
    private Transform _target;
    private Rigidbody _body;

    public PickingState PickingUpState { get; private set; }
    // The carried body, set once the character reaches it.
    public Transform PickedObject { get; private set; }

    private void Awake()
    {
        _character = GetComponent<GTAThirdPersonCharacter>();
    }

    public void PickUp(Transform obj)
    {
        _target = obj;
        PickingUpState = PickingState.runToObj;
    }

    private void FixedUpdate()
    {
        if (PickingUpState != PickingState.runToObj)
            return;
        if (_target == null)
        {
            Destroy(this);
            return;
        }
        Vector3 toTarget = _target.position - transform.position;
        toTarget.y = 0;
        if (toTarget.magnitude > _reachDistance)
        {
            _character.Move(toTarget.normalized, false, false);
            return;
        }
        _character.Move(Vector3.zero, false, false);
        _body = _target.GetComponentInParent<Rigidbody>();
        _body.isKinematic = true;
        PickedObject = _body.transform;
        PickingUpState = PickingState.holding;
    }

    private void LateUpdate()
    {
        if (PickedObject)
        {
            PickedObject.position = transform.position + Vector3.up * _holdHeight;
            PickedObject.rotation = transform.rotation;
        }
    }

    private void OnDestroy()
    {
        if (PickedObject)
        {
            PickedObject.position = transform.position + transform.forward * _reachDistance * 2 + Vector3.up * _holdHeight;
            _body.isKinematic = false;
        }
    }
}
