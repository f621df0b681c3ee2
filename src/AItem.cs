using UnityEngine;

/// <summary>
/// An item on the opponent's board; the AI copy of Item.
/// </summary>
public class AItem : MonoBehaviour {

	public static int ITEM_NO = 0;

	[Header("Parent")]
	public OpponentStage board;
	public ANode node;

	[Header("Variables")]
	public int itemNo;
	public int color;
	public ITEM_TYPE type = ITEM_TYPE.NONE;
	public bool destroying;

	[Header("Swap")]
	public SwapTransaction swapTrx;

	SpriteRenderer _renderer;

	public SpriteRenderer SprRenderer {
		get {
			return _renderer;
		}
	}

	void Awake() {
		_renderer = GetComponent<SpriteRenderer>();
	}

	public bool Matchable() {
		throw new System.NotImplementedException();
	}

	public bool Movable() {
		throw new System.NotImplementedException();
	}

	public bool IsNormalGem() {
		throw new System.NotImplementedException();
	}

	public bool IsSpecialPowerGem() {
		throw new System.NotImplementedException();
	}

	public void SetNode(ANode targetNode) {
		throw new System.NotImplementedException();
	}

	public void SetGeneral(ITEM_TYPE t) {
		throw new System.NotImplementedException();
	}

	public void SetObstacle(ITEM_TYPE t) {
		throw new System.NotImplementedException();
	}

	public void SetZapGem(ITEM_TYPE t) {
		throw new System.NotImplementedException();
	}

	public void SetAbility(ITEM_TYPE t, int nPowerIndex) {
		throw new System.NotImplementedException();
	}

	public void Swap(SWAP_DIRECTION dir) {
		throw new System.NotImplementedException();
	}

	public void ResetSwap() {
		throw new System.NotImplementedException();
	}

	public void RelaseCounter() {
		throw new System.NotImplementedException();
	}

	public void ReleaseItem() {
		throw new System.NotImplementedException();
	}
}
