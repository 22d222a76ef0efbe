/*
 * A timed state: each Update counts the serialized _lifeTime down, and once it is at or below zero
 * asks the character to end its current state. Each FixedUpdate calls PublicGroundStatus.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine;

public class BlockingControl : AbstractState
{
    [SerializeField] float _lifeTime = 3f;

    public BlockingControl(GTAThirdPersonCharacter character) : base(character) { }

    private AbstractState currentState;
    public AbstractState CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            // The old state is ended before the new one starts, and null on either side is
            // skipped, so setting null just ends the current state.
            currentState?.OnEndState();
            currentState = value;
            currentState?.OnStartState();
        }
    }

    public override void Update(float deltaTime)
    {
        // _lifeTime is never reset here, so once it runs out every later Update calls
        // OnEndCurrentState again.
        if(_lifeTime > 0)
        {
            _lifeTime -= deltaTime;
        }
        else
        {
            character.OnEndCurrentState();
        }
    }

    public override void FixedUpdate(float deltaTime)
    {
        character.PublicGroundStatus();
    }
}
