/*
 * Writes animType to the Animator's AnimationNum integer once per visit to this state. With time
 * at zero it writes on enter. Otherwise OnStateUpdate writes it after time seconds have
 * accumulated.
 */
using UnityEngine;

namespace TPC_Animator
{
    public class SetAnimationNum : StateMachineBehaviour
    {
        public int animType;
        public float time;
        private float _time;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _time = 0;
            if (time == 0)
            {
                animator.SetInteger("AnimationNum", animType);
                _time = float.NegativeInfinity;
            }
        }
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (time == 0)
                return;
            _time += Time.deltaTime;
            if (_time > time || time == 0)
            {
                animator.SetInteger("AnimationNum", animType);
                // Negative infinity keeps _time from exceeding time again, so the parameter is
                // written only once per visit.
                _time = float.NegativeInfinity;
            }
        }

    }
}
