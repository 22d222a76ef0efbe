/*
 * Each frame, decides whether the player's car-enter and pick-up buttons should be shown by
 * setting PlayerState flags. Sitting in a car hides both buttons, and carrying an object hides
 * only the car button. Otherwise it looks for a nearby pickable object and for a car within 3.5
 * units. The first suitable car returns early with the car button on, and every path that finds
 * none turns it off.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class CarDetecting : MonoBehaviour 
{
	private Transform m_transform;
    private GTAThirdPersonCharacter _character;
    [SerializeField] private bool _canSitInCar = true;

	void Start()
	{
        _character = GetComponent<GTAThirdPersonCharacter>();
	}

	void Awake() 
	{
		m_transform = GetComponent<Transform>();	
	}

	void Update()
	{
        if (_character.SitInCarController != null)
        {
            PlayerState.Instance.isCarEnterBtnActive = false;
            PlayerState.Instance.isPickUpObjectBtnActive = false;
            return;
        }

        // The pick-up flag is left untouched while an object is carried.
        if (_character.PickUpObjectController != null)
        {
            PlayerState.Instance.isCarEnterBtnActive = false;
            return;
        }
        
        FindPickableObject();

        if (_canSitInCar)
        {
            var compareResult = StayCar.CompareDistanceToCar(m_transform.position, 3.5f);            
            if (compareResult != null)
            {
                PlayerState.Instance.isCarEnterBtnActive = true;
                return;
            }

            // StayCar matches need no speed check, but controller cars must move under 1 unit per
            // second and have no CarRacing component in their parents.
            compareResult = RCC_CarControllerV3.CompareDistanceToCar(m_transform.position, 3.5f);
            if (compareResult != null)
            {
                if (compareResult.GetComponentInParent<Rigidbody>().velocity.magnitude < 1f 
                    && !compareResult.GetComponentInParent<Quest.Racing.CarRacing>())
                {
                    PlayerState.Instance.isCarEnterBtnActive = true;
                    return;
                }
            }
        }

        PlayerState.Instance.isCarEnterBtnActive = false;
	}

    private void FindPickableObject()
    {
        if (_character != null && _character.CanPickUpObjects)
        {
            var compareResult = PickableObject.CompareDistanceToPickableObjects(m_transform.position, 3.5f);
            if (compareResult != null)
            {
                // An object moving at 1 or more is not offered for pick-up.
                if (compareResult.GetComponentInParent<Rigidbody>().velocity.magnitude < 1)
                {
                    PlayerState.Instance.isPickUpObjectBtnActive = true;
                    return;
                }
            }
        }
        PlayerState.Instance.isPickUpObjectBtnActive = false;
    }
}
