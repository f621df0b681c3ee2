/*
 * Animator state behaviour with no overrides, so it runs nothing.
 */
using UnityEngine;
using DG.Tweening;

public class CreatureDefeatState : StateMachineBehaviour
{
}
