using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's three power-up slots, charged by collected gems.
/// </summary>
public class PowerUpController : SceneSingleton<PowerUpController> {

	public List<PowerUpItem> powerUpItems = new List<PowerUpItem>();

	public ITEM_TYPE GetRandomGem() {
		throw new System.NotImplementedException();
	}

	public void Show() {
		throw new System.NotImplementedException();
	}
}
