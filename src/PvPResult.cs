/// <summary>
/// A PvP result played offline, kept until the server accepts it.
/// </summary>
public class PvPResult
{
    public bool win;
    public int getDiamond;
    public int getStar;
    public int getMedal;
}
