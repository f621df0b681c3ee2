using UnityEngine;

public class UITopGem : SceneSingleton<UITopGem>
{
    public Transform tfIcon;

    public void ReloadGem(int nCurrentGem)
    {
        throw new System.NotImplementedException();
    }

    public void Collect()
    {
        throw new System.NotImplementedException();
    }

    public void AddGem(int nAddGem)
    {
        throw new System.NotImplementedException();
    }
}
