using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The opponent's power-ups and the colours of its refills.
/// </summary>
public class AIPowerUpController : SceneSingleton<AIPowerUpController> {

	public List<PowerUpData> powerUps = new List<PowerUpData> ();

	public ITEM_TYPE GetRandomItem() {
		return ZenbeVik.AvailableGems[Random.Range (0, ZenbeVik.AvailableGems.Count)];
	}

	/// <summary>
	/// The opponent team's active powers, as the player's slots hold the player's.
	/// </summary>
	public void Show() {
		powerUps.Clear ();
		foreach (UserCreature creature in PlayStage.Instance.oppChar.userCreatures) {
			PowerUpData data = creature.cData != null ? PowerUpData.Get (creature.cData.active) : null;
			if (data != null)
				powerUps.Add (data);
		}
		gameObject.SetActive (true);
	}

	public PowerUpData GetRandomPowerUp() {
		return powerUps.Count > 0 ? powerUps[Random.Range (0, powerUps.Count)] : null;
	}
}
