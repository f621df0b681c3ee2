using UnityEngine;

/// <summary>
/// The drag distance that counts as a swap, from the screen's physical size.
/// </summary>
public class PhysicalDragThreshold : MonoBehaviour {

	public static float CalculatedDragThresHold {
		get {
			throw new System.NotImplementedException();
		}
	}
}
