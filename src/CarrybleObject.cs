using System.Collections.Generic;
using UnityEngine;

public class CarrybleObject : MonoBehaviour {

	[SerializeField]
	private Transform _pivotPoint;
    
    [SerializeField]
    private AvatarIKGoal _bodyPartForConnect = AvatarIKGoal.RightHand;

    [SerializeField]
    private float _carryingAnimation = 1;

    [SerializeField]
    private int _pickUpAnimation = 1;
    [SerializeField]
    private int _dropAnimation = 2;

    /// <summary>
    /// Only solid, non-trigger colliders in the hierarchy are collected.
    /// </summary>
    private List<Collider> _colliders = new List<Collider>();

    public System.Action OnDestroyObject;
    public System.Action OnTaked;
    public System.Action OnDroped;


    public AvatarIKGoal BodyPartForConnect { get { return _bodyPartForConnect; } }
    public float CarryingAnimation { get { return _carryingAnimation; } }
    public int PickUpAnimation { get { return _pickUpAnimation; } }
    public int DropAnimation { get { return _dropAnimation; }}

    // Use this for initialization
    void Start () {
		if(_pivotPoint == null)
		{
			_pivotPoint = transform;
        }

		foreach (Collider col in transform.GetComponentsInChildren<Collider>()) {
            if (!col.isTrigger)
            {
                _colliders.Add(col);
            }
        }
	}

	// Update is called once per frame
	void Update () {
	}

    private void OnDestroy()
    {
        if (OnDestroyObject != null)
            OnDestroyObject();
    }
    
    /// <summary>
    /// Places the object so that its pivot, not its origin, ends up at the hand pose.
    /// </summary>
    public void PositionByPivot(Vector3 handPosition, Quaternion handRotation) {
		if (_pivotPoint == transform) {
			transform.position = handPosition;
			transform.rotation = handRotation;
		} else {
			// The rotation undoes the pivot's local rotation so the pivot, not the root, lines up
			// with the hand.
			transform.rotation = handRotation * Quaternion.Inverse(_pivotPoint.localRotation);
			// The offset uses the pivot's world position under the new rotation, so the pivot lands
			// on the hand.
			transform.position = handPosition - (_pivotPoint.position - transform.position);
		}
	}

    public void OnTake()
    {
        if (OnTaked != null)
            OnTaked();
    }

    public void OnDrop()
    {
        if (OnDroped != null)
            OnDroped();
    }
}
