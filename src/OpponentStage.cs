using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opponent's board (AI or remote player), shown on the minimap camera.
/// </summary>
public class OpponentStage : SceneSingleton<OpponentStage> {

	public Camera aiCam;
	public GameObject goBackground;

	public List<ANode> ATKNodes = new List<ANode>();

	public ANode GetNode(int i, int j) {
		throw new System.NotImplementedException();
	}

	public Vector3 NodeLocalPosition(int i, int j) {
		throw new System.NotImplementedException();
	}

	public void AddRainBow(AItem item) {
		throw new System.NotImplementedException();
	}

	public void AddAbility(AItem item) {
		throw new System.NotImplementedException();
	}

	public void AddObstacle(Obstacle obstacle) {
		throw new System.NotImplementedException();
	}

	public void RemoveObstacle(Obstacle obstacle) {
		throw new System.NotImplementedException();
	}

	public void OnHPBlockExplode() {
		throw new System.NotImplementedException();
	}

	public void ToggleCamera() {
		throw new System.NotImplementedException();
	}
}
