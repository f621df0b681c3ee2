using UnityEngine;

/// <summary>
/// Tutorial progress kept in the preferences.
/// </summary>
public static class FTUE
{
    /// <summary>
    /// Clears the done flags of every tutorial part in the scene and of the gacha, upgrade and
    /// arena tutorials, so each runs again.
    /// </summary>
    public static void ResetAll()
    {
        foreach (FTUEPart part in Object.FindObjectsOfType<FTUEPart>())
            SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_FTUE_LOBBY_STAGE, part.stage), 0);

        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_FTUE_LOBBY_GACHA, 0);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_FTUE_LOBBY_UPGRADE, 0);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_FTUE_LOBBY_ARENA, 0);
        FTUEPopup.Current = null;
    }
}
