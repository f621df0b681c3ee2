using UnityEngine;

/// <summary>
/// A board cell's tile; its type says whether items can sit on it or pass through.
/// </summary>
public class Tile : MonoBehaviour {

	public TILE_TYPE type;
}
