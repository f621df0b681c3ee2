using UnityEngine;

/// <summary>
/// An obstacle flying onto the opponent's board.
/// </summary>
public class FlyingObstacle : MonoBehaviour {

	public void SetType(ITEM_TYPE type) {
		throw new System.NotImplementedException();
	}
}
