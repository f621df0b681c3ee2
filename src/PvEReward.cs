/// <summary>
/// A creature reward of a PvE stage: the creature's name and its card count.
/// </summary>
public class PvEReward
{
    public string creature;
    public int count;
}
