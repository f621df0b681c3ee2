using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opponent's board (AI or remote board), shown on the minimap camera: its own find, drop and fill,
/// and the AI that plays it, paced by AiData (match_* seconds a move, skill_* abilities, block_* HP
/// blocks each ability lands on the player's board). Its cleared gems hit the player on the see-saw bar.
/// </summary>
public class OpponentStage : SceneSingleton<OpponentStage> {

	public Camera aiCam;
	public GameObject goBackground;
	public int rows = 8;
	public int cols = Node.MAX_COL;

	public List<ANode> ATKNodes = new List<ANode>();

	ANode[,] _nodes;
	List<AItem> _specials = new List<AItem> ();
	List<Obstacle> _obstacles = new List<Obstacle> ();
	bool _running, _again, _overtime, _aiStarted;
	int _moving, _cleared, _hpHits, _cascade;

	void Start() {
		if (!ZenbeVik.IsSeeSawDuel)
			return;
		_nodes = new ANode[rows, cols];
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < cols; j++) {
				ANode node = Instantiate (Resources.Load<GameObject> (Configure.ANodePrefab ()), transform).GetComponent<ANode> ();
				node.name = string.Format ("ANode {0},{1}", i, j);
				node.transform.localPosition = Vector3.zero;
				node.board = this;
				node.i = i;
				node.j = j;
				node.order = node.OrderOnBoard ();
				node.bottom = i == rows - 1;
				node.itemPosition = transform.position + NodeLocalPosition (i, j);
				node.tile = Instantiate (Resources.Load<GameObject> (Configure.TilePrefab ()), node.transform).GetComponent<Tile> ();
				node.tile.type = (i + j) % 2 == 0 ? TILE_TYPE.LIGHT_TILE : TILE_TYPE.DARK_TILE;
				_nodes[i, j] = node;
			}
		}
		foreach (ANode node in _nodes)
			node.GenerateItem (ITEM_TYPE.GEM_RANDOM);
		for (int tries = 0; tries < 100 && (tries == 0 || !HasMove ()); tries++)
			Recolor ();
	}

	/// <summary>
	/// New colours for the plain gems until no line is left.
	/// </summary>
	void Recolor() {
		foreach (ANode node in _nodes) {
			if (node.item == null || !node.item.IsNormalGem ())
				continue;
			for (int n = 0; n < 20 && (n == 0 || Line (node)); n++)
				node.item.SetGeneral (AIPowerUpController.Instance.GetRandomItem ());
		}
	}

	bool Line(ANode node) {
		List<AItem> found = node.FindMatches ();
		return found != null && found.Count > 0;
	}

	public ANode GetNode(int i, int j) {
		if (_nodes == null || i < 0 || j < 0 || i >= rows || j >= cols)
			return null;
		return _nodes[i, j];
	}

	public Vector3 NodeLocalPosition(int i, int j) {
		return new Vector3 ((j - (cols - 1) / 2f) * NodeSize (), ((rows - 1) / 2f - i) * NodeSize (), 0);
	}

	public float NodeSize() {
		return 1f;
	}

	public void AddRainBow(AItem item) {
		_specials.Add (item);
	}

	public void AddAbility(AItem item) {
		_specials.Add (item);
	}

	public void RemoveSpecial(AItem item) {
		_specials.Remove (item);
	}

	public void AddObstacle(Obstacle obstacle) {
		_obstacles.Add (obstacle);
	}

	public void RemoveObstacle(Obstacle obstacle) {
		_obstacles.Remove (obstacle);
	}

	/// <summary>
	/// Each hit on an HP block is a blow of its own: it adds the creature's attack to the move's damage.
	/// </summary>
	public void OnHPBlockExplode() {
		_hpHits++;
	}

	public void OnItemCleared(AItem item) {
		_cleared++;
	}

	public void ToggleCamera() {
		aiCam.enabled = !aiCam.enabled;
		goBackground.SetActive (!aiCam.enabled);
		UIController.Instance.UpdateMinimap (aiCam.enabled);
	}

	public void Moving(bool start) {
		_moving += start ? 1 : -1;
	}

	bool Busy() {
		if (_moving > 0)
			return true;
		foreach (ANode node in _nodes)
			if (node.item != null && (node.item.destroying || node.item.dropping))
				return true;
		return false;
	}

	bool Ended {
		get { return ZenbeVik.MatchEndSec > 0f; }
	}

	/// <summary>
	/// Clears the lines, drops and refills until nothing matches (each round a cascade); a board with no
	/// move gets new colours; then the move's damage goes to the bar.
	/// </summary>
	public void FindMatches() {
		_again = true;
		if (!_running) {
			_running = true;
			StartCoroutine (RunMatches ());
		}
	}

	IEnumerator RunMatches() {
		_cascade = 0;
		while (_again) {
			_again = false;
			while (Busy ())
				yield return null;
			if (ClearLines ()) {
				_again = true;
				_cascade++;
				continue;
			}
			if (Fill ())
				_again = true;
		}
		if (!HasMove ())
			Recolor ();
		_running = false;
		OnMoveSettled ();
	}

	/// <summary>
	/// Every line of three or more goes; a line of 5 leaves a rainbow, a line of 4 a row or column gem,
	/// lines across each other a bomb.
	/// </summary>
	bool ClearLines() {
		var groups = new List<List<AItem>> ();
		foreach (ANode node in _nodes) {
			List<AItem> found = node.FindMatches ();
			if (found == null || found.Count == 0)
				continue;
			List<AItem> group = groups.Find (g => g.Exists (x => found.Contains (x)));
			if (group == null)
				groups.Add (group = new List<AItem> ());
			foreach (AItem item in found)
				if (!group.Contains (item))
					group.Add (item);
		}
		foreach (List<AItem> group in groups) {
			bool oneRow = group.TrueForAll (x => x.node.i == group[0].node.i);
			bool oneCol = group.TrueForAll (x => x.node.j == group[0].node.j);
			AItem at = group[1];
			if (group.Count >= 5 && (oneRow || oneCol))
				at.next = ITEM_TYPE.GEM_RAINBOW;
			else if (group.Count >= 5)
				at.next = ItemDef.GetBombGem (at.color);
			else if (group.Count == 4)
				at.next = oneRow ? ItemDef.GetRowGem (at.color) : ItemDef.GetColGem (at.color);
			foreach (AItem item in group)
				item.DestroyItem ();
		}
		return groups.Count > 0;
	}

	/// <summary>
	/// A row or column gem sweeps its line, a bomb its 3x3.
	/// </summary>
	public void Blast(ANode center, bool row, bool col) {
		foreach (ANode node in _nodes) {
			bool hit = row ? node.i == center.i : col ? node.j == center.j : Mathf.Abs (node.i - center.i) <= 1 && Mathf.Abs (node.j - center.j) <= 1;
			if (hit && node.item != null && ItemDef.Destroyable (node.item.type))
				node.item.DestroyItem ();
		}
	}

	/// <summary>
	/// A rainbow swapped with a gem clears every item of that gem's colour (a second rainbow: the board).
	/// </summary>
	public void DestroyRainbow(AItem rainbow, AItem other) {
		bool all = ItemDef.IsRainbow (other.type);
		foreach (ANode node in _nodes)
			if (node.item != null && (all ? ItemDef.Destroyable (node.item.type) : node.item.color == other.color && ItemDef.IsRainbowBreakable (node.item.type)))
				node.item.DestroyItem ();
		rainbow.DestroyItem ();
	}

	bool Fill() {
		bool filled = false;
		int[] spawned = new int[cols];
		for (int i = rows - 1; i >= 0; i--) {
			for (int j = 0; j < cols; j++) {
				ANode node = _nodes[i, j];
				if (node.item != null || !node.CanStoreItem ())
					continue;
				ANode source = node.GetSourceNode ();
				AItem item;
				Vector3 from;
				if (source == null || (source.j != j && node.CanGenerateNewItem ())) {
					if (!node.CanGenerateNewItem ())
						continue;
					item = node.GenerateItem (ITEM_TYPE.GEM_RANDOM);
					from = _nodes[0, j].itemPosition + Vector3.up * NodeSize () * ++spawned[j];
				} else {
					item = source.item;
					from = item.transform.position;
					source.item = null;
					node.item = item;
					item.SetNode (node);
				}
				item.Drop (from);
				filled = true;
			}
		}
		return filled;
	}

	List<HintAction> Moves() {
		var moves = new List<HintAction> ();
		foreach (ANode node in _nodes) {
			foreach (SWAP_DIRECTION d in new[] { SWAP_DIRECTION.RIGHT, SWAP_DIRECTION.BOTTOM }) {
				ANode other = d == SWAP_DIRECTION.RIGHT ? node.RightNeighbor () : node.BottomNeighbor ();
				if (other == null || node.item == null || other.item == null || !node.item.Swappable () || !other.item.Swappable ())
					continue;
				if (ItemDef.IsRainbow (node.item.type) || ItemDef.IsRainbow (other.item.type)
					|| other.PredictMatches (node.item) > 0 || node.PredictMatches (other.item) > 0)
					moves.Add (new HintAction (node.item, d));
			}
		}
		return moves;
	}

	bool HasMove() {
		return Moves ().Count > 0;
	}

	/// <summary>
	/// The AI's play, from the duel's start to its end: a move each match_min..match_max seconds while
	/// the match runs, and skill_min..skill_max abilities spread over the regular time.
	/// </summary>
	public void StartAI() {
		_aiStarted = true;
		StartCoroutine (RunAI ());
	}

	IEnumerator RunAI() {
		AiData ai = AiData.Current;
		int skills = Random.Range (ai.skill_min, ai.skill_max + 1);
		float skillEvery = ZenbeVik.DuelPlayTimeLeft / (skills + 1);
		float nextSkill = skillEvery;
		while (!Ended) {
			yield return new WaitForSeconds (Random.Range (ai.match_min, ai.match_max));
			while (!Ended && (_running || Busy () || ZenbeVik.MatchPaused))
				yield return null;
			if (Ended)
				break;
			if (ZenbeVik.MatchDuration >= nextSkill && skills > 0) {
				nextSkill += skillEvery;
				skills--;
				UseSkill (ai);
				continue;
			}
			List<HintAction> moves = Moves ();
			if (moves.Count > 0)
				moves[Random.Range (0, moves.Count)].DoSwap ();
		}
	}

	/// <summary>
	/// An ability of the opponent's team: a power gem of its kind on its own board, and its attack lands
	/// block_min..block_max HP blocks on the player's board.
	/// </summary>
	void UseSkill(AiData ai) {
		PowerUpData power = AIPowerUpController.Instance.GetRandomPowerUp ();
		var gems = new List<ANode> ();
		foreach (ANode node in _nodes)
			if (node.item != null && node.item.IsNormalGem ())
				gems.Add (node);
		if (power == null || gems.Count == 0)
			return;
		ANode at = gems[Random.Range (0, gems.Count)];
		int color = at.item.color;
		ITEM_TYPE special = power.type == 136 ? ItemDef.GetColGem (color) : power.type == 137 ? ItemDef.GetRowGem (color)
			: power.type == 114 ? (Random.Range (0, 2) == 0 ? ItemDef.GetColGem (color) : ItemDef.GetRowGem (color)) : ItemDef.GetBombGem (color);
		at.ChangeToSpecial (special, color);
		UIController.Instance.AddOppHistory (power.type);
		PlayStage stage = PlayStage.Instance;
		for (int n = Random.Range (ai.block_min, ai.block_max + 1), tries = 0; n > 0 && tries < 1000; tries++) {
			Node node = stage.GetNode (Random.Range (0, stage.rows), Random.Range (0, stage.cols));
			if (node != null && node.hp == null && node.item != null && node.item.IsNormalGem ()) {
				node.AddHP (HP_TYPE.HP_1);
				n--;
			}
		}
	}

	/// <summary>
	/// After each AI move: its cleared gems and HP hits (times its creature's attack, with the cascade's
	/// combo) move the see-saw bar to the opponent; the player knocked out loses.
	/// </summary>
	void OnMoveSettled() {
		int hits = _cleared + _hpHits;
		_cleared = _hpHits = 0;
		if (hits == 0 || Ended || !ZenbeVik.IsSeeSawDuel)
			return;
		PlayStage stage = PlayStage.Instance;
		UIController ui = UIController.Instance;
		int damage = ui.AddOppDamage (hits * stage.oppChar.CurrentAttack, _cascade, true);
		stage.oppChar.AddHp (damage);
		bool knockedOut = stage.localChar.AddDamage (damage);
		ui.UpdateLocalHP (damage);
		if (knockedOut)
			NetworkSender.SendPlayerWinAI ();
	}

	void Update() {
		// Overtime: both sides' HP and the bar shrink once, and a blow ends it sooner.
		if (_nodes == null || Ended || _overtime || !_aiStarted || !ZenbeVik.IsDuelOverTime)
			return;
		_overtime = true;
		PlayStage stage = PlayStage.Instance;
		stage.localChar.SetOverTimeHP ();
		stage.oppChar.SetOverTimeHP ();
		UIController.Instance.RunOverTime ();
	}
}
