using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// The countdown shown on a zapped gem; fires "CounterZero" with the item's number at zero.
/// </summary>
public class Counter : MonoBehaviour {

	public TextMeshProUGUI text;
	public GameObject goFx;
	public int count;

	int _itemNo;

	/// <summary>
	/// Counts down one per "UserSwap" (a swap that made a line).
	/// </summary>
	public void SetInfo(int itemNo, int count, ITEM_TYPE type) {
		_itemNo = itemNo;
		this.count = count;
		text.text = count.ToString ();
		UnityEventManager.StartListeningIntEvent ("UserSwap", OnUserSwap);
	}

	void OnUserSwap(int swaps) {
		count -= swaps;
		text.text = count.ToString ();
		if (count <= 0) {
			UnityEventManager.StopListeningIntEvent ("UserSwap", OnUserSwap);
			UnityEventManager.TriggerIntEvent ("CounterZero", _itemNo);
		}
	}

	void OnDestroy() {
		UnityEventManager.StopListeningIntEvent ("UserSwap", OnUserSwap);
	}

	public void PlayRestore() {
		transform.localScale = Vector3.one * 1.5f;
		transform.DOScale (1f, 0.3f);
	}

	public void ShowFxObj(bool show) {
		goFx.SetActive (show);
	}
}
