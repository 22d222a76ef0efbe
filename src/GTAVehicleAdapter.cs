using UnityEngine;

/// <summary>
/// The car's axes as the driver sets them, passed on to the car controller each fixed step.
/// </summary>
public class GTAVehicleAdapter : MonoBehaviour
{
    public float HorizontalAxis;
    public float VerticalAxis;
    public float BrakeAxis;

    private RCC_CarControllerV3 _carController;

    private void Awake()
    {
        _carController = GetComponent<RCC_CarControllerV3>();
    }

    private void FixedUpdate()
    {
        _carController.steerInput = HorizontalAxis;
        _carController.gasInput = VerticalAxis;
        _carController.brakeInput = BrakeAxis;
    }
}
