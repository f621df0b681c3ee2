public class UICollectQuest : SceneSingleton<UICollectQuest>
{
    public static int QuestIndex;
    public static int AddGolds;
    public static int AddGems;

    public void Reload(OnPopupClose callback)
    {
        throw new System.NotImplementedException();
    }
}
