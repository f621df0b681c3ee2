/// <summary>
/// Effect kinds: NONE (the default 0), then BLINK and TELETYPE.
/// </summary>
public enum EffectType
{
    NONE,
    BLINK,
    TELETYPE
}
