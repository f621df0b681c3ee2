/*
 * Raises the JumpStart event through UnityEventManager whenever the Animator enters this state.
 */
using UnityEngine;

public class JumpState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        UnityEventManager.TriggerEvent("JumpStart");
    }
}
