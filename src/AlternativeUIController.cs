using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;

public class AlternativeUIController : MonoBehaviour
{
	
	private GTAThirdPersonCharacter m_Character; // A reference to the ThirdPersonCharacter on the object
	private Transform m_Cam;                  // A reference to the main camera in the scenes transform
	private Vector3 m_CamForward;             // The current forward direction of the camera
	private Vector3 m_Move;
	private bool m_Jump;
	
	
	private void Start()
	{
		// get the transform of the main camera
		if (Camera.main != null)
		{
			m_Cam = Camera.main.transform;
		}
		else
		{
			Debug.LogWarning(
				"Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.");
			// we use world-relative controls in this case
		}

		
		m_Character = this.GetComponent<GTAThirdPersonCharacter>();
	}
	
	
	// Fixed update is called in sync with physics
	private void FixedUpdate()
	{
		// read inputs

		float v = 0;

		// Any held touch or left click moves forward at full speed; there is no backward or
		// analogue forward input.
		if (Input.GetMouseButton(0))
		{
			v = 1;
		}

		float h = 0;

		// Tilt below 0.3 is a dead zone so a phone held roughly level does not steer; above it the
		// raw tilt value steers.
		if (Mathf.Abs(Input.acceleration.x)> 0.3f)
		{
			h = Input.acceleration.x;
		}

		
		// calculate move direction to pass to character
		if (m_Cam != null)
		{
			// calculate camera relative direction to move:
			m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
			// Forward is flattened to the ground plane so camera pitch does not slow walking.
			m_Move = v*m_CamForward + h*m_Cam.right;
		}
		else
		{
			// we use world-relative directions in the case of no main camera
			m_Move = v*Vector3.forward + h*Vector3.right;
		}
		

		// pass all parameters to the character control script
		m_Character.Move(m_Move, false, false);

	}
	
	
}
