/// <summary>
/// Name : UserPrefs
/// Desc : consistance player prefs key for user.
///  
/// </summary>

public class UserPrefs {

    /// <summary>
    /// These strings are the stored keys, so changing one leaves values saved under the old string
    /// unreachable.
    /// </summary>
    public const string PREFS_USER_ID           = "SPROUTS_USER_ID";
    public const string PREFS_USER_NAME         = "SPROUTS_USER_NAME";

    public const string PREFS_NPSN              = "SPROUTS_NPSN";

    public const string PREFS_HEART             = "SPROUTS_HEART";
    public const string PREFS_HEART_UPDATE      = "SPROUTS_HEART_UPDATE";
    public const string PREFS_HEART_SEQ         = "SPROUTS_HEART_SEQ";

    public const string PREFS_TEAM_CREATURES    = "SPROUTS_TEAM_CREATURES";

    public const string PREFS_PVP_WIN           = "SPROUTS_PVP_WIN";
    public const string PREFS_PVP_RESULTS       = "SPROUTS_PVP_RESULTS";
    public const string PREFS_PVP_COLLECT_ADDCHEST = "SPROUTS_PVP_COLLECT_ADDCHEST";
    public const string PREFS_PVP_TIER          = "SPROUTS_PVP_TIER";
    public const string PREFS_PVP_TIER_NAME     = "SPROUTS_PVP_TIER_NAME";

    public const string PREFS_TOGGLE_DUEL = "SPROUTS_TOGGLE_DUEL";

    public const string PREFS_PVE_UNLOCK_STAGE  = "SPROUTS_PVE_UNLOCK_STAGE";
    public const string PREFS_PVE_CURRENT_STAGE = "SPROUTS_PVE_CURRENT_STAGE";
    public const string PREFS_PVE_REWARD_COUNT  = "SPROUTS_PVE_REWARD_COUNT";
    public const string PREFS_PVE_REWARD_STAGE  = "SPROUTS_PVE_REWARD_STAGE";
	/// <summary>
	/// Template key that needs string.Format with one argument for {0}; used unformatted, the
	/// literal braces become part of the key.
	/// </summary>
	public const string PREFS_PVE_PROGRESS		= "SPROUTS_PVE_PROGRESS_{0}";

    public const string PREFS_QUESTS            = "SPROUTS_QUESTS";
    public const string PREFS_QUEST_ISSUE_DATE  = "SPROUTS_QUEST_ISSUE_DATE";

    public const string PREFS_USER_LV           = "SPROUTS_USER_LEVEL";
    public const string PREFS_USER_EXP          = "SPROUTS_USER_EXP";
    public const string PREFS_USER_GOLD         = "SPROUTS_USER_GOLD";
    public const string PREFS_USER_GEM          = "SPROUTS_USER_GEM";
    public const string PREFS_USER_BUY_PACKAGE_NO = "SPROUTS_USER_BUY_PACKAGE_NO";

    public const string PREFS_USER_MEDAL        = "SPROUTS_USER_MEDAL";
    public const string PREFS_USER_MEDAL_ACCUM  = "SPROUTS_USER_MEDAL_ACCUM";

    /// <summary>
    /// QualifyRound formats this with the zero-based stage index, e.g. index 0 gives
    /// "SPROUTS_QUALIFIER_PART_0", storing 1 for cleared and 0 for uncleared.
    /// </summary>
    public const string PREFS_QUALIFY_PARTS     = "SPROUTS_QUALIFIER_PART_{0}";
    public const string PREFS_QUALIFY_START     = "SPROUTS_QUALIFIER_START";
    public const string PREFS_QUALIFY_COMPLETE_POPUP = "SPROUTS_QR_COMPLETE_POPUP";

    /// <summary>
    /// Also a template whose {0} must be filled by string.Format before use.
    /// </summary>
    public const string PREFS_FTUE_LOBBY_STAGE      = "SPROUTS_FTUE_LOBBY_STAGE_{0}";
    public const string PREFS_FTUE_LOBBY_GACHA      = "SPROUTS_FTUE_LOBBY_GACHA";
    public const string PREFS_FTUE_LOBBY_UPGRADE    = "SPROUTS_FTUE_LOBBY_UPGRADE";
    public const string PREFS_FTUE_LOBBY_ARENA      = "SPROUTS_FTUE_LOBBY_ARENA";

    public const string PREFS_PACKAGE_ISSUE_DATE = "SPROUTS_PACKAGE_ISSUE_DATE";
}
