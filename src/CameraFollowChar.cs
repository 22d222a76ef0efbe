/*
 * Drives a third-person camera that follows a Rigidbody on the player character. Each FixedUpdate
 * picks pitch limits and a target distance from the state (battle, aim or normal, plus any carried
 * object). It then places the camera through one of three branches (flying, climbing or on foot)
 * and finally pulls it in front of walls. Yaw x and pitch y persist between steps and are shared
 * by the branches. With no active target, it searches the scene for an enabled user-controlled
 * character and adopts one of its Rigidbodies.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;

public class CameraFollowChar : MonoBehaviour
{

    private enum CameraMode
    {
        Follow,
        Orbit,
        Battle
    }
    Rigidbody target;
    [HideInInspector]
    public GTAThirdPersonCharacter targetTPC;
    Transform _rootTrans;
    [Header("OrbitSettings")]
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    public float yMinLimitNormal;
    public float yMaxLimitNormal = 40;
    public float yMaxLimitBattle = 50;
    public float yMinLimitBattle;
    public float yMinLimitAim = -45f;
    public float yMaxLimitAim = 45;
    float yMinLimit = -20f;
    float yMaxLimit = 80;
    public float yMinFly = -20f;
    public float yMaxFly = 80;
    [SerializeField]
    bool _useCustonFlyCamera = true;
    /// <summary>
    /// Distances the camera eases toward: 0.6 in aim mode, 3 normally and 7 in battle.
    /// </summary>
    const float _minDistance = 0.6f;
    const float _maxDistance = 3f;
    const float _battleDistance = 7f;
    const string _mouseY = "Mouse Y";
    float _distance = 2f;
    [SerializeField]
    private Vector3 _flyForwardOffset = Vector3.zero;
    [SerializeField]
    private Vector3 _flyStayOffset = Vector3.zero;
    private Vector3 _targetOffset = Vector3.zero;
    /// <summary>
    /// A zero offset is replaced by _flyStayOffset when read, so the offset never stays zero; the
    /// setter writes only when the value changes.
    /// </summary>
    public Vector3 TargetOffset
    {
        get 
        {
            if(_targetOffset == Vector3.zero)
	        {
                _targetOffset = _flyStayOffset;
	        }
            return _targetOffset;
        }
        set
        {
            if(_targetOffset != value)
            {
                _targetOffset = value;
            }
        }
    }
    /// <summary>
    /// Seconds of continuous forward input while flying; it resets when forward input drops to 0.4
    /// or below.
    /// </summary>
    float _currentFlyTime = 0f;

    /// <summary>
    /// Yaw (x) and pitch (y) in degrees, kept between steps so that orbit input accumulates and the
    /// climbing branch can hand its angles to the others.
    /// </summary>
    [HideInInspector]
    public float x;
    [HideInInspector]
    public float y;
    Vector3 axis;
    [SerializeField]
    private Vector2 offset;

    public static CameraFollowChar inst;

    CameraMode cameraMode;

    float _lastFOV = 60f;

    /// <summary>
    /// True when a FightningController exists and lists at least one enemy.
    /// </summary>
    public bool Fight
    {
        get
        {
            if (FightningController.Instance == false)
            {
                return false;
            }
            return FightningController.Instance.Enemies.Count > 0;
        }
    }

    void Awake()
    {
        inst = this;
        target = null;
        // The child camera's field of view is cached here and restored in OnEnable.
        _lastFOV = GetComponentInChildren<Camera>().fieldOfView;
    }

    // Use this for initialization
    void Start()
    {
        Vector3 eu = transform.eulerAngles;
        x = eu.y;
        y = eu.x;

        // Awake clears target, so this only runs if SetTarget was called between Awake and Start.
        if (target)
        {
            transform.position = target.position - target.transform.forward;
        }
        cameraMode = CameraMode.Follow;
    }

    void OnEnable()
    {
        if (_lastFOV > 0f)
        {
            GetComponentInChildren<Camera>().fieldOfView = _lastFOV;
        }

    }

    private void FixedUpdate()
    {

        if (target && target.gameObject.activeSelf)
        {

            yMinLimit = yMinLimitNormal;
            yMaxLimit = yMaxLimitNormal;

            if (Fight)
            {
                yMinLimit = yMinLimitBattle;
                yMaxLimit = yMaxLimitBattle;
                // Each step closes a fixedDeltaTime fraction of the gap; with 0.02 s steps and a
                // distance of 2, the first battle step adds (7 - 2) * 0.02 = 0.1.
                _distance += (_battleDistance - _distance) * Time.fixedDeltaTime;
            }
            else if (TargetImage.IsAimModeOn)
            {
                yMinLimit = yMinLimitAim;
                yMaxLimit = yMaxLimitAim;
                _distance += (_minDistance - _distance) * Time.fixedDeltaTime;
            }
            else
            {
                _distance += (_maxDistance - _distance) * Time.fixedDeltaTime;
            }

            // Carried objects push the distance toward mass*2/1650+2, e.g. 1650 mass gives 4;
            // otherwise, outside battle and aim, it eases toward 3 a second time.
            CharPickingUpObject pickUpController = target.transform.root.GetComponent<GTAThirdPersonCharacter>().PickUpObjectController;
            if (pickUpController != null && pickUpController.PickedObject != null)
            {
                float carryDistance = pickUpController.PickedObject.GetComponent<Rigidbody>().mass * 2 / 1650f + 3 - 1;
                _distance += (carryDistance - _distance) * Time.fixedDeltaTime;
            }
            else if (!Fight && !TargetImage.IsAimModeOn)
            {
                _distance += (_maxDistance - _distance) * Time.fixedDeltaTime;
            }

            Quaternion rotation = Quaternion.identity;
            Vector3 position = Vector3.zero;
            // Flight gets its own camera only when _useCustonFlyCamera is set; otherwise a flying
            // character falls through to the climbing or on-foot branch.
            if (targetTPC.IsFlying && _useCustonFlyCamera)
            {
                float horizontalOffset = 0;
                if (CrossPlatformInputManager.GetAxis("Vertical") > 0.4f)
                {
                    _currentFlyTime += Time.fixedDeltaTime;
                    // After 5 s of forward flight, the camera rolls by -30 times the Horizontal
                    // axis, and the offset stops easing.
                    if (_currentFlyTime > 5f)
                    {
                        x = target.transform.root.eulerAngles.y;
                        y = (yMinLimit + yMaxLimit) / 2;
                        horizontalOffset = -30 * CrossPlatformInputManager.GetAxis("Horizontal");
                    }
                    else
                    {
                        // Inside FixedUpdate, Time.deltaTime equals the fixed step, so the offset
                        // closes 4 times the step of its gap to _flyStayOffset on each step.
                        TargetOffset += (_flyStayOffset - TargetOffset) * 4 * Time.deltaTime;

                        x = target.transform.root.eulerAngles.y;
                        y = (yMinLimit + yMaxLimit) / 2;
                    }
                }
                else
                {
                    _currentFlyTime = 0f;
                    if (CrossPlatformInputManager.GetAxis("Horizontal") != 0 || CrossPlatformInputManager.GetAxis("Vertical") != 0)
                    {
                        TargetOffset += (_flyStayOffset - TargetOffset) * 4 * Time.deltaTime;

                        x = target.transform.root.eulerAngles.y;
                        y = (yMinLimit + yMaxLimit) / 2;
                    }
                    else
                    {
                        TargetOffset += (_flyStayOffset - TargetOffset) * 4 * Time.deltaTime;
                        // Free orbit with no movement input: 0.02 scales the axis input, so xSpeed
                        // 250 gives 5 degrees of yaw per unit of Mouse X.
                        float tx = CrossPlatformInputManager.GetAxis("Mouse X") * xSpeed * 0.02f;
                        x += tx;
                        y -= CrossPlatformInputManager.GetAxis(_mouseY) * ySpeed * 0.02f;
                        y = ClampAngle(y, yMinLimit, yMaxLimit);
                    }
                }

                rotation = Quaternion.Euler(y, x, horizontalOffset);
                position = rotation * TargetOffset + target.position;
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 4 * Time.fixedDeltaTime);
                transform.position = Vector3.Lerp(transform.position, position, 8 * Time.fixedDeltaTime);
            }
            else if (targetTPC.IsClimbing)
            {
                // The turn rate scales with the climber's speed times 0.1, clamped to 0..1, so a
                // motionless climber leaves the camera still; at 5 m/s the factor is 0.5.
                transform.forward = Vector3.Lerp(transform.forward, _rootTrans.transform.forward, Time.fixedDeltaTime * 12 * Mathf.Clamp(targetTPC.velocity.magnitude * 0.1f, 0, 1));
                transform.position = Vector3.Lerp(transform.position, target.position - _rootTrans.transform.forward * _distance + Vector3.up * offset.y + _rootTrans.transform.right * offset.x, Time.fixedDeltaTime * 12 * Mathf.Clamp(targetTPC.velocity.magnitude, 0, 1));
                // The angles are copied back so the next branch starts from the climbing view.
                x = transform.eulerAngles.y;
                y = transform.eulerAngles.x;
            }
            else
            {

                // In battle, input is ignored here and only the pitch is clamped; the yaw gets a
                // 45 degree offset when the rotation is built.
                if (Fight)
                {
                    y = ClampAngle(y, yMinLimit, yMaxLimit);
                }
                else
                {
                    if (CrossPlatformInputManager.GetAxis("Horizontal") != 0 || CrossPlatformInputManager.GetAxis("Vertical") != 0 || targetTPC.M_Rigidbody.velocity.magnitude > 1)
                    {

                        // When moving on the ground, the camera snaps behind the character at mid
                        // pitch; limits of 0 and 40 give 20.
                        if (targetTPC.M_IsGrounded)
                        {
                            x = target.transform.root.eulerAngles.y;
                            y = (yMinLimit + yMaxLimit) / 2;
                        }
                    }
                    // When nearly still and grounded, Horizontal turns the camera 3 degrees per
                    // unit, on top of the mouse orbit.
                    if (targetTPC.M_Rigidbody.velocity.magnitude < 1 && targetTPC.M_IsGrounded)
                    {
                        float yawStep = CrossPlatformInputManager.GetAxis("Horizontal") * 3 + CrossPlatformInputManager.GetAxis("Mouse X") * xSpeed * 0.02f;
                        x += yawStep;
                        y -= CrossPlatformInputManager.GetAxis(_mouseY) * ySpeed * 0.02f;
                        y = ClampAngle(y, yMinLimit, yMaxLimit);
                    }

                }
                if (Fight)
                {
                    rotation = Quaternion.Euler(y, x + 45f, 0);
                }
                else
                {
                    rotation = Quaternion.Euler(y, x, 0);
                }

                // Places the camera _distance behind the target along the rotated -Z, then adds
                // offset.y straight up and offset.x along the camera's right.
                position = rotation * new Vector3(0.0f, 0.0f, -_distance) + target.position;
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, 15 * Time.fixedDeltaTime);
                transform.position = Vector3.Lerp(transform.position, position + Vector3.up * offset.y + transform.right * offset.x, 15 * Time.fixedDeltaTime);
            }
        }
        else
        {
            GTAThirdPersonUserControl[] tpscs = MonoBehaviour.FindObjectsOfType<GTAThirdPersonUserControl>();
            foreach (var t in tpscs)
            {
                // Index 1 is the second Rigidbody in the hierarchy; if several characters match,
                // the last one found wins.
                if (t != null && t.enabled && t.transform.GetComponentsInChildren<Rigidbody>().Length > 1)
                {
                    SetTarget(t.transform.GetComponentsInChildren<Rigidbody>()[1]);
                }
            }
        }
        WallProtecting();
    }
    public void SetTarget(Rigidbody target)
    {
        this.target = target;
        // A null target leaves the cached root and character of the previous target in place.
        if (target)
        {
            _rootTrans = target.transform.root;
            targetTPC = target.GetComponentInParent<GTAThirdPersonCharacter>();
        }
    }


    private static float ClampAngle(float angle, float min, float max)
    {
        // Wraps the angle once by 360 before clamping, so 370 becomes 10.
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    void WallProtecting()
    {
        if (target == null)
        {
            return;
        }
        RaycastHit hit;
        Vector3 dir = transform.position - target.position;
        // Casts from the target toward the camera, reaching one unit past it, against the Default
        // layer only (mask 1).
        if (Physics.Raycast(target.position, dir.normalized, out hit, dir.magnitude + 1, 1))
        {
            // The camera stops one unit before the hit but at least 0.3 from the target, and rises
            // more the closer it gets: with the camera 3 away and a hit at 2.3, it sits at 1.3 and
            // rises 1.2 * (1 - 1.3 / 3) ≈ 0.68.
            float distance = 0.3f;
            if (hit.distance > 1.3f)
                distance = hit.distance - 1f;
            float offsetUp = 1.2f * (1 - distance / dir.magnitude);
            if (distance <= 0.3f)
                offsetUp = 1.2f;
            transform.position = target.position + dir.normalized * distance + target.transform.up * offsetUp;
        }
        else
        {
            // With nothing in the way, a camera closer than 0.3 is pushed out to 0.3.
            if (dir.magnitude < 0.3f)
                transform.position = target.position + dir.normalized * 0.3f;
        }
    }
}
