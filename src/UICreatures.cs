using UnityEngine;

public class UICreatures : SceneSingleton<UICreatures>
{
    public static int BadgeCount;

    public override void Reload()
    {
        throw new System.NotImplementedException();
    }

    public void ReloadInfo(bool bNew)
    {
        throw new System.NotImplementedException();
    }

    public Vector3 GetCreaturePos(string creatureName)
    {
        throw new System.NotImplementedException();
    }

    public void ScrollUp()
    {
        throw new System.NotImplementedException();
    }

    public void ScrollDown()
    {
        throw new System.NotImplementedException();
    }
}
