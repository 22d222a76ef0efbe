/*
 * Base class for character states. It holds the character the state drives and raises
 * OnStartStateEvent and OnEndStateEvent from OnStartState and OnEndState, so an override must call
 * the base method to keep those events firing. Commands, the three update hooks and Stop are empty
 * by default.
 */
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine;
using System;

public abstract class AbstractState
{
    public GTAThirdPersonCharacter character;

    public AbstractState(GTAThirdPersonCharacter character)
    {
        this.character = character;
    }

    public event Action OnStartStateEvent;
    public event Action OnEndStateEvent;

    public virtual void OnStartState()
    {
        OnStartStateEvent?.Invoke();
    }

    public virtual void ExecuteCommand(TPCCommand command) {}

    public virtual void Update(float deltaTime) {}

    public virtual void FixedUpdate(float deltaTime) {}

    public virtual void LateUpdate() {}

    public virtual void OnEndState()
    {
        OnEndStateEvent?.Invoke();
    }

    public virtual void Stop() { }
}
