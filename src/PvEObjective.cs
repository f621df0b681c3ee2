/// <summary>
/// One goal of a PvE stage: an objective and how many of it.
/// </summary>
public class PvEObjective
{
    public ObjectiveData objective;
    public int count;
}
