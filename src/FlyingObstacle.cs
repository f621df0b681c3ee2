using UnityEngine;

/// <summary>
/// An obstacle flying onto the opponent's board.
/// </summary>
public class FlyingObstacle : MonoBehaviour {

	public SpriteRenderer icon;

	public void SetType(ITEM_TYPE type) {
		icon.sprite = Configure.ObstacleSprite (type);
	}
}
