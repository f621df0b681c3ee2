/*
 * Turns the Animator off when this animation state exits, freezing the object.
 */
using UnityEngine;

public class AnimatedExitState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.enabled = false;
    }
}
