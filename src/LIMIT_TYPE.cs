/// <summary>
/// Limit kinds: NONE (the default 0), TURN and TIME.
/// </summary>
public enum LIMIT_TYPE
{
    NONE,
    TURN,
    TIME,
}
