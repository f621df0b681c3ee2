using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The top gold counter: shows the balance, and rolls it up over a second when gold is collected.
/// </summary>
public class UITopGold : SceneSingleton<UITopGold>
{
    public TextMeshProUGUI userGold;
    public Transform tfIcon;
    public Animator animIcon;

    private int _currentGold;

    void Start()
    {
        ReloadGold(AccountManager.CurrentUser.CurrentGold);
    }

    public void ReloadGold(int nCurrentGold)
    {
        _currentGold = nCurrentGold;
        userGold.text = string.Format("{0:#,0}", nCurrentGold);
    }

    public void Collect()
    {
        if (animIcon != null)
            animIcon.SetTrigger("Bounce");
    }

    public void AddGold(int nAddGold)
    {
        StartCoroutine(RunAmount(_currentGold, _currentGold + nAddGold, 1f));
    }

    IEnumerator RunAmount(int start, int end, float duration)
    {
        // The end value is kept at once, so a roll started during this one starts from it.
        _currentGold = end;
        float i = 0f;
        while (i < 1f)
        {
            i += Time.deltaTime / duration;
            userGold.text = string.Format("{0:#,0}", Mathf.CeilToInt(Mathf.Lerp(start, end, i)));
            yield return null;
        }
    }
}
