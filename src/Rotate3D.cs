using UnityEngine;

/// <summary>
/// A showroom model the player may turn while interactable.
/// </summary>
public class Rotate3D : MonoBehaviour
{
    public bool interactable;
}
