using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The player's board: finds matches, clears, drops and refills, and keeps the match's score.
/// </summary>
public class PlayStage : SceneSingleton<PlayStage> {

	public static bool UserSwapable;

	[Header("Board")]
	public int rows = 8;
	public int cols = Node.MAX_COL;

	[Header("FTUE")]
	public bool lockSwap;
	public GameObject goFTUEMask;
	public GameObject fxOppCreatureApear;

	[Header("State")]
	public bool IsMatchEnd;
	public bool LastCleanWeed;
	public int ComboCount;
	public int swapSuccessCnt;
	public int score;
	public int dropTime;
	public int destroyingItems;
	public int droppingItems;
	public int[] colorScores = new int[ItemDef.COLOR_MAX];

	[Header("Match")]
	public SproutCharacter localChar;
	public SproutCharacter oppChar;

	Node[,] _nodes;
	bool _running, _again;
	float _idleSince;
	Item _hint;
	bool _started, _ended;
	int _clearedBefore;
	List<Action> _onDone = new List<Action> ();
	List<Obstacle> _obstacles = new List<Obstacle> ();
	List<Item> _rainbows = new List<Item> ();
	List<Item> _abilities = new List<Item> ();
	List<Item> _stones = new List<Item> ();
	List<Item> _wildWeeds = new List<Item> ();

	const string LETTERS = ".PGRYBO";

	public static int RandomRange(int min, int max) {
		return UnityEngine.Random.Range (min, max);
	}

	void Start() {
		if (ZenbeVik.IsPvE)
			LevelLoader.Instance.Load (PvEData.Current);
		_nodes = new Node[rows, cols];
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < cols; j++) {
				Node node = Instantiate (Resources.Load<GameObject> (Configure.NodePrefab ()), transform).GetComponent<Node> ();
				node.name = string.Format ("Node {0},{1}", i, j);
				node.transform.localPosition = new Vector3 ((j - (cols - 1) / 2f) * NodeSize (), ((rows - 1) / 2f - i) * NodeSize (), 0);
				node.board = this;
				node.i = i;
				node.j = j;
				node.itemPosition = node.transform.position;
				node.tile = Instantiate (Resources.Load<GameObject> (Configure.TilePrefab ()), node.transform).GetComponent<Tile> ();
				node.tile.type = (i + j) % 2 == 0 ? TILE_TYPE.LIGHT_TILE : TILE_TYPE.DARK_TILE;
				_nodes[i, j] = node;
			}
		}
		foreach (Node node in _nodes) {
			node.GenerateItem (ITEM_TYPE.GEM_RANDOM);
			node.item.GenerateColor (ITEM_TYPE.NONE);
		}
		// A tutorial stage's own board, so its scripted swaps make the lines they teach.
		if (ZenbeVik.IsPvE)
			for (int i = 0; i < PvEData.Current.rows.Count; i++)
				SetRow (i, PvEData.Current.rows[i]);
		PlaceObjectives ();
		dropTime = 1;
		_idleSince = Time.time;
		if (ZenbeVik.IsPvE)
			StartMatch ();
		else
			StartDuel ();
	}

	/// <summary>
	/// The duel (PVP, or a qualifying round against its stage's AI): the player's team against the AI's
	/// (the qualifier stage's creatures, or random ones at the team's levels), the see-saw bar, the
	/// minimap and the clock; the AI's board starts playing when the versus screen closes.
	/// </summary>
	void StartDuel() {
		User user = AccountManager.CurrentUser;
		bool qualify = ZenbeVik.CurrentMode == PLAY_TYPE.PVP_QUALIFY && PvEData.Current != null;
		if (qualify)
			AiData.Current = PvEData.Current.aiData;
		else
			AiData.Current = AiData.GetRandomPvPAI ();
		localChar = new SproutCharacter { userId = user.UserId.ToString (), userName = user.UserName, medal = user.CurrentMedal };
		localChar.userCreatures.AddRange (user.GetTeams ());
		string name = string.IsNullOrEmpty (AccountManager.LastEnemyName) ? AiData.GetRandomName () : AccountManager.LastEnemyName;
		oppChar = new SproutCharacter { userId = "PVP", userName = name, charId = SproutCharacter.AI_CHAR_ID, medal = user.CurrentMedal };
		if (qualify)
			oppChar.userCreatures.AddRange (PvEData.Current.oppCreatures);
		else
			foreach (UserCreature creature in localChar.userCreatures)
				oppChar.userCreatures.Add (new UserCreature (CreatureData.GetRandom (), 0, creature.level));
		localChar.Reload ();
		oppChar.Reload ();
		localChar.MaxHp = oppChar.MaxHp = localChar.TotalHp + oppChar.TotalHp;
		ZenbeVik.WithAI = true;

		UIController ui = ShowSides ();
		IntroPlayPopup.Open (localChar, oppChar, () => {
			PowerUpController.Instance.Show ();
			AIPowerUpController.Instance.Show ();
			UIController.ActivateMinimap ();
			ui.StartTimerUpdate ();
			ZenbeVik.MatchStartSec = Time.realtimeSinceStartup;
			_started = true;
			lockSwap = false;
			OpponentStage.Instance.StartAI ();
		});
	}

	/// <summary>
	/// Both sides' creatures and the match UI (unless the tutorial shows it), swaps locked until the versus screen closes.
	/// </summary>
	UIController ShowSides(bool showUI = true) {
		CreatureController.Instance.Load (localChar, oppChar);
		UIController ui = UIController.Instance;
		ui.SetToStartPosition ();
		ui.Init (localChar, oppChar);
		if (showUI)
			ui.Show ();
		ui.InitTimer ();
		lockSwap = true;
		return ui;
	}

	/// <summary>
	/// The PvE match: the player's team (the stage's own creatures when it has no loadout) against the
	/// stage's creatures, the match UI and the versus screen; play starts when that closes.
	/// </summary>
	void StartMatch() {
		PvEData stage = PvEData.Current;
		User user = AccountManager.CurrentUser;
		localChar = new SproutCharacter { userId = user.UserId.ToString (), userName = user.UserName, medal = user.CurrentMedal };
		localChar.userCreatures.AddRange (stage.player_loadout ? user.GetTeams () : stage.localCreatures);
		oppChar = new SproutCharacter { userId = "PVE", userName = stage.oppCreatures[0].Title, charId = SproutCharacter.AI_CHAR_ID };
		oppChar.userCreatures.AddRange (stage.oppCreatures);
		localChar.Reload ();
		oppChar.Reload ();
		// The see-saw bar holds both sides' HP, and either side can win all of it.
		localChar.MaxHp = oppChar.MaxHp = localChar.TotalHp + oppChar.TotalHp;
		ZenbeVik.WithAI = true;
		ZenbeVik.MovesLeft = stage.limit_type == LIMIT_TYPE.TURN ? stage.limit : 0;
		ZenbeVik.PvETimeLeft = stage.limit;

		// The battle tutorial: the part of this stage, if any. Part 1 shows the match UI, its objectives and power-ups itself.
		FTUEPopup.ReloadOnGame ();
		bool tutorialShowsUI = FTUEPopup.CURRENTPART == FTUEPart.STAGE1;
		ShowSides (!tutorialShowsUI);
		IntroPlayPopup.Open (localChar, oppChar, () => StartCoroutine (RunMatchStart (tutorialShowsUI)));
	}

	IEnumerator RunMatchStart(bool tutorialShowsUI) {
		UIController ui = UIController.Instance;
		// The objectives fly in one by one: the clock and the moves start once all are shown.
		while (!tutorialShowsUI && ui.collections.Count < PvEData.Current.objectives.Count)
			yield return null;
		if (!tutorialShowsUI)
			PowerUpController.Instance.Show ();
		if (ZenbeVik.LimitType == LIMIT_TYPE.TURN)
			ui.RunMoves ();
		else
			ui.StartTimerUpdate ();
		ZenbeVik.MatchStartSec = Time.realtimeSinceStartup;
		lockSwap = false;
		FTUEPopup.Open (FTUEStepGroup.Game, success => { });
		// Part 1's tutorial shows the objectives at its last step: no move ends the stage before they are all in.
		while (ui.collections.Count < PvEData.Current.objectives.Count)
			yield return null;
		_started = true;
	}

	/// <summary>
	/// After each move: its cleared gems hit the opponent on see-saw stages (boss and damage), a long
	/// cascade cheers, and the stage ends when its objectives are done or its moves are out.
	/// </summary>
	void OnMoveSettled() {
		int cleared = 0;
		foreach (int n in colorScores)
			cleared += n;
		int gems = cleared - _clearedBefore;
		_clearedBefore = cleared;
		if (_ended || gems == 0)
			return;
		Configure configure = Configure.Instance;
		int combo = dropTime - 1;
		if (combo >= configure.encouragingPopup)
			InspiringPopup.Open (Mathf.Min (combo - configure.encouragingPopup, 2));
		if (ZenbeVik.IsSeeSawPlay) {
			UIController ui = UIController.Instance;
			int damage = ui.AddDamage (gems * localChar.CurrentAttack, combo, transform.position, true, false);
			localChar.AddHp (damage);
			bool knockedOut = oppChar.AddDamage (damage);
			ui.UpdateOpponentHP ();
			if (knockedOut) {
				NetworkSender.SendPlayerWin ();
				return;
			}
		}
		if (IsLevelCompleted ())
			NetworkSender.SendPlayerWin ();
		else if (ZenbeVik.LimitType == LIMIT_TYPE.TURN && ZenbeVik.MovesLeft <= 0)
			NetworkSender.SendPlayerWinAI ();
	}

	/// <summary>
	/// A PvE stage's obstacle and block objectives put that many obstacles or HP blocks on the board;
	/// obstacles go first on a tutorial board's lower-case cells, the rest at random.
	/// </summary>
	void PlaceObjectives() {
		if (!ZenbeVik.IsPvE || PvEData.Current == null)
			return;
		var marked = new List<Node> ();
		for (int i = 0; i < PvEData.Current.rows.Count; i++)
			for (int j = 0; j < PvEData.Current.rows[i].Length && j < cols; j++)
				if (char.IsLower (PvEData.Current.rows[i][j]))
					marked.Add (_nodes[i, j]);
		foreach (PvEObjective objective in PvEData.Current.objectives) {
			for (int n = 0, tries = 0; objective.objective.type == OBJECTIVE_TYPE.OBSTACLE && n < objective.count && tries < 1000; tries++) {
				Node node = marked.Count > 0 ? marked[0] : _nodes[RandomRange (0, rows), RandomRange (0, cols)];
				marked.Remove (node);
				if (node.obstacle == null && node.item.IsNormalGem ()) {
					node.ChangeItem (objective.objective.variable);
					n++;
				}
			}
		}
		// The HP blocks come from the level's attack layout (LevelLoader).
		foreach (int count in LevelLoader.Instance.objLayerData) {
			for (int n = 0, tries = 0; n < count && tries < 1000; tries++) {
				Node node = _nodes[RandomRange (0, rows), RandomRange (0, cols)];
				if (node.hp == null) {
					node.AddHP (HP_TYPE.HP_1);
					n++;
				}
			}
		}
	}

	void Update() {
		if (_nodes == null)
			return;
		bool idle = !_running && !Busy ();
		if (idle && HasHole ()) {
			// Destroys whose match pass did not start (its item went in the same frame) still refill.
			FindMatches ();
			idle = false;
		}
		if (_started && !_ended && !ZenbeVik.MatchPaused)
			ZenbeVik.MatchDuration += Time.deltaTime;
		if (idle && !IsMatchEnd)
			_idleSince = Time.time;
		IsMatchEnd = idle;
		UserSwapable = idle && !lockSwap && !ZenbeVik.MatchPaused;
		Configure configure = Configure.Instance;
		if (idle && configure.showHint && _hint == null && Time.time - _idleSince > configure.hintDelay)
			ShowHint ();
	}

	bool Busy() {
		foreach (Node node in _nodes)
			if (node.item != null && (node.item.IsSwapping || node.item.destroying || node.item.dropping || node.item.changing))
				return true;
		return destroyingItems > 0 || droppingItems > 0;
	}

	bool HasHole() {
		foreach (Node node in _nodes)
			if (node.item == null && node.CanStoreItem () && (node.GetSourceNode () != null || node.CanGenerateNewItem ()))
				return true;
		return false;
	}

	public Node GetNode(int i, int j) {
		if (_nodes == null || i < 0 || j < 0 || i >= rows || j >= cols)
			return null;
		return _nodes[i, j];
	}

	public float NodeSize() {
		return 1f;
	}

	public List<Item> ItemAround(Node node) {
		return Around (node, 1);
	}

	public List<Item> ItemAround25(Node node) {
		return Around (node, 2);
	}

	List<Item> Around(Node node, int r) {
		var items = new List<Item> ();
		for (int i = node.i - r; i <= node.i + r; i++)
			for (int j = node.j - r; j <= node.j + r; j++)
				items.Add (GetNode (i, j) != null ? GetNode (i, j).item : null);
		return items;
	}

	public List<Node> ColumnItems(int i, int j) {
		var nodes = new List<Node> ();
		for (int k = 0; k < rows && j >= 0 && j < cols; k++)
			nodes.Add (_nodes[k, j]);
		return nodes;
	}

	public List<Node> RowItems(int i, int j) {
		var nodes = new List<Node> ();
		for (int k = 0; k < cols && i >= 0 && i < rows; k++)
			nodes.Add (_nodes[i, k]);
		return nodes;
	}

	public void SetSortingOrder(int i, int j, int order) {
		Node node = GetNode (i, j);
		if (node != null && node.item != null)
			node.item.SetSortingOrder (order);
	}

	/// <summary>
	/// Clears every line, makes the power gems, drops and refills until nothing matches (each cascade
	/// raises dropTime), then reshuffles a board with no move. Calls while it runs join the same pass.
	/// </summary>
	public void FindMatches(Action onDone = null) {
		if (onDone != null)
			_onDone.Add (onDone);
		_again = true;
		if (!_running) {
			_running = true;
			IsMatchEnd = false;
			HideHint ();
			StartCoroutine (RunMatches ());
		}
	}

	IEnumerator RunMatches() {
		while (_again) {
			_again = false;
			while (Busy ())
				yield return null;
			if (ClearLines ()) {
				_again = true;
				continue;
			}
			if (Fill ()) {
				_again = true;
				dropTime++;
			}
		}
		if (!HasMove ())
			yield return StartCoroutine (Reshuffle ());
		foreach (PowerUpItem power in PowerUpController.Instance.powerUpItems)
			if (power.IsCharged && power.useItem == null)
				SpawnAbility (power);
		_running = false;
		IsMatchEnd = true;
		_idleSince = Time.time;
		if (_started)
			OnMoveSettled ();
		List<Action> done = new List<Action> (_onDone);
		_onDone.Clear ();
		foreach (Action action in done)
			action ();
	}

	/// <summary>
	/// Destroys every line of three or more; a line of 5 leaves a rainbow, an L or T a bomb, a line
	/// of 4 a row or column gem, unless the swap already chose one (Item.next).
	/// </summary>
	bool ClearLines() {
		var groups = new List<List<Item>> ();
		var rowRuns = new HashSet<Item> ();
		var colRuns = new HashSet<Item> ();
		foreach (Node node in _nodes) {
			List<Item> found = node.FindMatches ();
			if (found == null || found.Count == 0)
				continue;
			List<Item> group = groups.Find (g => g.Exists (x => found.Contains (x)));
			if (group == null)
				groups.Add (group = new List<Item> ());
			foreach (Item item in found)
				if (!group.Contains (item))
					group.Add (item);
			if (node.Line (node.item, true).Count >= 3)
				rowRuns.Add (node.item);
			if (node.Line (node.item, false).Count >= 3)
				colRuns.Add (node.item);
		}
		foreach (List<Item> group in groups) {
			if (!Configure.Instance.noSpecialGem && !group.Exists (x => x.next != ITEM_TYPE.NONE)) {
				Item at = group.Find (x => rowRuns.Contains (x) && colRuns.Contains (x));
				int row = 0, col = 0;
				foreach (Item item in group) {
					row = Mathf.Max (row, item.node.Line (item, true).Count);
					col = Mathf.Max (col, item.node.Line (item, false).Count);
				}
				if (Mathf.Max (row, col) >= 5)
					(at ?? group[2]).next = ITEM_TYPE.GEM_RAINBOW;
				else if (at != null)
					at.next = ItemDef.GetBombGem (at.color);
				else if (Mathf.Max (row, col) == 4)
					group[1].SetNextColRowPowerGem (row == 4 ? Vector3.right : Vector3.up);
			}
			foreach (Item item in group)
				item.DestroyItem ();
		}
		return groups.Count > 0;
	}

	/// <summary>
	/// Every empty cell, from the bottom up, takes the item its path brings down (Node.GetSourceNode) or,
	/// when the column above is open, a new gem dropped in from above the board.
	/// </summary>
	bool Fill() {
		bool filled = false;
		int[] spawned = new int[cols];
		for (int i = rows - 1; i >= 0; i--) {
			for (int j = 0; j < cols; j++) {
				Node node = _nodes[i, j];
				if (node.item != null || !node.CanStoreItem ())
					continue;
				Node source = node.GetSourceNode ();
				List<Vector3> path = node.GetMovePath ();
				Item item;
				if (source == null || (source.j != j && node.CanGenerateNewItem ())) {
					if (!node.CanGenerateNewItem ())
						continue;
					item = node.GenerateItem (ITEM_TYPE.GEM_RANDOM);
					item.transform.position = _nodes[0, j].itemPosition + Vector3.up * NodeSize () * ++spawned[j];
				} else {
					item = source.item;
					source.item = null;
					node.item = item;
					item.SetNode (node);
				}
				item.dropPath = path;
				item.Drop ();
				filled = true;
			}
		}
		return filled;
	}

	/// <summary>
	/// A swap that makes a line, or a rainbow with anything swappable but a zapped gem.
	/// </summary>
	Item FindMove(out SWAP_DIRECTION dir) {
		foreach (Node node in _nodes) {
			foreach (SWAP_DIRECTION d in new[] { SWAP_DIRECTION.RIGHT, SWAP_DIRECTION.BOTTOM }) {
				Node other = d == SWAP_DIRECTION.RIGHT ? node.RightNeighbor () : node.BottomNeighbor ();
				if (other == null || node.item == null || other.item == null || !node.item.Swappable () || !other.item.Swappable ())
					continue;
				dir = d;
				if ((node.item.IsRainbowPowerGem () && !other.item.IsZappedGem ()) || (other.item.IsRainbowPowerGem () && !node.item.IsZappedGem ()))
					return node.item;
				if (other.PredictMatches (node.item) > 0 || node.PredictMatches (other.item) > 0)
					return node.item;
			}
		}
		dir = SWAP_DIRECTION.NONE;
		return null;
	}

	bool HasMove() {
		SWAP_DIRECTION dir;
		return FindMove (out dir) != null;
	}

	/// <summary>
	/// New colours for the plain gems, with no line and at least one move (NoMatchPopup meanwhile).
	/// </summary>
	IEnumerator Reshuffle() {
		Debug.Log ("No move left: reshuffle");
		NoMatchPopup.Open ();
		for (int tries = 0; tries < 100 && (tries == 0 || !HasMove ()); tries++)
			foreach (Node node in _nodes)
				if (node.item != null && node.item.IsNormalGem ())
					node.item.GenerateColor (ITEM_TYPE.NONE);
		yield return new WaitForSeconds (1f);
		NoMatchPopup.Close ();
	}

	void ShowHint() {
		SWAP_DIRECTION dir;
		_hint = FindMove (out dir);
		if (_hint != null)
			_hint.transform.DOScale (1.2f, 0.4f).SetLoops (-1, LoopType.Yoyo).SetId (this);
	}

	public void HideHint() {
		DOTween.Kill (this);
		if (_hint != null)
			_hint.transform.localScale = Vector3.one;
		_hint = null;
		_idleSince = Time.time;
	}

	public void DestroyRainbow(int color) {
		foreach (Node node in _nodes)
			if (node.item != null && node.item.color == color && ItemDef.IsRainbowBreakable (node.item.type))
				node.item.DestroyItem (true, true);
		FindMatches ();
	}

	public void DestroyDoubleRainbow() {
		foreach (Node node in _nodes)
			if (node.item != null && node.item.Destroyable () && !node.item.IsRainbowPowerGem ())
				node.item.DestroyItem (true, true);
		FindMatches ();
	}

	/// <summary>
	/// A cleared item hits what is next to it: obstacles on the neighbouring nodes, and frozen gems,
	/// stones and wild weeds.
	/// </summary>
	public void DestroyNeighborItems(Item item) {
		if (item.node == null)
			return;
		foreach (Node node in new Node[] { item.node.LeftNeighbor (), item.node.RightNeighbor (), item.node.TopNeighbor (), item.node.BottomNeighbor () }) {
			if (node == null)
				continue;
			node.ObstacleExplode ();
			if (node.item != null && !node.item.destroying && (node.item.IsObstacleFreeze () || node.item.IsStone () || node.item.IsWildWeed ()))
				node.item.DestroyItem (false, false);
		}
	}

	public void GenerateRainbow(int i, int j) {
		Node node = GetNode (i, j);
		if (node != null)
			node.ChangeItem (ITEM_TYPE.GEM_RAINBOW);
	}

	/// <summary>
	/// The swap of the item at (i, j) with its neighbour in the direction, while the board is idle.
	/// </summary>
	public void OnDoSwapItem(int i, int j, SWAP_DIRECTION dir) {
		Node node = GetNode (i, j);
		Node other = null;
		if (node != null)
			other = dir == SWAP_DIRECTION.LEFT ? node.LeftNeighbor () : dir == SWAP_DIRECTION.RIGHT ? node.RightNeighbor ()
				: dir == SWAP_DIRECTION.TOP ? node.TopNeighbor () : node.BottomNeighbor ();
		if (!IsMatchEnd || other == null || node.item == null || other.item == null || !node.item.Swappable () || !other.item.Swappable ())
			return;
		IsMatchEnd = false;
		node.item.DoSwap (dir);
	}

	public void ForceClearBoard() {
		StopAllCoroutines ();
		HideHint ();
		_running = false;
		foreach (Node node in _nodes) {
			if (node.item != null)
				node.item.ReleaseItem ();
			node.item = null;
		}
		destroyingItems = droppingItems = 0;
	}

	public void AddColorScore(int color) {
		colorScores[color]++;
	}

	public void CollectChargePowerup(Item item) {
		if (!item.IsNormalGem ())
			return;
		foreach (PowerUpItem power in PowerUpController.Instance.powerUpItems)
			if (power.activeData != null && power.itemColor == item.color)
				power.charge++;
	}

	/// <summary>
	/// A charged power-up becomes an ability gem on a random plain gem.
	/// </summary>
	void SpawnAbility(PowerUpItem power) {
		var gems = new List<Node> ();
		foreach (Node node in _nodes)
			if (node.item != null && node.item.IsNormalGem ())
				gems.Add (node);
		int index = PowerUpController.Instance.powerUpItems.IndexOf (power);
		if (gems.Count > 0 && index < 3)
			gems[RandomRange (0, gems.Count)].ChangeItem (ITEM_TYPE.GEM_ABILITY1 + index);
	}

	public void CollectObjective(Item item) {
		Collect (UIController.Instance.GetObjective (item));
	}

	public void CollectObjective(Obstacle obstacle) {
		Collect (UIController.Instance.GetObjective (obstacle));
	}

	public void CollectObjective(HPBlock block) {
		Collect (UIController.Instance.GetObjective (block));
	}

	void Collect(UICollection collection) {
		if (collection != null) {
			collection.PreCollect ();
			collection.Collect ();
		}
	}

	/// <summary>
	/// The match's end (NetworkSender's win or loss, resent on each timer tick: the first counts): the
	/// board locks, the clock stops and the result opens (the versus result on a boss duel).
	/// </summary>
	public void EndMatch(bool localWin) {
		if (_ended)
			return;
		_ended = true;
		lockSwap = true;
		HideHint ();
		ZenbeVik.MatchEndSec = Time.realtimeSinceStartup;
		UIController.Instance.CloseTimer ();
		if (localWin)
			CreatureController.Instance.OnLocalCelebrate ();
		if (ZenbeVik.IsPvE && !ZenbeVik.IsSeeSawDuel)
			ResultPvEPopup.Open (localChar, oppChar, localWin);
		else
			ResultWinPopup.Open (localChar, oppChar, localWin);
	}

	public bool IsLevelCompleted() {
		return UIController.Instance.IsLevelCompleted ();
	}

	public void AddObstacle(Obstacle obstacle) {
		_obstacles.Add (obstacle);
	}

	public void RemoveObstacle(Obstacle obstacle) {
		_obstacles.Remove (obstacle);
	}

	public void AddRainBow(Item item) {
		_rainbows.Add (item);
	}

	public void AddAbility(Item item) {
		_abilities.Add (item);
	}

	public Item GetAbility1() {
		return _abilities.Find (x => x.type == ITEM_TYPE.GEM_ABILITY1);
	}

	public void RemoveAbility(Item item) {
		_abilities.Remove (item);
	}

	public void RemoveRainBow(Item item) {
		_rainbows.Remove (item);
	}

	public void RemoveStone(Item item) {
		_stones.Remove (item);
	}

	public void RemoveWildWeed(Item item) {
		_wildWeeds.Remove (item);
		LastCleanWeed = true;
	}

	/// <summary>
	/// Row i's plain gems from letters (P purple, G green, R red, Y yellow, B blue, O orange; lower case
	/// too); any other letter keeps its cell.
	/// </summary>
	public void SetRow(int i, string letters) {
		for (int j = 0; j < letters.Length && j < cols; j++) {
			int gem = LETTERS.IndexOf (char.ToUpper (letters[j]));
			if (gem > 0)
				_nodes[i, j].ChangeItem (ItemDef.GetGem (gem));
		}
	}
}
