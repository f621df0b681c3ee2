/*
 * While the button is held, the tip fades in and the icon dims over a quarter second; releasing
 * reverses both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UITipButton : MonoBehaviour,
    IPointerDownHandler, IPointerUpHandler
{
    [Header("Button")]
    public Image icon;
    [Header("Tip")]
    public CanvasGroup tipCanvas;

    public void OnPointerDown(PointerEventData eventData)
    {
        this.tipCanvas.DOFade(1f, 0.25f);
        this.icon.CrossFadeColor(Configure.DisabledColor, 0.25f, false, false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.tipCanvas.DOFade(0f, 0.25f);
        // White restores the icon's untinted colour.
        this.icon.CrossFadeColor(Color.white, 0.25f, false, false);
    }
}
