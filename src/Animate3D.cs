using UnityEngine;

/// <summary>
/// A tappable lobby model, tappable while interactable.
/// </summary>
public class Animate3D : MonoBehaviour
{
    public bool interactable;
}
