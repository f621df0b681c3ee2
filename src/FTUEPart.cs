/*
 * Gathers the FTUEStep components on direct children in Awake, in hierarchy order, and numbers
 * them from 1. Each step is linked to the step right after it when both share the same group that
 * is not NONE, so each unbroken run of one group forms a chain. GetStep reads that list by
 * zero-based index. GetGroup searches it from currentStep up to maxStep for a group's first step.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEPart : MonoBehaviour {

  public const int NONE = 0;
  public const int STAGE1 = 1;
  public const int STAGE2 = 2;
  public const int STAGE3 = 3;
  public const int STAGE4 = 4;
  public const int STAGE5 = 5;
  public const int STAGE6 = 6;
  public const int STAGE7 = 7;
  public const int STAGE8 = 8;
  public const int STAGE9 = 9;
  public const int STAGE10 = 10;
  public const int STAGE14 = 14;
  public const int STAGE15 = 15;
  public const int STAGE16 = 16;
  public const int STAGE19 = 19;
  public const int STAGE20 = 20;
  public const int STAGE24 = 24;
  public const int STAGE44 = 44;
  public const int STAGE54 = 54;
  public const int STAGE57 = 57;
  public const int STAGE73 = 73;
  public const int STAGE83 = 83;
  public const int STAGE94 = 94;
  public const int STAGE104 = 104;

  [Header("[ Info ]")]
  public int stage;
  public int[] localCreatures;
  public int[] tutCreatures;
  public string playerName;
  public bool isABTest;

  [Header("[ Steps ]")]
  public List<FTUEStep> steps;

  [Header("[ Instance ]")]
  public int currentStep;
  public int maxStep;
  /// <summary>
  /// Filled only in Awake, so GetStep and GetGroup are only meaningful after Awake has run.
  /// </summary>
  private List<FTUEStep> _ftueSteps = new List<FTUEStep>();

  public FTUEStep GetStep(int index) {
    return _ftueSteps[index];
  }

  public FTUEStep GetGroup(FTUEStepGroup group) {
    // Steps before currentStep are skipped, and the method returns null when no remaining step
    // matches.
    for(int i = currentStep; i < maxStep; i++) {
      if(_ftueSteps[i].group == group) {
        return _ftueSteps[i];
      }
    }
    return null;
  }

  private void Awake() {
    for(int i = 0; i < transform.childCount; i++) {
      FTUEStep ftueStep = transform.GetChild(i).GetComponent<FTUEStep>();
      if(ftueStep != null) {
        _ftueSteps.Add(ftueStep);
      }
    }
    currentStep = 0;
    maxStep = _ftueSteps.Count;

    FTUEStep ftueStepNext = null;
    // Walks backwards so the following step is already known when linking. For example, groups A,
    // A, NONE give step1.nextStep = step2, step2.nextStep = null and step3.nextStep = null.
    for(int i = _ftueSteps.Count - 1; i >= 0; i--) {
      _ftueSteps[i].stepNo = i + 1;
      // A NONE step is never linked, not even to a following NONE step.
      if(ftueStepNext != null && _ftueSteps[i].group != FTUEStepGroup.NONE && _ftueSteps[i].group == ftueStepNext.group) {
        _ftueSteps[i].nextStep = ftueStepNext;
      } else {
        _ftueSteps[i].nextStep = null;
      }
      ftueStepNext = _ftueSteps[i];
    }
  }

  public void OnReset() {}
  public void OnCompleted() {}
}
