/// <summary>
/// Tutorial progress kept in the preferences.
/// </summary>
public static class FTUE
{
    public static void ResetAll()
    {
        throw new System.NotImplementedException();
    }
}
