using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's board: finds matches, clears, drops and refills, and keeps the match's score.
/// </summary>
public class PlayStage : SceneSingleton<PlayStage> {

	public static bool UserSwapable;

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

	public static int RandomRange(int min, int max) {
		throw new System.NotImplementedException();
	}

	public float NodeSize() {
		throw new System.NotImplementedException();
	}

	public List<Item> ItemAround(Node node) {
		throw new System.NotImplementedException();
	}

	public List<Item> ItemAround25(Node node) {
		throw new System.NotImplementedException();
	}

	public List<Node> ColumnItems(int i, int j) {
		throw new System.NotImplementedException();
	}

	public List<Node> RowItems(int i, int j) {
		throw new System.NotImplementedException();
	}

	public void SetSortingOrder(int i, int j, int order) {
		throw new System.NotImplementedException();
	}

	public void FindMatches(Action onDone = null) {
		throw new System.NotImplementedException();
	}

	public void DestroyRainbow(int color) {
		throw new System.NotImplementedException();
	}

	public void DestroyDoubleRainbow() {
		throw new System.NotImplementedException();
	}

	public void DestroyNeighborItems(Item item) {
		throw new System.NotImplementedException();
	}

	public void HideHint() {
		throw new System.NotImplementedException();
	}

	public void GenerateRainbow(int i, int j) {
		throw new System.NotImplementedException();
	}

	public void OnDoSwapItem(int i, int j, SWAP_DIRECTION dir) {
		throw new System.NotImplementedException();
	}

	public void ForceClearBoard() {
		throw new System.NotImplementedException();
	}

	public void AddColorScore(int color) {
		throw new System.NotImplementedException();
	}

	public void CollectChargePowerup(Item item) {
		throw new System.NotImplementedException();
	}

	public void CollectObjective(Item item) {
		throw new System.NotImplementedException();
	}

	public void CollectObjective(Obstacle obstacle) {
		throw new System.NotImplementedException();
	}

	public bool IsLevelCompleted() {
		throw new System.NotImplementedException();
	}

	public void AddObstacle(Obstacle obstacle) {
		throw new System.NotImplementedException();
	}

	public void RemoveObstacle(Obstacle obstacle) {
		throw new System.NotImplementedException();
	}

	public Item GetAbility1() {
		throw new System.NotImplementedException();
	}

	public void RemoveAbility(Item item) {
		throw new System.NotImplementedException();
	}

	public void RemoveRainBow(Item item) {
		throw new System.NotImplementedException();
	}

	public void RemoveStone(Item item) {
		throw new System.NotImplementedException();
	}

	public void RemoveWildWeed(Item item) {
		throw new System.NotImplementedException();
	}
}
