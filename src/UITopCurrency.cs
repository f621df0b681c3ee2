/// <summary>
/// Refreshes the top gold and gem counters from the current user.
/// </summary>
public static class UITopCurrency
{
    public static void Reload()
    {
        if (UITopGold.Instance != null)
            UITopGold.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold);

        if (UITopGem.Instance != null)
            UITopGem.Instance.ReloadGem(AccountManager.CurrentUser.CurrentGem);
    }
}
