public class UICollectStar : SceneSingleton<UICollectStar>
{
    public static int AddStars;
    public static bool ShowPvEProgress;

    public static void Collect()
    {
        throw new System.NotImplementedException();
    }

    public override void Reload()
    {
        throw new System.NotImplementedException();
    }
}
