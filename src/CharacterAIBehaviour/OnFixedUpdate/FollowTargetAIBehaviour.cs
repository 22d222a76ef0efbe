/*
 * Steers the character toward FollowTarget each step, walking in Follow and running in FollowRun,
 * and returns to the previous state once the target is gone.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CharacterAIBehaviour.OnFixedUpdate {

  //Следовать за целью
  public class FollowTargetAIBehaviour : AIBehaviour {
    public FollowTargetAIBehaviour(AICharacter character) : base(character) {

    }
    public override void OnFixedUpdate() {
      if (_characterAI.FollowTarget == null) {
        _characterAI.ChangeState(_characterAI.PreviousState);
        return;
      }
      _characterAI.FollowPoint = _characterAI.FollowTarget.position;
      // In any other state CurrentSpeed is left unchanged.
      if (_characterAI.CurrentState == AICharacterState.Follow) {
        _characterAI.CurrentSpeed = _characterAI.walkSpeed;
      }
      if (_characterAI.CurrentState == AICharacterState.FollowRun) {
        _characterAI.CurrentSpeed = _characterAI.runSpeed;
      }
    }
  }
}
