public class UICollectPvP : SceneSingleton<UICollectPvP>
{
    public static int AddGolds;
    public static int AddMedals;
    public static int AddChests;

    public static void Collect()
    {
        throw new System.NotImplementedException();
    }
}
