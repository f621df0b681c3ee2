using UnityEngine;

public class Rotate3D : MonoBehaviour
{
    public bool interactable;
}
