using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's three power-up slots, charged by collected gems.
/// </summary>
public class PowerUpController : SceneSingleton<PowerUpController> {

	public List<PowerUpItem> powerUpItems = new List<PowerUpItem>();

	/// <summary>
	/// A plain gem of the match's colours.
	/// </summary>
	public ITEM_TYPE GetRandomGem() {
		return ZenbeVik.AvailableGems[PlayStage.RandomRange (0, ZenbeVik.AvailableGems.Count)];
	}

	/// <summary>
	/// The team's abilities: slot i holds creature i's active power and charges with gems of its
	/// colour; slots past the team are hidden.
	/// </summary>
	public void Show() {
		List<UserCreature> team = PlayStage.Instance.localChar.userCreatures;
		for (int i = 0; i < powerUpItems.Count; i++) {
			PowerUpItem item = powerUpItems[i];
			bool used = i < team.Count;
			item.activeData = used ? PowerUpData.Get (team[i].cData.active) : null;
			item.itemColor = used ? Configure.DataToChargeItemColor (team[i].cData.type) : ItemDef.COLOR_NONE;
			item.charge = 0;
			item.gameObject.SetActive (used);
		}
	}
}
