/// <summary>
/// Default HP and barrier values that SproutCharacter.Reload assigns.
/// </summary>
public class Creature {
    public const int    DEFAULT_HP = 500;
    public const int    DEFAULT_BARRIER_HP = 1;
}
