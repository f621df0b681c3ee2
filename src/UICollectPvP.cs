using DG.Tweening;
using UnityEngine;

/// <summary>
/// Brings a duel's rewards to the lobby's top counters: the gold and medals roll from the old balance
/// to the new one, and a won chest flies into the chest slots and redraws them.
/// </summary>
public class UICollectPvP : SceneSingleton<UICollectPvP>
{
    public static int AddGolds;
    public static int AddMedals;
    public static int AddChests;

    public GameObject goChest;

    public static void Collect()
    {
        if (AddGolds > 0 && UITopGold.Instance != null)
        {
            UITopGold.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold - AddGolds);
            UITopGold.Instance.AddGold(AddGolds);
        }

        if (AddMedals != 0 && UITopMedal.Instance != null)
        {
            UITopMedal.Instance.ReloadMedal(AccountManager.CurrentUser.CurrentMedal - AddMedals);
            UITopMedal.Instance.AddMedal(AddMedals);
        }

        // A won chest flies into the slots, landing after the lobby has opened its greeting (0.1 s after
        // the scene loads); the first one leads into the gacha tutorial, which replaces that greeting.
        if (AddChests > 0)
        {
            _instance.goChest.SetActive(true);
            _instance.goChest.transform.DOMove(LobbyStage.Instance.goGachaButtons.transform.position, 0.5f).OnComplete(() =>
            {
                _instance.goChest.SetActive(false);
                UnityEventManager.TriggerEvent("ReloadGacha");
                FTUEPopup.ReloadOnGacha();
            });
        }

        AddGolds = 0;
        AddMedals = 0;
        AddChests = 0;
    }
}
