/*
 * Abstract base for the character's per-state AI behaviours. The constructor caches the
 * AICharacter, its transform and its GTAThirdPersonCharacter controller for subclasses. Subclasses
 * override the empty OnFixedUpdate to run one step of their behaviour.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate {

  //Поведение состояния AICharacter
  public abstract class AIBehaviour {
    protected AICharacter _characterAI;
    protected GTAThirdPersonCharacter _characterController;
    protected Transform _transform;
    public AIBehaviour(AICharacter character) {
      _characterAI = character;
      _transform = _characterAI.transform;
      _characterController = _transform.GetComponent<GTAThirdPersonCharacter>();
    }
    public virtual void OnFixedUpdate() {

    }
    /// <summary>
    /// Takes a random point within radius on the XZ plane around the character, snaps it to the
    /// NavMesh and returns the last corner of a path to it. That corner is pushed one unit along
    /// the edge normal when it lies within 0.5 of a mesh edge. Failure logs and returns
    /// Vector3.zero, which a caller cannot tell apart from a real point at the origin.
    /// </summary>
    protected Vector3 GetRandomWayPoint(float radius = 20, int areaMask = 1) {
      Vector2 pointOnCircel = Random.insideUnitCircle * radius;
      Vector3 wayPoint = new Vector3(pointOnCircel.x, 0, pointOnCircel.y);
      wayPoint += _transform.position;
      NavMeshHit navHit;
      if (NavMesh.SamplePosition(wayPoint, out navHit, radius, areaMask)) {
        NavMeshPath path = new NavMeshPath();
        if (NavMesh.CalculatePath(_transform.position, navHit.position, areaMask, path)) {
          Vector3 res = path.corners[path.corners.Length - 1];
          if (NavMesh.FindClosestEdge(res, out navHit, areaMask)) {
            if (navHit.distance < 0.5f)
              return navHit.position + navHit.normal;
          }
          return res;
        }
        else {
          if (NavMesh.FindClosestEdge(navHit.position, out navHit, areaMask)) {
            return navHit.position + navHit.normal;
          }
        }
      }
      Debug.Log(_transform.name + ": Cant find Path!");
      return Vector3.zero;
    }
  }
}
