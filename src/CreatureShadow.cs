using UnityEngine;

/// <summary>
/// The blob shadow under a creature model; shown while activated.
/// </summary>
public class CreatureShadow : MonoBehaviour
{
    public GameObject goShadow;
    public bool activated;

    void Update()
    {
        if (goShadow.activeSelf != activated)
            goShadow.SetActive(activated);
    }

    public void SetActive(bool bActive)
    {
        activated = bActive;
        goShadow.SetActive(bActive);
    }
}
