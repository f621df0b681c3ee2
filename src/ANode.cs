/*
 * ANode is one cell of the opponent board, at row i and column j, holding its tile, HP block, item
 * and obstacle. Neighbour lookups all go through board.GetNode, and three jobs build on them:
 * match search walks along a row and a column and collects items keyed by node order; refill walks
 * upward, straight up first and then diagonally, to find where a falling item comes from and the
 * path it takes; item changes either reconfigure the current item or release it and build a new
 * one. New items are made by GenerateItem and InstantiateItem, which pick a prefab by type, take
 * an instance from a pool, parent it to this node and store it in item, and register rainbow and
 * ability items with the OpponentStage singleton. HintAction pairs an item with a swap direction
 * so a suggested move can be replayed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class ANode : MonoBehaviour {

	[Header("Variables")]
	public OpponentStage board;
	/// <summary>
	/// World position of the last item instantiated here, captured after parenting; it is the spawn
	/// point for effects, HP blocks and flying obstacles, and the first point of GetMovePath.
	/// </summary>
	public Vector3 itemPosition;
	
	// Components
	public Tile tile;
	public HPBlock hp;
	public AItem item;
	public Obstacle obstacle;

	[Header("Index")]
	public int i;
	public int j;
	/// <summary>
	/// Key used by the match dictionaries, so a node is counted at most once per search.
	/// </summary>
	public int order;
	public bool bottom;

	/// <summary>
	/// Each neighbour is the cell at a fixed row or column offset, whatever board.GetNode returns
	/// for it; callers in this class treat a null result as no neighbour.
	/// </summary>
	public ANode LeftNeighbor() {
		return board.GetNode (i, j - 1);
	}

	public ANode RightNeighbor() {
		return board.GetNode (i, j + 1);
	}

	public ANode TopNeighbor() {
		return board.GetNode (i - 1, j);
	}

	public ANode BottomNeighbor() {
		return board.GetNode (i + 1, j);
	}

	public ANode TopLeftNeighbor() {
		return board.GetNode (i - 1, j - 1);
	}

	public ANode TopRightNeighbor() {
		return board.GetNode (i - 1, j + 1);
	}

	public ANode BottomLeftNeighbor() {
		return board.GetNode (i + 1, j - 1);
	}

	public ANode BottomRightNeighbor() {
		return board.GetNode (i + 1, j + 1);
	}

	public bool HasObstacleGuard {
		get {
			if (obstacle != null && obstacle.guard.enabled)
				return true;
			return false;
		}
	}

	/// <summary>
	/// GEM_RANDOM draws a type from AIPowerUpController, and every listed type is built directly;
	/// any other type leaves the result null. Registration below tests the requested type.
	/// </summary>
	public AItem GenerateItem(ITEM_TYPE type) {
		AItem generatedItem = null;
		switch (type) {
		case ITEM_TYPE.GEM_RANDOM:
			generatedItem = GenerateRandomItem ();
			break;
		case ITEM_TYPE.GEM_RAINBOW:
		case ITEM_TYPE.GEM_WIND:
		case ITEM_TYPE.GEM_LIFE:
		case ITEM_TYPE.GEM_WARMTH:
		case ITEM_TYPE.GEM_SOLAR:
		case ITEM_TYPE.GEM_WATER:
		case ITEM_TYPE.GEM_EARTH:
		case ITEM_TYPE.GEM_WIND_COL:
		case ITEM_TYPE.GEM_LIFE_COL:
		case ITEM_TYPE.GEM_WARMTH_COL:
		case ITEM_TYPE.GEM_SOLAR_COL:
		case ITEM_TYPE.GEM_WATER_COL:
		case ITEM_TYPE.GEM_EARTH_COL:
		case ITEM_TYPE.GEM_WIND_ROW:
		case ITEM_TYPE.GEM_LIFE_ROW:
		case ITEM_TYPE.GEM_WARMTH_ROW:
		case ITEM_TYPE.GEM_SOLAR_ROW:
		case ITEM_TYPE.GEM_WATER_ROW:
		case ITEM_TYPE.GEM_EARTH_ROW:
		case ITEM_TYPE.GEM_WIND_BOMB:
		case ITEM_TYPE.GEM_LIFE_BOMB:
		case ITEM_TYPE.GEM_WARMTH_BOMB:
		case ITEM_TYPE.GEM_SOLAR_BOMB:
		case ITEM_TYPE.GEM_WATER_BOMB:
		case ITEM_TYPE.GEM_EARTH_BOMB:
		case ITEM_TYPE.GEM_ZAPPED_WIND:
		case ITEM_TYPE.GEM_ZAPPED_LIFE:
		case ITEM_TYPE.GEM_ZAPPED_WARMTH:
		case ITEM_TYPE.GEM_ZAPPED_SOLAR:
		case ITEM_TYPE.GEM_ZAPPED_WATER:
		case ITEM_TYPE.GEM_ZAPPED_EARTH:
		case ITEM_TYPE.GEM_SINGLE_ROW:
		case ITEM_TYPE.GEM_SINGLE_COL:
		case ITEM_TYPE.GEM_SINGLE_BOMB:
		case ITEM_TYPE.GEM_ABILITY1:
		case ITEM_TYPE.GEM_ABILITY2:
		case ITEM_TYPE.GEM_ABILITY3:
		case ITEM_TYPE.GEM_WILD_WEED:
		case ITEM_TYPE.GEM_STONE:
			generatedItem = InstantiateItem (type);
			break;
		}

		if (ItemDef.IsRainbow (type))
			OpponentStage.Instance.AddRainBow (generatedItem);
		else if (ItemDef.IsAbility (type))
			OpponentStage.Instance.AddAbility (generatedItem);
		
		return generatedItem;
	}

	private AItem GenerateRandomItem() {
		ITEM_TYPE itemType = AIPowerUpController.Instance.GetRandomItem ();
		return InstantiateItem (itemType);
	}

	/// <summary>
	/// Prefab choice is checked in order: special (only rainbow and the three ability types get a
	/// prefab there), then bomb, column and row power gems, else a plain gem. If the pool returns
	/// nothing, the node's item is left untouched and null is returned.
	/// </summary>
	private AItem InstantiateItem(ITEM_TYPE type) {
		GameObject prefab = null;
		if (ItemDef.IsSpecial (type)) {
			switch (type) {
			case ITEM_TYPE.GEM_RAINBOW:
				prefab = Resources.Load ("Prefabs/Items/AI/ai_breaker_rainbow") as GameObject; 
				break;
			case ITEM_TYPE.GEM_ABILITY1:
			case ITEM_TYPE.GEM_ABILITY2:
			case ITEM_TYPE.GEM_ABILITY3:
				prefab = Resources.Load ("Prefabs/Items/AI/ai_item_ability") as GameObject; 
				break;
			}
		}
		else if (ItemDef.IsBombPower (type)) {
			prefab = Resources.Load<GameObject> (Configure.PowerGemBombAI ());
		}
		else if (ItemDef.IsColPower (type)) {
			prefab = Resources.Load<GameObject> (Configure.PowerGemColAI ());
		}
		else if (ItemDef.IsRowPower (type)) {
			prefab = Resources.Load<GameObject> (Configure.PowerGemRowAI ());
		}
		else {
			prefab = Resources.Load<GameObject> (Configure.GemAI ());
		}

		GameObject objItem = UnityPooler.GameObjectPool.Get (prefab);
		if (objItem != null) {
			// The static counter is post-incremented, so each item gets its own number: with
			// ITEM_NO at 7 the item is named "AItem 7" and the counter becomes 8.
			int index = AItem.ITEM_NO++;

			objItem.transform.SetParent (gameObject.transform);
			objItem.name = string.Format ("AItem {0}", index);
			objItem.transform.localPosition = board.NodeLocalPosition (i, j);

			itemPosition = objItem.transform.position;
			item = objItem.GetComponent<AItem> ();
			item.itemNo = index;
			item.node = this;
			item.board = board;

			// Ability items are returned unconfigured; ChangeAbility calls SetAbility on them
			// afterwards.
			if (ItemDef.IsObstacle (type))
				item.SetObstacle (type);
			else if (ItemDef.IsZapped (type))
				item.SetZapGem (type);
			else if (ItemDef.IsAbility (type))
				return item;
			else {
				item.SetGeneral (type);
			}

			return item;
		}
		return null;
	}

	/// <summary>
	/// The item is swapped at once, and the coroutine only plays the visual.
	/// </summary>
	public void ChangeToObstacle(ITEM_TYPE obstacleType, int nPowerColor) {
		ChangeItem (obstacleType);
		StartCoroutine (RunChangeToObstacle (obstacleType, nPowerColor));
	}

	/// <summary>
	/// The flying obstacle starts 2 units back on Z at three times its scale, moves to Z 0 and
	/// shrinks to scale 1 over 0.2 s, and is returned to the pool after 0.5 s.
	/// </summary>
	IEnumerator RunChangeToObstacle(ITEM_TYPE obstacleType, int nPowerColor) {
		GameObject goObstacle = SproutObjectPool.Get ("Prefabs/FlyingItems/AI/ai_flying_obstacle");
		if (goObstacle != null) {
			goObstacle.transform.position = itemPosition - Vector3.forward * 2;
			goObstacle.transform.localScale = Vector3.one * 3;
			FlyingObstacle flying = goObstacle.GetComponent<FlyingObstacle> ();
			if (flying != null) {
				flying.SetType (obstacleType);
			}
			_ShowSpawnEffect (itemPosition, nPowerColor);

			LeanTween.moveZ (goObstacle, 0, 0.2f);
			goObstacle.transform.DOScale (Vector3.one, 0.2f);
			yield return new WaitForSeconds (0.5f);

			SproutObjectPool.Release (goObstacle);
		}
	}

	public void AddHP(int nPowerColor, HP_TYPE hpType) {
		// The HP block is instantiated rather than pooled, placed on itemPosition and becomes the
		// node's hp reference.
		GameObject objHP = Instantiate (Resources.Load<GameObject> (HPData.GetAIPrefab ()));
		if (objHP) {
			objHP.transform.SetParent (transform);
			objHP.name = "HP";
			objHP.transform.position = itemPosition;
			HPBlock hpBlock = objHP.GetComponent<HPBlock> ();
			hpBlock.SetType (hpType, true);
			hp = hpBlock;
			_ShowSpawnEffect (itemPosition, nPowerColor);
		}
	}

	/// <summary>
	/// The old item is released before a new one is generated, because a special gem uses a
	/// different prefab from the current item.
	/// </summary>
	public void ChangeToSpecial(ITEM_TYPE specialType, int nPowerColor) {
		if (item != null) {
			item.ReleaseItem ();
		}
		item = GenerateItem (specialType);
		_ShowSpawnEffect (itemPosition, nPowerColor);
	}

	public void ChangeAbility(ITEM_TYPE abilityType) {
		if (item != null) {
			item.ReleaseItem ();
		}
		item = GenerateItem (abilityType);
		// The ability index is the enum offset from GEM_ABILITY1, so GEM_ABILITY2 gives 1 when the
		// ability values are consecutive.
		item.SetAbility (abilityType, abilityType - ITEM_TYPE.GEM_ABILITY1);
	}

	public void ChangeNormalGemColor(int itemColor, int nPowerColor, bool showEffect = false) {
		ITEM_TYPE normalGemType = ItemDef.GetGem (itemColor);
		ChangeItem (normalGemType);

		if (showEffect) {
			_ShowSpawnEffect (itemPosition, nPowerColor);
		}
	}

	/// <summary>
	/// Only normal gems turn into their zapped form, and any other item is left as it is. The code
	/// reads item without a null check, so a gem must be present.
	/// </summary>
	public void ChangeZappedGem() {
		if (!item.IsNormalGem ())
			return;
		ChangeItem (ItemDef.GetZapGem (item.type));
	}

	/// <summary>
	/// There are four paths. An empty node gets a new item with its colour and sprite set. An
	/// ability type goes through ChangeAbility. A special power gem is released and regenerated,
	/// since its prefab differs. Any other item is kept, its counter is cleared and it is
	/// reconfigured in place.
	/// </summary>
	public void ChangeItem(ITEM_TYPE type) {
		if (item == null) {
			item = GenerateItem (type);
			item.color = ItemDef.GetColor (type);
			item.SprRenderer.sprite = Configure.ItemSprite (type);
		} else if (ItemDef.IsAbility (type))
			ChangeAbility (type);
		else if (item.IsSpecialPowerGem ()) {
			item.ReleaseItem ();
			item = GenerateItem (type);
		} else {
			item.RelaseCounter ();

			if (ItemDef.IsObstacle (type))
				item.SetObstacle (type);
			else if (ItemDef.IsZapped (type))
				item.SetZapGem (type);
			else
				item.SetGeneral (type);
		}
	}

	/// <summary>
	/// The method returns null when there is no matchable item here, and an empty list when nothing
	/// reaches the threshold. A row run shorter than matches is dropped. The column run is then
	/// gathered separately and merged by order key, so the shared centre counts once. With matches
	/// 3, a row of 2 plus a column of 3 gives 3 items, and a row of 3 plus a column of 3 gives 5.
	/// </summary>
	public List<AItem> FindMatches(FIND_DIRECTION direction = FIND_DIRECTION.NONE, int matches = 3) {
		List<AItem> collectItems = new List<AItem> ();
		Dictionary<int, AItem> countedNodes = new Dictionary<int, AItem> ();
		if (item == null || !item.Matchable ())
			return null;

		// Find horizontal matches
		if (direction != FIND_DIRECTION.COLUMN)
			countedNodes = FindMoreMatches (item.color, countedNodes, FIND_DIRECTION.ROW);
		if (countedNodes.Count < matches)
			countedNodes.Clear ();
		
		// Find vertical matches: the column is walked on its own, since this node's item is
		// already counted by a row run, and joins only when it reaches the threshold itself.
		if (direction != FIND_DIRECTION.ROW) {
			Dictionary<int, AItem> columnNodes = FindMoreMatches (item.color, new Dictionary<int, AItem> (), FIND_DIRECTION.COLUMN);
			if (columnNodes.Count >= matches)
				foreach (KeyValuePair<int, AItem> pair in columnNodes)
					countedNodes[pair.Key] = pair.Value;
		}

		if (countedNodes.Count < matches)
			countedNodes.Clear ();

		foreach (KeyValuePair<int, AItem> pair in countedNodes) {
			collectItems.Add(pair.Value);
		}

		return collectItems;
	}

	/// <summary>
	/// The search floods recursively along one axis. It stops at an empty or destroying node, a
	/// different colour, an unmatchable item, or an item already in the dictionary. That last check
	/// ends the walk when a neighbour steps back into the node that called it.
	/// </summary>
	private Dictionary<int, AItem> FindMoreMatches(int color, Dictionary<int, AItem> countedNodes, FIND_DIRECTION direction) {
		if (item == null || item.destroying)
			return countedNodes;

		if (item.color == color && !countedNodes.ContainsValue (item) 
			&& item.Matchable() && item.node != null) {
			if (!countedNodes.ContainsKey (item.node.order))
				countedNodes.Add (item.node.order, item);

			if (direction == FIND_DIRECTION.ROW) {
				if (LeftNeighbor () != null)
					countedNodes = LeftNeighbor ().FindMoreMatches (color, countedNodes, FIND_DIRECTION.ROW);
				if (RightNeighbor () != null)
					countedNodes = RightNeighbor ().FindMoreMatches (color, countedNodes, FIND_DIRECTION.ROW);
			} else if (direction == FIND_DIRECTION.COLUMN) {
				if (TopNeighbor () != null)
					countedNodes = TopNeighbor ().FindMoreMatches (color, countedNodes, FIND_DIRECTION.COLUMN);
				if (BottomNeighbor () != null)
					countedNodes = BottomNeighbor ().FindMoreMatches (color, countedNodes, FIND_DIRECTION.COLUMN);
			}
		}

		return countedNodes;
	}

	/// <summary>
	/// This mirrors FindMatches for a hypothetical newItem placed here and returns only the count.
	/// Neighbours are tested with their real items.
	/// </summary>
	public int PredictMatches(AItem newItem, FIND_DIRECTION direction = FIND_DIRECTION.NONE, int matches = 3) {
		List<AItem> collectItems = new List<AItem> ();
		Dictionary<int, AItem> countedNodes = new Dictionary<int, AItem> ();

		if (newItem == null || !newItem.Matchable ())
			return 0;
		// Find horizontal matches
		if (direction != FIND_DIRECTION.COLUMN)
			countedNodes = PredictMoreMatches (newItem, newItem.color, countedNodes, FIND_DIRECTION.ROW);
		if (countedNodes.Count < matches)
			countedNodes.Clear ();

		// Find vertical matches, walked on their own as in FindMatches
		if (direction != FIND_DIRECTION.ROW) {
			Dictionary<int, AItem> columnNodes = PredictMoreMatches (newItem, newItem.color, new Dictionary<int, AItem> (), FIND_DIRECTION.COLUMN);
			if (columnNodes.Count >= matches)
				foreach (KeyValuePair<int, AItem> pair in columnNodes)
					countedNodes[pair.Key] = pair.Value;
		}
		
		if (countedNodes.Count < matches)
			countedNodes.Clear ();
		
		foreach (KeyValuePair<int, AItem> pair in countedNodes) {
			collectItems.Add(pair.Value);
		}

		return collectItems.Count;
	}

	
	/// <summary>
	/// The key is this node's current item order, so a node with no item is skipped. The stored
	/// value is the item being tested. A walk back into the origin tests its real item, but the
	/// existing order key keeps it from being added twice.
	/// </summary>
	private Dictionary<int, AItem> PredictMoreMatches(AItem newItem, int color, Dictionary<int, AItem> countedNodes, FIND_DIRECTION direction) {
		if (newItem == null || newItem.destroying)
			return countedNodes;

		if (newItem.color == color && !countedNodes.ContainsValue (newItem) 
			&& newItem.Matchable() && item != null) {
			if (!countedNodes.ContainsKey (item.node.order))
				countedNodes.Add (item.node.order, newItem);

			if (direction == FIND_DIRECTION.ROW) {
				// Check left
				ANode neighbor = LeftNeighbor ();
				if (neighbor != null)
					countedNodes = neighbor.PredictMoreMatches (neighbor.item, color, countedNodes, FIND_DIRECTION.ROW);
				// Check right
				neighbor = RightNeighbor ();
				if (neighbor != null)
					countedNodes = neighbor.PredictMoreMatches (neighbor.item, color, countedNodes, FIND_DIRECTION.ROW);
			} else if (direction == FIND_DIRECTION.COLUMN) {
				// Check Top
				ANode neighbor = TopNeighbor ();
				if (TopNeighbor () != null)
					countedNodes = neighbor.PredictMoreMatches (neighbor.item, color, countedNodes, FIND_DIRECTION.COLUMN);
				// Check bottom
				neighbor = BottomNeighbor ();
				if (BottomNeighbor () != null)
					countedNodes = neighbor.PredictMoreMatches (neighbor.item, color, countedNodes, FIND_DIRECTION.COLUMN);
			}
		}
	
		return countedNodes;
	}

	#region New Methods

	/// <summary>
	/// This is a row-major index; with MAX_COL at 8, node (2,3) gives 2*8+3 = 19.
	/// </summary>
	public int OrderOnBoard() {
		return i * Node.MAX_COL + j;
	}

	/// <summary>
	/// Only dark and light tiles hold items, and a node without a tile holds none.
	/// </summary>
	public bool CanStoreItem() {
		if (tile != null) {
			if (tile.type == TILE_TYPE.DARK_TILE ||
			   tile.type == TILE_TYPE.LIGHT_TILE)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Any tile other than NONE lets items pass, including tiles that cannot store one.
	/// </summary>
	public bool CanGoThrough() {
		if (tile == null || tile.type == TILE_TYPE.NONE) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The check scans every row above in this column up to row 0. A tile that blocks passage or an
	/// immovable item above means new items cannot fall in, and rows where GetNode returns null are
	/// skipped.
	/// </summary>
	public bool CanGenerateNewItem() {
		if (CanStoreItem ()) {
			// Check its top nodes whether they are stoppers or not
			for (int k = i - 1; k >= 0; k--) {
				ANode topNode = board.GetNode (k, j);
				if (topNode != null) {
					// If the node allow vertical movement
					// if no tile, this node would be stopper node
					if (!topNode.CanGoThrough ()) {
						return false;
					}
					// If there is item under the top node,
					// this node would be stopper also
					if (topNode.item != null && !topNode.item.Movable ()) {
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The search recurses upward. An empty, passable node directly above lends its own source.
	/// After that, a diagonal neighbour lends its source if it is empty, or is itself the source if
	/// it holds a movable item. An item directly above is never returned as the source, and null
	/// means nothing can refill this node.
	/// </summary>
	public ANode GetSourceNode() {
		ANode resultNode = null;
		/*
		 * In highpriority:
		 * 1. Fill the node with items in its top neighbors vertically.
		 * 2. Fill the node with items in its top neighbors diagonally.
		 * 3. Fill the node with new item.
		 */
		ANode topNeighbor = board.GetNode (i - 1, j);
		if (topNeighbor != null
		   && topNeighbor.item == null && topNeighbor.CanGoThrough () 
		   && topNeighbor.GetSourceNode () != null) {
			resultNode = topNeighbor.GetSourceNode ();
		}
		if (resultNode != null)
			return resultNode;

		ANode topLeftNeighbor = board.GetNode (i - 1, j - 1);
		if (topLeftNeighbor != null) {
			if (topLeftNeighbor.item == null && topLeftNeighbor.CanGoThrough() 
				&& topLeftNeighbor.GetSourceNode () != null)
				resultNode = topLeftNeighbor.GetSourceNode ();
			else if (topLeftNeighbor.item != null && topLeftNeighbor.item.Movable ()) {
				resultNode = topLeftNeighbor;
			} 
		}
		if (resultNode != null)
			return resultNode;

		ANode topRightNeighbor = board.GetNode (i - 1, j + 1);
		if (topRightNeighbor != null) {
			if (topRightNeighbor.item == null && topRightNeighbor.CanGoThrough() 
				&& topRightNeighbor.GetSourceNode () != null)
				resultNode = topRightNeighbor.GetSourceNode ();
			else if (topRightNeighbor.item != null && topRightNeighbor.item.Movable ()) {
				resultNode = topRightNeighbor;
			} 
		}
		return resultNode;
	}

	/// <summary>
	/// The path follows the same choices as GetSourceNode and lists positions from this node
	/// upward, destination first. A diagonal neighbour holding the item is not appended. Example:
	/// an empty run at rows 4, 3 and 2 fed from a top-left item at row 1 gives [row 4, row 3, row
	/// 2].
	/// </summary>
	public List<Vector3> GetMovePath() {
		var positions = new List<Vector3> ();
		positions.Add (itemPosition);
		ANode topNeighbor = board.GetNode (i - 1, j);
		if (topNeighbor != null
			&& topNeighbor.item == null && topNeighbor.CanGoThrough () 
			&& topNeighbor.GetSourceNode () != null) {
			positions.AddRange (topNeighbor.GetMovePath ());
			return positions;
		}
		
		ANode topLeftNeighbor = board.GetNode (i - 1, j - 1);
		if (topLeftNeighbor != null) {
			if (topLeftNeighbor.item == null && topLeftNeighbor.CanGoThrough() 
				&& topLeftNeighbor.GetSourceNode () != null) {

				positions.AddRange (topLeftNeighbor.GetMovePath ());
				return positions;
			}
			else if (topLeftNeighbor.item != null && topLeftNeighbor.item.Movable ()) {
				return positions;
			} 
		}

		ANode topRightNeighbor = board.GetNode (i - 1, j + 1);
		if (topRightNeighbor != null) {
			if (topRightNeighbor.item == null && topRightNeighbor.CanGoThrough() 
				&& topRightNeighbor.GetSourceNode () != null) {

				positions.AddRange (topRightNeighbor.GetMovePath ());
				return positions;
			}
			else if (topRightNeighbor.item != null && topRightNeighbor.item.Movable ()) {
				return positions;
			} 
		}

		return positions;
	}

	#endregion New Methods

	/// <summary>
	/// Every particle system in the pooled spawn effect is tinted with the timer colour for
	/// nItemColor, and then the effect is moved to vPos.
	/// </summary>
	private void _ShowSpawnEffect(Vector3 vPos, int nItemColor) {
		Color skillColor = Configure.ItemToTimerColor (nItemColor);

		GameObject objSpawn = UnityPooler.GameObjectPool.Get (Resources.Load<GameObject> ("Effects/General/AI/fx_ai_ability_spawn"));

		ParticleSystem[] ps = objSpawn.GetComponentsInChildren<ParticleSystem> ();
		foreach (ParticleSystem p in ps) {
			p.startColor = skillColor;
		}

		if (objSpawn != null) {
			objSpawn.transform.position = vPos;
		}
	}

	/// <summary>
	/// A hit counts only when an item is present and its type breaks HP, or when forceRemoveHP is
	/// set. Each hit notifies the stage and steps HP_3 to HP_2 to HP_1, and a hit at HP_1 destroys
	/// the block and removes this node from ATKNodes, so HP_3 takes three hits.
	/// </summary>
	public void HpExplode(bool forceRemoveHP) {
		if (hp != null) {
			if (item != null && (ItemDef.IsHPBreakable(item.type) || forceRemoveHP)) {
				OpponentStage.Instance.OnHPBlockExplode ();
				if (hp.type == HP_TYPE.HP_3) {
					hp.type = HP_TYPE.HP_2;
				}
				else if (hp.type == HP_TYPE.HP_2) {
					hp.type = HP_TYPE.HP_1;
				}
				else if (hp.type == HP_TYPE.HP_1) {
					Destroy (hp.gameObject);
					hp = null;	
					OpponentStage.Instance.ATKNodes.Remove (this);
				}
			}
		}
	}

	/// <summary>
	/// Clearing the reference after release makes repeat calls do nothing.
	/// </summary>
	public void ObstacleExplode() {
		if (obstacle != null) {
			obstacle.Release ();
			obstacle = null;
		}
	}
}

/// <summary>
/// The class stores an item and a direction; DoSwap replays the hinted move by calling Swap on that
/// item.
/// </summary>
public class HintAction {

	public AItem hintItem;
	public SWAP_DIRECTION direction;

	public HintAction(AItem item, SWAP_DIRECTION dir) {
		hintItem = item;
		direction = dir;
	}

	public void DoSwap() {
		hintItem.Swap (direction);
	}
}
