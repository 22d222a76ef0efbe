using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Runs its character to a car's driver door, seats it and hands it the car's axes; GetOut puts it
/// beside the car and removes this component. Added by GTAThirdPersonCharacter.SitInCar.
/// </summary>
public class CharSitInCarController : MonoBehaviour
{
    public enum CharState
    {
        runToCar,
        sitting
    }

    // Within this distance of the driver door the character gets in.
    private const float _reachDistance = 1f;
    // How far left of the driver seat the character stands after getting out.
    private const float _getOutDistance = 1.5f;

    private Transform _car;

    public CharState CurState { get; private set; }
    // The car's axes, set once seated.
    public GTAVehicleAdapter Vehicle { get; private set; }
    public CarSeatsSystem CurrentCar { get; private set; }

    public CharSitInCarController SitInCar(Transform car, bool immediately)
    {
        _car = car;
        CurrentCar = car.GetComponentInChildren<CarSeatsSystem>();
        if (immediately)
        {
            Seat();
        }
        else
        {
            CurState = CharState.runToCar;
        }
        return this;
    }

    private void FixedUpdate()
    {
        // The seat system is gone (a burnt car): the character gets out at once.
        if (!CurrentCar)
        {
            GetOut(true);
            return;
        }
        if (CurState != CharState.runToCar)
        {
            FollowSeat();
            return;
        }
        GTAThirdPersonCharacter character = GetComponent<GTAThirdPersonCharacter>();
        Vector3 door = CurrentCar.DriverDoor ? CurrentCar.DriverDoor.transform.position : CurrentCar.DriverSeatPlace.position;
        Vector3 toDoor = door - transform.position;
        toDoor.y = 0;
        if (toDoor.magnitude > _reachDistance)
        {
            character.Move(toDoor.normalized, false, false);
            return;
        }
        character.Move(Vector3.zero, false, false);
        Seat();
    }

    private void Seat()
    {
        // Whoever else sits there already gets out.
        if (CurrentCar.HumanDriver != null && CurrentCar.HumanDriver != transform)
        {
            CurrentCar.HumanDriver.GetComponent<GTAThirdPersonCharacter>().SitInCar(null, false);
        }
        CurState = CharState.sitting;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Collider>().enabled = false;
        FollowSeat();
        CurrentCar.HumanDriver = transform;
        Vehicle = _car.GetComponent<GTAVehicleAdapter>();
    }

    private void LateUpdate()
    {
        if (CurState == CharState.sitting)
        {
            FollowSeat();
        }
    }

    // The character stays a root of its own (the follow camera reads its root) and rides on the seat.
    private void FollowSeat()
    {
        transform.position = CurrentCar.DriverSeatPlace.position;
        transform.rotation = CurrentCar.DriverSeatPlace.rotation;
    }

    public void GetOut(bool immediately)
    {
        if (CurState == CharState.sitting)
        {
            Transform seat = CurrentCar.DriverSeatPlace;
            transform.position = seat.position - seat.right * _getOutDistance;
            transform.rotation = Quaternion.Euler(0f, seat.eulerAngles.y, 0f);
            Rigidbody body = GetComponent<Rigidbody>();
            body.isKinematic = false;
            body.velocity = Vector3.zero;
            GetComponent<Collider>().enabled = true;
            // Stepping out leaves the door open; at once (an exploding car) it stays as it was.
            if (!immediately && CurrentCar.DriverDoor)
            {
                CurrentCar.DriverDoor.IsOpened = true;
            }
            CurrentCar.HumanDriver = null;
            Vehicle.HorizontalAxis = 0;
            Vehicle.VerticalAxis = 0;
            Vehicle.BrakeAxis = 0;
        }
        // Off at once, so it no longer holds the character on the seat this frame.
        enabled = false;
        Destroy(this);
    }

    // Destroyed from outside while seated (a run cancelled on the step it seated): it gets out.
    private void OnDestroy()
    {
        if (CurrentCar && CurrentCar.HumanDriver == transform)
        {
            GetOut(true);
        }
    }
}
