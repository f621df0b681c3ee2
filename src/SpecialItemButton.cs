using UnityEngine;

/// <summary>
/// A tappable special item on the board.
/// </summary>
public class SpecialItemButton : MonoBehaviour {

	public void Cancel() {
		throw new System.NotImplementedException();
	}
}
