/// <summary>
/// Refreshes the top gold and gem counters from the current user.
/// </summary>
public static class UITopCurrency
{
    public static void Reload()
    {
        throw new System.NotImplementedException();
    }
}
