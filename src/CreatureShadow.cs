using UnityEngine;

/// <summary>
/// The blob shadow under a creature model; shown while activated.
/// </summary>
public class CreatureShadow : MonoBehaviour
{
    public bool activated;

    public void SetActive(bool bActive)
    {
        activated = bActive;
    }
}
