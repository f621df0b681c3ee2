using UnityEngine;

/// <summary>
/// A tappable special item on the board: a press and release on it taps the item (Item.OnClicked),
/// unless a swap cancelled the press.
/// </summary>
public class SpecialItemButton : MonoBehaviour {

	bool _pressed;

	void OnMouseDown() {
		_pressed = true;
	}

	void OnMouseUp() {
		if (_pressed)
			GetComponent<Item> ().OnClicked ();
		_pressed = false;
	}

	public void Cancel() {
		_pressed = false;
	}
}
