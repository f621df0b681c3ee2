/*
 * Turns the Animator off when this animation state exits.
 */
using UnityEngine;

public class DropState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.enabled = false;
    }
}
