/*
 * On state exit, calls Normal on the object's HPBlock component and skips objects that lack one.
 */
using UnityEngine;
using DG.Tweening;

public class ExplodeState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        HPBlock hpblock = animator.GetComponent<HPBlock>();
        if (hpblock != null)
            hpblock.Normal();
    }
}
