using UnityEngine;

public class Animate3D : MonoBehaviour
{
    public bool interactable;
}
