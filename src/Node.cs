using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cell of the player's board; i is the row (0 at the top), j the column.
/// </summary>
public class Node : MonoBehaviour {

	public const int MAX_COL = 9;

	[Header("Variables")]
	public PlayStage board;
	public Vector3 itemPosition;

	// Components
	public Tile tile;
	public HPBlock hp;
	public Item item;
	public Obstacle obstacle;

	[Header("Index")]
	public int i;
	public int j;

	public Node LeftNeighbor() {
		return board.GetNode (i, j - 1);
	}

	public Node RightNeighbor() {
		return board.GetNode (i, j + 1);
	}

	public Node TopNeighbor() {
		return board.GetNode (i - 1, j);
	}

	public Node BottomNeighbor() {
		return board.GetNode (i + 1, j);
	}

	public bool HasObstacleGuard {
		get {
			return obstacle != null && obstacle.guard.enabled;
		}
	}

	/// <summary>
	/// Puts a new item of the type on this node (node.item, item.node and item.board are set here).
	/// GEM_RANDOM draws a colour; obstacle types have no item of their own and give null.
	/// </summary>
	public Item GenerateItem(ITEM_TYPE type) {
		if (type == ITEM_TYPE.GEM_RANDOM)
			type = PowerUpController.Instance.GetRandomGem ();
		if (type == ITEM_TYPE.NONE || ItemDef.IsObstacle (type))
			return null;

		string path = Configure.Gem ();
		if (ItemDef.IsRainbow (type))
			path = "Prefabs/Items/breaker_rainbow";
		else if (ItemDef.IsAbility (type))
			path = "Prefabs/Items/item_ability";
		else if (ItemDef.IsBombPower (type))
			path = Configure.PowerGemBomb ();
		else if (ItemDef.IsColPower (type))
			path = Configure.PowerGemCol ();
		else if (ItemDef.IsRowPower (type))
			path = Configure.PowerGemRow ();

		GameObject objItem = UnityPooler.GameObjectPool.Get (Resources.Load<GameObject> (path));
		int index = Item.ITEM_NO++;
		objItem.name = string.Format ("Item {0}", index);
		item = objItem.GetComponent<Item> ();
		item.itemNo = index;
		item.board = board;
		item.SetNode (this);
		objItem.transform.position = itemPosition;

		if (ItemDef.IsZapped (type))
			item.SetZapGem (type);
		else if (ItemDef.IsAbility (type))
			item.SetAbility (type, type - ITEM_TYPE.GEM_ABILITY1);
		else
			item.SetGeneral (type);

		if (ItemDef.IsRainbow (type))
			board.AddRainBow (item);
		else if (ItemDef.IsAbility (type))
			board.AddAbility (item);
		return item;
	}

	/// <summary>
	/// With no item, or between prefabs (rainbow, ability, power gems), a new item is made; otherwise
	/// the item is reused in place. Obstacles go onto the item or the node as Item.SetObstacle decides.
	/// </summary>
	public void ChangeItem(ITEM_TYPE type) {
		bool newPrefab = ItemDef.IsSpecial (type) || ItemDef.IsColPower (type) || ItemDef.IsRowPower (type) || ItemDef.IsBombPower (type);
		if (item != null && !ItemDef.IsObstacle (type) && (newPrefab || item.IsSpecialPowerGem () || item.IsColPowerGem () || item.IsRowPowerGem () || item.IsBombPowerGem ())) {
			if (ItemDef.IsAbility (item.type))
				board.RemoveAbility (item);
			else if (item.IsRainbowPowerGem ())
				board.RemoveRainBow (item);
			item.ReleaseItem ();
			item = null;
		}
		if (ItemDef.IsObstacle (type)) {
			if (item != null)
				item.SetObstacle (type);
		} else if (item == null)
			GenerateItem (type);
		else if (ItemDef.IsZapped (type))
			item.SetZapGem (type);
		else
			item.SetGeneral (type);
	}

	public void ChangeNormalGemColor(int itemColor, int nPowerColor, bool showEffect = false) {
		ChangeItem (ItemDef.GetGem (itemColor));
	}

	/// <summary>
	/// An HP block on this node; it loses one level per hit (Node.HpExplode).
	/// </summary>
	public void AddHP(HP_TYPE hpType) {
		GameObject objHP = new GameObject ("HP");
		objHP.transform.SetParent (transform);
		objHP.transform.position = itemPosition;
		hp = objHP.AddComponent<HPBlock> ();
		hp.SetType (hpType, false);
	}

	/// <summary>
	/// The items in line with newItem through this node, as if newItem sat here (newItem first). The
	/// walk stops at a different colour, an unmatchable or destroying item, and newItem's own cell.
	/// </summary>
	public List<Item> Line(Item newItem, bool row) {
		var line = new List<Item> { newItem };
		for (int d = -1; d <= 1; d += 2) {
			for (Node n = Step (this, row, d); n != null && n.item != null && n.item != newItem && !n.item.destroying
				&& n.item.Matchable () && n.item.color == newItem.color; n = Step (n, row, d))
				line.Add (n.item);
		}
		return line;
	}

	Node Step(Node n, bool row, int d) {
		return row ? board.GetNode (n.i, n.j + d) : board.GetNode (n.i + d, n.j);
	}

	/// <summary>
	/// The row line and the column line through this node that reach the length, together (so an L or
	/// a T counts both arms). Null when this node has no matchable item.
	/// </summary>
	public List<Item> FindMatches(FIND_DIRECTION direction = FIND_DIRECTION.NONE, int matches = 3) {
		if (item == null || !item.Matchable () || item.destroying)
			return null;
		var found = new List<Item> ();
		if (direction != FIND_DIRECTION.COLUMN && Line (item, true).Count >= matches)
			found.AddRange (Line (item, true));
		if (direction != FIND_DIRECTION.ROW && Line (item, false).Count >= matches)
			found.AddRange (Line (item, false).FindAll (x => !found.Contains (x)));
		return found;
	}

	/// <summary>
	/// The longest straight line newItem would make here, or 0 below the length.
	/// </summary>
	public int PredictMatches(Item newItem, FIND_DIRECTION direction = FIND_DIRECTION.NONE, int matches = 3) {
		if (newItem == null || !newItem.Matchable ())
			return 0;
		int row = direction != FIND_DIRECTION.COLUMN ? Line (newItem, true).Count : 0;
		int col = direction != FIND_DIRECTION.ROW ? Line (newItem, false).Count : 0;
		int best = Mathf.Max (row, col);
		return best >= matches ? best : 0;
	}

	public bool CanStoreItem() {
		return tile != null && (tile.type == TILE_TYPE.DARK_TILE || tile.type == TILE_TYPE.LIGHT_TILE);
	}

	public bool CanGoThrough() {
		return tile != null && tile.type != TILE_TYPE.NONE;
	}

	public bool CanGenerateNewItem() {
		if (!CanStoreItem ())
			return false;
		for (int k = i - 1; k >= 0; k--) {
			Node topNode = board.GetNode (k, j);
			if (topNode != null && (!topNode.CanGoThrough () || (topNode.item != null && !topNode.item.Movable ())))
				return false;
		}
		return true;
	}

	/// <summary>
	/// As ANode.GetSourceNode: straight up through empty cells first, then up-left, then up-right.
	/// </summary>
	public Node GetSourceNode() {
		Node top = board.GetNode (i - 1, j);
		if (top != null && top.item == null && top.CanGoThrough () && top.GetSourceNode () != null)
			return top.GetSourceNode ();
		if (top != null && top.item != null && top.item.Movable ())
			return top;
		foreach (Node side in new Node[] { board.GetNode (i - 1, j - 1), board.GetNode (i - 1, j + 1) }) {
			if (side == null)
				continue;
			if (side.item == null && side.CanGoThrough () && side.GetSourceNode () != null)
				return side.GetSourceNode ();
			if (side.item != null && side.item.Movable ())
				return side;
		}
		return null;
	}

	/// <summary>
	/// As ANode.GetMovePath: the empty cells an item falls through, from the highest down to this node.
	/// </summary>
	public List<Vector3> GetMovePath() {
		var positions = new List<Vector3> ();
		foreach (Node n in new Node[] { board.GetNode (i - 1, j), board.GetNode (i - 1, j - 1), board.GetNode (i - 1, j + 1) }) {
			if (n != null && n.item == null && n.CanGoThrough () && n.GetSourceNode () != null) {
				positions.AddRange (n.GetMovePath ());
				break;
			}
			if (n != null && n.item != null && n.item.Movable ())
				break;
		}
		positions.Add (itemPosition);
		return positions;
	}

	/// <summary>
	/// One hit on this node's HP block, by an item that breaks HP or when forced: HP_3 → HP_2 → HP_1 → gone.
	/// </summary>
	public void HpExplode(bool forceRemoveHP) {
		if (hp == null || item == null || !(ItemDef.IsHPBreakable (item.type) || forceRemoveHP))
			return;
		UnityEventManager.TriggerEvent ("HPBlockExplode");
		if (hp.type == HP_TYPE.HP_1) {
			board.CollectObjective (hp);
			Destroy (hp.gameObject);
			hp = null;
		} else {
			// The explode animation's end (ExplodeState) shows the lower level: Normal is called here.
			hp.Explode (item, hp.type - 1);
			hp.type = hp.type - 1;
			hp.Normal ();
		}
	}

	public void ObstacleExplode() {
		if (obstacle != null) {
			obstacle.Release ();
			obstacle = null;
		}
	}
}
