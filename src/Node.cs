using UnityEngine;

/// <summary>
/// A cell of the player's board; i is the row (0 at the top), j the column.
/// </summary>
public class Node : MonoBehaviour {

	public const int MAX_COL = 9;

	[Header("Variables")]
	public Vector3 itemPosition;

	// Components
	public Item item;
	public Obstacle obstacle;

	[Header("Index")]
	public int i;
	public int j;

	public bool HasObstacleGuard {
		get {
			throw new System.NotImplementedException();
		}
	}

	public Node LeftNeighbor() {
		throw new System.NotImplementedException();
	}

	public Node RightNeighbor() {
		throw new System.NotImplementedException();
	}

	public Node TopNeighbor() {
		throw new System.NotImplementedException();
	}

	public Node BottomNeighbor() {
		throw new System.NotImplementedException();
	}

	public Item GenerateItem(ITEM_TYPE type) {
		throw new System.NotImplementedException();
	}

	public void ChangeItem(ITEM_TYPE type) {
		throw new System.NotImplementedException();
	}

	public void ChangeNormalGemColor(int itemColor, int nPowerColor, bool showEffect = false) {
		throw new System.NotImplementedException();
	}

	public int PredictMatches(Item newItem, FIND_DIRECTION direction = FIND_DIRECTION.NONE, int matches = 3) {
		throw new System.NotImplementedException();
	}

	public void HpExplode(bool forceRemoveHP) {
		throw new System.NotImplementedException();
	}

	public void ObstacleExplode() {
		throw new System.NotImplementedException();
	}
}
