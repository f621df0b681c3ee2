using UnityEngine;

public class UITopGold : SceneSingleton<UITopGold>
{
    public Transform tfIcon;

    public void ReloadGold(int nCurrentGold)
    {
        throw new System.NotImplementedException();
    }

    public void Collect()
    {
        throw new System.NotImplementedException();
    }

    public void AddGold(int nAddGold)
    {
        throw new System.NotImplementedException();
    }
}
