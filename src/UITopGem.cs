using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The top gem counter: shows the balance, and rolls it up over a second when gem is collected.
/// </summary>
public class UITopGem : SceneSingleton<UITopGem>
{
    public TextMeshProUGUI userGem;
    public Transform tfIcon;
    public Animator animIcon;

    private int _currentGem;

    void Start()
    {
        ReloadGem(AccountManager.CurrentUser.CurrentGem);
    }

    public void ReloadGem(int nCurrentGem)
    {
        _currentGem = nCurrentGem;
        userGem.text = string.Format("{0:#,0}", nCurrentGem);
    }

    public void Collect()
    {
        if (animIcon != null)
            animIcon.SetTrigger("Bounce");
    }

    public void AddGem(int nAddGem)
    {
        StartCoroutine(RunAmount(_currentGem, _currentGem + nAddGem, 1f));
    }

    IEnumerator RunAmount(int start, int end, float duration)
    {
        // The end value is kept at once, so a roll started during this one starts from it.
        _currentGem = end;
        float i = 0f;
        while (i < 1f)
        {
            i += Time.deltaTime / duration;
            userGem.text = string.Format("{0:#,0}", Mathf.CeilToInt(Mathf.Lerp(start, end, i)));
            yield return null;
        }
    }
}
