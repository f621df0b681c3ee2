/// <summary>
/// One of the two trophy quests: trophies gathered since startTime (server time as sent).
/// </summary>
public class TrophyQuest
{
    public int trophyCnt;
    public long startTime;

    public void From(int trophyCnt, long startTime)
    {
        this.trophyCnt = trophyCnt;
        this.startTime = startTime;
    }
}
