using UnityEngine;

/// <summary>
/// The battle's creatures; its transform is the creature camera's.
/// </summary>
public class CreatureController : SceneSingleton<CreatureController> {

	public static void LoadFTUELocal() {
		throw new System.NotImplementedException();
	}

	public void OnLocalCelebrate() {
		throw new System.NotImplementedException();
	}
}
