/*
 * Holding the icon fills the tip via SetPowerup with this name, type and lock flag, fades it in
 * over 0.25 s and dims the icon. Releasing fades the tip out and restores white.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPowerupIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public string powerupName;

    public Image iconBG;
    public Image icon;

    public UIPowerupTip tip;

    /// <summary>
    /// Passed to the tip: 0 looks up obstacle data, anything else powerup data.
    /// </summary>
    public int type = 0;
    public bool isLocked = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        tip.SetPowerup(powerupName, type, isLocked);
        tip.canvasGroup.DOFade(1, 0.25f);
        icon.CrossFadeColor(Configure.DisabledColor, 0.25f, false, false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        tip.canvasGroup.DOFade(0, 0.25f);
        icon.CrossFadeColor(Color.white, 0.25f, false, false);
    }
}
