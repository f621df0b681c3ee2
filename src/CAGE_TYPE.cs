/// <summary>
/// Cage kinds; NONE, the only value, is also the default 0.
/// </summary>
public enum CAGE_TYPE
{
    NONE
}
