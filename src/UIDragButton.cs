using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIDragButton : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler 
{
    public UnityEvent onPressDrag = new UnityEvent();

	/// <summary>
	/// Cleared on every pointer down so each press fires onPressDrag at most once, on its first
	/// drag event.
	/// </summary>
	private bool swaponce = false;

	public void OnDrag(PointerEventData eventData)
	{
		if (!swaponce)
        {
            swaponce = true;
            onPressDrag.Invoke();
        }
	}
    public void OnPointerDown(PointerEventData eventData)
    {
		swaponce = false;
		// Both tweens are tagged with this component as id, so each press or release kills the
		// other's running tween first.
		DOTween.Kill(this, false);
		transform.DOScale(Vector3.one * Configure.Instance.swapGrowScale, Configure.Instance.swapTime).SetId(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		DOTween.Kill(this, false);
		transform.DOScale(Vector3.one, Configure.Instance.swapTime).SetId(this);
    }
}
