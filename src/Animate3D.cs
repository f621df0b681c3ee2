using UnityEngine;

/// <summary>
/// A tappable lobby model: a tap plays its celebration while interactable.
/// </summary>
public class Animate3D : MonoBehaviour
{
    public bool interactable;

    void OnMouseDown()
    {
        if (interactable == false)
            return;

        Animator animator = GetComponentInParent<Animator>();
        if (animator != null)
            animator.SetTrigger("Celebration");
    }
}
