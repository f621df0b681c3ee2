/*
 * Shows the player's medal total and, when medals are added, rolls the shown number from the old
 * total to the new one over one second. It also floats a coloured plus or minus label above the
 * icon that rises, fades and is destroyed. _currentMedal holds the target total, while the text
 * may still show a value on its way there.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class UITopMedal : SceneSingleton<UITopMedal>
{
    public TextMeshProUGUI userMedal;
    public Transform tfIcon;
    public Animator animIcon;

    private int _currentMedal;

    public void ReloadMedal(int nCurrentMedal)
    {
        _currentMedal = nCurrentMedal;
        // The format groups thousands with the current culture's separator and shows 0 rather than
        // an empty string for zero.
        userMedal.text = string.Format("{0:#,0}", nCurrentMedal);
    }

    public void Collect()
    {
        if (animIcon != null)
        {
            animIcon.SetTrigger("Bounce");
        }
    }
    public void AddMedal(int nAddMedal)
    {
        // A running roll is stopped and _currentMedal takes the new total at once, so a second
        // addition within the roll rolls on from the first one's total.
        StopAllCoroutines();
        StartCoroutine(RunAmount(_currentMedal, _currentMedal+nAddMedal, 1f));
        _currentMedal += nAddMedal;

        GameObject objChild = Util.AddChild(tfIcon.gameObject, Resources.Load<GameObject>("Prefabs/UI/MedalText"));
        TextMeshProUGUI addMedalText = objChild.GetComponent<TextMeshProUGUI>();

        // Zero falls into the red branch and is shown as 0 with no plus sign.
        if (nAddMedal > 0)
        {
            addMedalText.color = new Color32(255, 198, 0, 255);
            addMedalText.text = string.Format("+{0}", nAddMedal);
        }
        else
        {
            addMedalText.color = new Color32(227, 88, 88, 255);
            addMedalText.text = string.Format("{0}", nAddMedal);
        }

        objChild.transform.DOLocalMoveY(50f, 1f)
                          .OnComplete(()=> 
                          {
                              addMedalText.DOFade(0.0f, 1.5f)
                                          .OnComplete(()=>
                                          {
                                              Destroy(objChild);
                                          });
                          });
    }

    IEnumerator RunAmount(int start, int end, float duration)
    {
        float diff = end - start;
        float i = 0.0f;
        float step = 1 / duration;
        // Because i is raised before Lerp and Lerp clamps it to 1, the frame that carries i past 1
        // shows exactly end and then ends the loop.
        while (i <= 1.0f)
        {
            i += step * Time.deltaTime;
            
            float currentDiff = Mathf.Lerp(0, diff, i);
            float currentValue = start + currentDiff;

            userMedal.text = string.Format("{0:#,0}", Mathf.CeilToInt(currentValue));

            yield return new WaitForEndOfFrame();
        }
    }
}
