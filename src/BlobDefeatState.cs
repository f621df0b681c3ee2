/*
 * On entering the state, waits one second, then tweens the object's local Y to -3 over one second,
 * accelerating.
 */
using DG.Tweening;
using UnityEngine;

public class BlobDefeatState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Transform tr = animator.gameObject.transform;
        tr.DOLocalMoveY(-3f, 1f).SetDelay(1f).SetEase(Ease.InQuad);
    }
}
