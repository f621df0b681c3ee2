/*
 * While the empty slot is held, the tip fades in over 0.25 s and the slot text dims; releasing
 * reverses both.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class UIGachaEmpty : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public TextMeshProUGUI slotText;
    public UIGachaEmptyTip tip;

    public void OnPointerDown(PointerEventData eventData)
    {
        tip.canvasGroup.DOFade(1, 0.25f);
        slotText.CrossFadeColor(Configure.DisabledColor, 0.25f, false, false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        tip.canvasGroup.DOFade(0, 0.25f);
        slotText.CrossFadeColor(Color.white, 0.25f, false, false);
    }
}
