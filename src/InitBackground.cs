/// <summary>
/// The background that stays across scenes: its SelectBackground children, one per map.
/// </summary>
public class InitBackground : Singleton<InitBackground>
{
    protected override void OnInit()
    {
        foreach (SelectBackground background in GetComponentsInChildren<SelectBackground>(true))
            background.Init();
    }

    /// <summary>
    /// Before a scene change: the current map's background is shown.
    /// </summary>
    public void Init()
    {
        Reload();
    }

    public void Reload()
    {
        UnityEventManager.TriggerStringEvent("ChangeBackground", PvEMapData.Current.map);
    }
}
