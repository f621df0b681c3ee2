/// <summary>
/// The background that stays across scenes.
/// </summary>
public class InitBackground : Singleton<InitBackground>
{
    public void Init()
    {
        throw new System.NotImplementedException();
    }

    public void Reload()
    {
        throw new System.NotImplementedException();
    }
}
