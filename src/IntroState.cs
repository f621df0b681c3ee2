/*
 * On state exit, activates fxOppCreatureApear on PlayStage, doing nothing when no PlayStage
 * instance exists.
 */
using UnityEngine;

public class IntroState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (PlayStage.Instance != null)
            PlayStage.Instance.fxOppCreatureApear.SetActive(true);
    }
}
