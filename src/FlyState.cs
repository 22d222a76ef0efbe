/*
 * A character state for flight. While it is active, commands only store the latest axis values.
 * Each fixed step turns the stored heading and sets the rigidbody velocity directly from those
 * values, so no momentum carries over between steps. Gravity is off from the start of the state to
 * its end.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine;

/// <summary>
/// Flight without gravity: forward and up commands move the flyer, turn turns its heading
/// (PrevRotationY), jump ends the flight.
/// </summary>
public class FlyState : AbstractState
{
    [SerializeField] float _flySpeed = 10f;
    [SerializeField] float _upSpeed = 5f;
    [SerializeField] float _turnSpeed = 90f;

    private float _forward;
    private float _turn;
    private float _up;

    public FlyState(GTAThirdPersonCharacter character) : base(character) { }

    public override void OnStartState()
    {
        // The heading starts from the current rotation, so turning builds on the way the character
        // was already facing.
        character.PrevRotationY = character.transform.rotation;
        character.M_Rigidbody.useGravity = false;
        character.M_Animator.SetBool("Fly", true);
        base.OnStartState();
    }

    public override void ExecuteCommand(TPCCommand command)
    {
        switch (command.type)
        {
            case TPCCommandType.forward:
                _forward = command.value;
                break;
            case TPCCommandType.turn:
                _turn = command.value;
                break;
            case TPCCommandType.up:
                _up = command.value;
                break;
            case TPCCommandType.jump:
                character.OnEndCurrentState();
                break;
        }
    }

    public override void FixedUpdate(float deltaTime)
    {
        // Turn 1 at 90 degrees per second rotates the heading 1.8 degrees in a 0.02 s step.
        character.PrevRotationY *= Quaternion.Euler(0, _turn * _turnSpeed * deltaTime, 0);
        character.transform.rotation = character.PrevRotationY;
        // Forward 1 and up 0.5 give 10 units per second along the facing plus 2.5 upward.
        character.M_Rigidbody.velocity = character.transform.forward * _forward * _flySpeed + Vector3.up * _up * _upSpeed;
        character.M_Animator.SetFloat("Forward", _forward);
        character.M_Animator.SetFloat("Turn", _turn);
    }

    public override void OnEndState()
    {
        character.M_Rigidbody.useGravity = true;
        character.M_Animator.SetBool("Fly", false);
        base.OnEndState();
    }
}
