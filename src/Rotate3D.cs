using UnityEngine;

/// <summary>
/// A showroom model the player turns around its vertical axis by dragging, while interactable.
/// </summary>
public class Rotate3D : MonoBehaviour
{
    public bool interactable;
    public float speed = 10f;

    void OnMouseDrag()
    {
        if (interactable == false)
            return;

        transform.Rotate(Vector3.up, -Input.GetAxis("Mouse X") * speed);
    }
}
