/// <summary>
/// Match modes: a PVP_QUALIFY duel with a current PvE stage fights that stage's AI and creatures.
/// </summary>
public enum PLAY_TYPE
{
    NONE,
    PVE,
    PVP,
    PVP_QUALIFY
}
