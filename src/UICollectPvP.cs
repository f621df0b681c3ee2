/// <summary>
/// Brings a duel's rewards to the lobby's top counters: the gold and medals roll from the old balance
/// to the new one, and a won chest redraws the chest slots.
/// </summary>
public class UICollectPvP : SceneSingleton<UICollectPvP>
{
    public static int AddGolds;
    public static int AddMedals;
    public static int AddChests;

    public static void Collect()
    {
        if (AddGolds > 0 && SceneSingleton<UITopGold>.Instance != null)
        {
            SceneSingleton<UITopGold>.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold - AddGolds);
            SceneSingleton<UITopGold>.Instance.AddGold(AddGolds);
        }

        if (AddMedals != 0 && SceneSingleton<UITopMedal>.Instance != null)
        {
            SceneSingleton<UITopMedal>.Instance.ReloadMedal(AccountManager.CurrentUser.CurrentMedal - AddMedals);
            SceneSingleton<UITopMedal>.Instance.AddMedal(AddMedals);
        }

        // A won chest lands in the slots; the first one leads into the gacha tutorial.
        if (AddChests > 0)
        {
            UnityEventManager.TriggerEvent("ReloadGacha");
            FTUEPopup.ReloadOnGacha();
        }

        AddGolds = 0;
        AddMedals = 0;
        AddChests = 0;
    }
}
