using UnityEngine;

/// <summary>
/// The drag distance that counts as a swap, from the screen's physical size.
/// </summary>
public class PhysicalDragThreshold : MonoBehaviour {

	/// <summary>
	/// A tenth of an inch, in pixels.
	/// </summary>
	public static float CalculatedDragThresHold {
		get {
			return Screen.dpi * 0.1f;
		}
	}
}
