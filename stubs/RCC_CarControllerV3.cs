// Stands in for the Realistic Car Controller plug-in's car controller: drives its Rigidbody from the inputs.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
    public float gasInput;
    public float brakeInput;
    public float steerInput;

    // Speeds in m/s, rates in m/s per second, the steer angle in degrees.
    [SerializeField] private float _maxSpeed = 30f;
    [SerializeField] private float _maxReverseSpeed = 8f;
    [SerializeField] private float _acceleration = 6f;
    [SerializeField] private float _brakeDeceleration = 12f;
    [SerializeField] private float _rollingDeceleration = 0.5f;
    [SerializeField] private float _steerAngle = 40f;
    [SerializeField] private float _wheelBase = 2.5f;

    private Rigidbody _rigidbody;

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// The nearest car within maxDistance of position, or null.
    /// </summary>
    public static Transform CompareDistanceToCar(Vector3 position, float maxDistance)
    {
        Transform nearest = null;
        foreach (RCC_CarControllerV3 car in FindObjectsOfType<RCC_CarControllerV3>())
        {
            float distance = Vector3.Distance(position, car.transform.position);
            if (distance <= maxDistance)
            {
                nearest = car.transform;
                maxDistance = distance;
            }
        }
        return nearest;
    }

    private void FixedUpdate()
    {
        if (!canControl)
        {
            return;
        }
        float dt = Time.fixedDeltaTime;
        Vector3 local = transform.InverseTransformDirection(_rigidbody.velocity);
        float speed = local.z;
        // Gas drives forward, brake backward; a pedal against the motion brakes instead.
        float pedal = gasInput - brakeInput;
        if (pedal * speed < 0)
        {
            speed = Mathf.MoveTowards(speed, 0, Mathf.Abs(pedal) * _brakeDeceleration * dt);
        }
        else
        {
            speed = Mathf.Clamp(speed + pedal * _acceleration * dt, -_maxReverseSpeed, _maxSpeed);
        }
        speed = Mathf.MoveTowards(speed, 0, _rollingDeceleration * dt);
        // Turns like a car with front steering: faster when driving faster, mirrored in reverse.
        float yaw = speed / _wheelBase * Mathf.Tan(steerInput * _steerAngle * Mathf.Deg2Rad) * Mathf.Rad2Deg * dt;
        transform.Rotate(0f, yaw, 0f);
        // The wheels hold the car against sliding sideways.
        _rigidbody.velocity = transform.TransformDirection(new Vector3(0f, local.y, speed));
    }
}
