/// <summary>
/// Refreshes the top gold and gem counters from the current user.
/// </summary>
public static class UITopCurrency
{
    public static void Reload()
    {
        if (SceneSingleton<UITopGold>.Instance != null)
            SceneSingleton<UITopGold>.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold);

        if (SceneSingleton<UITopGem>.Instance != null)
            SceneSingleton<UITopGem>.Instance.ReloadGem(AccountManager.CurrentUser.CurrentGem);
    }
}
