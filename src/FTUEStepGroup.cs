/// <summary>
/// Serialized on each FTUEStep, so the order is fixed. Game is the in-battle group.
/// </summary>
public enum FTUEStepGroup
{
    NONE = 0,
    Lobby,
    Gacha,
    Upgrade,
    Arena,
    Game
}
