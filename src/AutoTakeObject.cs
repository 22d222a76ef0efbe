/*
 * Polls every 0.3 seconds, after a random start delay, for a player character inside a box around
 * this object whose hand is empty. It switches that character's Animator to this object's pick-up
 * animation, then hands over the CarrybleObject half a second later in TakeObj. While a pickup is
 * pending, _character is set and polling is skipped.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class AutoTakeObject : MonoBehaviour {
    private GTAThirdPersonCharacter _character;

    // Use this for initialization
    void Start () {
        InvokeRepeating("Work", Random.value , 0.3f);
 }

    private void Work() {
        if(_character != null)
            return;
        // Vector3.one is the half-extent, so the box is 2 units on each side, centred on this
        // object.
        Collider[] colliders =  Physics.OverlapBox(transform.position, Vector3 .one* 1);
        for(int i = 0; i < colliders.Length; i++) {
            if( colliders[i].GetComponent<GTAThirdPersonUserControl>() && colliders[i].GetComponent<GTAThirdPersonCharacter>()) {
                if (colliders[i].GetComponent<GTAThirdPersonCharacter>().ObjectInHand == null)
                {
                    colliders[i].GetComponent<Animator>().SetInteger("AnimationNum", GetComponent<CarrybleObject>().PickUpAnimation);

                     _character = colliders[i].GetComponent<GTAThirdPersonCharacter>();
                    Invoke("TakeObj", 0.5f);
                    return;
                }
            }
        }
    }

    private void TakeObj() {
        _character.ObjectInHand = GetComponent<CarrybleObject>();
        _character = null;
    }
}
