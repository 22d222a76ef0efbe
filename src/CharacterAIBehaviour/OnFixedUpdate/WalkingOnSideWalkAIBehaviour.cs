using UnityEngine;

namespace CharacterAIBehaviour.OnFixedUpdate {
  //Прогулка по тротуару от точки к точке
  public class WalkingOnSideWalkAIBehaviour : AIBehaviour {
    const float _arriveDistance = 1f;
    const float _searchInterval = 1f;

    Vector3 _wayPoint;
    float _nextSearchTime;

    public WalkingOnSideWalkAIBehaviour(AICharacter character) : base(character) {

    }

    public override void OnFixedUpdate() {
      Vector3 toWayPoint = _wayPoint - _transform.position;
      toWayPoint.y = 0;
      // A new way point on arrival; a failed search (zero) is retried a second later.
      if (Time.time >= _nextSearchTime && (_wayPoint == Vector3.zero || toWayPoint.magnitude < _arriveDistance)) {
        _wayPoint = GetRandomWayPoint();
        _nextSearchTime = Time.time + _searchInterval;
      }
      _characterAI.FollowPoint = _wayPoint == Vector3.zero ? _transform.position : _wayPoint;
      _characterAI.CurrentSpeed = _characterAI.walkSpeed;
    }
  }
}
