public class UIQuests : SceneSingleton<UIQuests>
{
    public static int BadgeCount;

    public override void Reload()
    {
        throw new System.NotImplementedException();
    }
}
