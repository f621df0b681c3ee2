using UnityEngine;

public class CreatureShadow : MonoBehaviour
{
    public bool activated;

    public void SetActive(bool bActive)
    {
        throw new System.NotImplementedException();
    }
}
