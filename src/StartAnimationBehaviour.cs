/*
 * Animator state behaviour that raises OnAnimationEnter each time the state it is attached to is
 * entered.
 */
using System;
using UnityEngine;

public class StartAnimationBehaviour : StateMachineBehaviour
{
    public event Action OnAnimationEnter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnAnimationEnter != null)
        {
            OnAnimationEnter();
        }
    }
}
