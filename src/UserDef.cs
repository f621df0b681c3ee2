/// <summary>
/// Name : UserDef
/// Desc : consistance define for user. player prefs key, max  count and so on
///  
/// </summary>

public class UserDef {

    public const int    MAX_HEART = 5;
    /// <summary>
    /// Used together with MAX_HEART to pace heart recovery.
    /// </summary>
    public const double HEART_RECOVERY_TIME = 1500;
    public const int    MAX_QUESTS = 3;
    public const int    MAX_COLLECT_PVE_STAR = 10;
    public const int    MAX_NAME_TEXT = 16;
}
