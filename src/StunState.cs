/*
 * Keeps a character stunned for a set time: starting sets the animator's Stun flag, each frame
 * counts the time down, and at zero the character clears its state, which calls OnEndState and
 * resets the flag.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine;

/// <summary>
/// The character stands stunned, ignoring commands, and the state ends itself after its time.
/// </summary>
public class StunState : AbstractState
{
    private float _time;

    public StunState(GTAThirdPersonCharacter character, float time) : base(character)
    {
        _time = time;
    }

    public override void OnStartState()
    {
        character.M_Animator.SetBool("Stun", true);
        base.OnStartState();
    }

    public override void Update(float deltaTime)
    {
        _time -= deltaTime;
        // A time of zero or less ends the stun on the first Update.
        if (_time <= 0)
        {
            character.OnEndCurrentState();
        }
    }

    public override void FixedUpdate(float deltaTime)
    {
        character.PublicGroundStatus();
        Vector3 velocity = character.M_Rigidbody.velocity;
        // Only horizontal speed is cleared, so a character stunned in the air still falls.
        character.M_Rigidbody.velocity = new Vector3(0, velocity.y, 0);
    }

    public override void OnEndState()
    {
        character.M_Animator.SetBool("Stun", false);
        base.OnEndState();
    }
}
