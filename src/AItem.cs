/*
 * An item on the opponent's board, pooled and reused. The SetGeneral, SetObstacle, SetZapGem and
 * SetAbility methods decide what it is. Swap moves it with DOTween and then commits or rolls back
 * a SwapTransaction. DestroyItem shrinks it, then ReleaseItem resets it and returns it to the
 * pool, and the node may be refilled with the next type. The destroying and dropping flags and
 * swapTrx are shared between these paths, and Swappable checks all three.
 */
using UnityEngine;
using DG.Tweening;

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
	/// <summary>
	/// Read after the destroy tween ends: anything other than NONE is generated on the emptied
	/// node.
	/// </summary>
	public ITEM_TYPE next = ITEM_TYPE.NONE;
	public int ability;
	public bool destroying;
	public bool dropping;
	public Obstacle obstacle;

	[Header("Swap")]
	public SwapTransaction swapTrx;

	SpriteRenderer _renderer;
	Counter _counter;

	public SpriteRenderer SprRenderer {
		get {
			return _renderer;
		}
	}

	void Awake() {
		// Cached here because SetGeneral writes the sprite through it.
		_renderer = GetComponent<SpriteRenderer>();
	}

	public bool Matchable() {
		return ItemDef.Matchable (type);
	}

	public bool Movable() {
		return ItemDef.Movable (type);
	}

	public bool Swappable() {
		// An item that is being cleared, is falling, or is already in a swap cannot start another
		// swap.
		return ItemDef.Swappable (type) && !destroying && !dropping && swapTrx == null;
	}

	public bool IsNormalGem() {
		return ItemDef.IsNormal (type);
	}

	public bool IsSpecialPowerGem() {
		return ItemDef.IsSpecial (type);
	}

	public void SetNode(ANode targetNode) {
		node = targetNode;
		transform.SetParent (targetNode.transform);
	}

	public void SetGeneral(ITEM_TYPE t) {
		type = t;
		color = ItemDef.GetColor (t);
		_renderer.sprite = Configure.ItemSprite (t);
		_renderer.color = Color.white;
		_renderer.enabled = true;
		// A retype replaces an obstacle type, so the obstacle object goes back to its pool.
		if (obstacle != null) {
			obstacle.Release ();
			obstacle = null;
		}
	}

	/// <summary>
	/// Freeze, poison, void, cage and boulder retype the item; cloud, guard, storm and fire sit on the node.
	/// </summary>
	public void SetObstacle(ITEM_TYPE t) {
		GameObject goObstacle = UnityPooler.GameObjectPool.Get (Resources.Load<GameObject> (Configure.ObstacleAI ()));
		Obstacle obs = goObstacle.GetComponent<Obstacle> ();
		switch (t) {
		case ITEM_TYPE.OBSTACLE_CLOUD:
		case ITEM_TYPE.OBSTACLE_GUARD:
		case ITEM_TYPE.OBSTACLE_STORM:
		case ITEM_TYPE.OBSTACLE_FIRE:
			// Node obstacles leave the item's type alone and sit at the item's spot within the
			// node.
			goObstacle.transform.SetParent (node.transform);
			goObstacle.transform.localPosition = transform.localPosition;
			node.obstacle = obs;
			obs.SetAiType (t, node, null);
			break;
		default:
			type = t;
			goObstacle.transform.SetParent (transform);
			goObstacle.transform.localPosition = Vector3.zero;
			obstacle = obs;
			obs.SetAiType (t, null, this);
			// A boulder hides the gem beneath it; the other item obstacles leave the gem visible.
			_renderer.enabled = t != ITEM_TYPE.OBSTACLE_BOULDER;
			break;
		}
	}

	public void SetZapGem(ITEM_TYPE t) {
		SetGeneral (t);
		// The counter is a child object, so ReleaseItem destroys it; it starts at timerGemCount.
		_counter = Util.AddChild (gameObject, Resources.Load<GameObject> (Configure.CounterAI ())).GetComponent<Counter> ();
		_counter.SetInfo (itemNo, Configure.Instance.timerGemCount, type);
	}

	public void SetAbility(ITEM_TYPE t, int nPowerIndex) {
		type = t;
		ability = nPowerIndex;
		color = ItemDef.COLOR_NONE;
		_renderer.color = Color.white;
	}

	/// <summary>
	/// The AI's move (HintAction): swaps with the neighbour in that direction; a swap that makes no line
	/// (and holds no rainbow) goes back.
	/// </summary>
	public void Swap(SWAP_DIRECTION dir) {
		ANode other = dir == SWAP_DIRECTION.LEFT ? node.LeftNeighbor () : dir == SWAP_DIRECTION.RIGHT ? node.RightNeighbor ()
			: dir == SWAP_DIRECTION.TOP ? node.TopNeighbor () : node.BottomNeighbor ();
		if (other == null || other.item == null || !Swappable () || !other.item.Swappable ())
			return;
		AItem target = other.item;
		ANode from = node;
		// Both are predicted before the move: other.PredictMatches(this) counts the lines this
		// item would make on the other node.
		bool rainbow = ItemDef.IsRainbow (type) || ItemDef.IsRainbow (target.type);
		bool lines = other.PredictMatches (this) > 0 || from.PredictMatches (target) > 0;
		SwapTransaction trx = SwapTransaction.Add (from, other, this, target);
		float time = Configure.Instance.swapTime;
		// The board stays in its moving state until Moving(false) runs, on either the commit path
		// or the rollback path.
		board.Moving (true);
		// Tagged with this item as its id, so ResetSwap's DOTween.Kill(this) stops it.
		transform.DOMove (other.itemPosition, time).SetId (this);
		target.transform.DOMove (from.itemPosition, time).SetId (target).OnComplete (() => {
			if (rainbow || lines) {
				SwapTransaction.Commit (trx);
				if (rainbow)
					board.DestroyRainbow (ItemDef.IsRainbow (type) ? this : target, ItemDef.IsRainbow (type) ? target : this);
				board.Moving (false);
				board.FindMatches ();
				return;
			}
			transform.DOMove (from.itemPosition, time);
			target.transform.DOMove (other.itemPosition, time).OnComplete (() => {
				SwapTransaction.Rollback (trx);
				board.Moving (false);
			});
		});
	}

	public void ResetSwap() {
		DOTween.Kill (this);
		swapTrx = null;
	}

	/// <summary>
	/// A cleared item: the HP block under it takes a hit, a power gem blasts its line or its 3x3, and a
	/// next type (a power gem made by the match) takes its place.
	/// </summary>
	public void DestroyItem() {
		// Stops a second clear; a null node means the item is already released.
		if (destroying || node == null)
			return;
		destroying = true;
		board.OnItemCleared (this);
		node.HpExplode (false);
		node.ObstacleExplode ();
		if (ItemDef.IsRowPower (type) || ItemDef.IsColPower (type) || ItemDef.IsBombPower (type))
			board.Blast (node, ItemDef.IsRowPower (type), ItemDef.IsColPower (type));
		transform.DOScale (Vector3.zero, Configure.Instance.destroyTime).OnComplete (() => {
			// Copied first because ReleaseItem nulls node and next. The check skips clearing a
			// node that already holds another item.
			ANode at = node;
			ITEM_TYPE become = next;
			if (at.item == this)
				at.item = null;
			ReleaseItem ();
			if (become != ITEM_TYPE.NONE)
				at.GenerateItem (become);
		});
	}

	/// <summary>
	/// Falls to its node along the path (from the top, ending at the node).
	/// </summary>
	public void Drop(Vector3 from) {
		dropping = true;
		transform.position = from;
		// Scaled by distance in node sizes, with a floor of 1. For example, with dropTime 0.1, a
		// fall of 3 nodes takes 0.3 s, and half a node takes 0.1 s.
		float time = Configure.Instance.dropTime * Mathf.Max (1f, Vector3.Distance (from, node.itemPosition) / board.NodeSize ());
		transform.DOMove (node.itemPosition, time).OnComplete (() => dropping = false);
	}

	public void RelaseCounter() {
		if (_counter != null)
			Destroy (_counter.gameObject);
		_counter = null;
	}

	public void ReleaseItem() {
		ResetSwap ();
		RelaseCounter ();
		DOTween.Kill (transform);
		if (obstacle != null) {
			obstacle.Release ();
			obstacle = null;
		}
		// Rainbow and ability items are tracked by the board and must leave its list.
		if (ItemDef.IsRainbow (type) || ItemDef.IsAbility (type))
			board.RemoveSpecial (this);
		gameObject.SetActive (false);
		// Each field returns to its starting value, so the next Get from the pool gets a fresh
		// item.
		transform.localScale = Vector3.one;
		destroying = false;
		dropping = false;
		type = ITEM_TYPE.NONE;
		next = ITEM_TYPE.NONE;
		node = null;
		UnityPooler.GameObjectPool.Release (gameObject);
	}
}
