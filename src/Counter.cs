using UnityEngine;

/// <summary>
/// The countdown shown on a zapped gem; fires "CounterZero" with the item's number at zero.
/// </summary>
public class Counter : MonoBehaviour {

	public void SetInfo(int itemNo, int count, ITEM_TYPE type) {
		throw new System.NotImplementedException();
	}

	public void PlayRestore() {
		throw new System.NotImplementedException();
	}

	public void ShowFxObj(bool show) {
		throw new System.NotImplementedException();
	}
}
