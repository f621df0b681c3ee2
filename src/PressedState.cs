/*
 * Overrides both enter and exit with empty bodies, so neither transition runs any code.
 */
using UnityEngine;

public class PressedState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
