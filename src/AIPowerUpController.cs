using UnityEngine;

/// <summary>
/// The opponent's power-ups and the colours of its refills.
/// </summary>
public class AIPowerUpController : SceneSingleton<AIPowerUpController> {

	public ITEM_TYPE GetRandomItem() {
		throw new System.NotImplementedException();
	}

	public void Show() {
		throw new System.NotImplementedException();
	}
}
