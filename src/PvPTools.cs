/*
 * Completes any available qualify round, then reports a PvP result carrying getStars and getMeal,
 * and collects rewards when the reply arrives. OnCollect separately sets a gold bonus and
 * refreshes the top currency bar.
 */
using UnityEngine;
using TMPro;

public class PvPTools : MonoBehaviour
{
    [Header("[ PvP ]")]
    public bool win = true;
    public int getExp = 100;
    public int getMeal = 10;
    public int getStars = 3;
    public int getGold = 100;
    public int getGem = 10;

    public void OnResultPvP()
    {
        if (QualifyRound.IsAvailable) QualifyRound.Complete();

        ApiSender.Instance.P_USER_FINISH_PVP_STAGE(win, false, 0, getStars, getMeal, (recv) =>
        {
            // Collect runs after every reply, but a chest is queued only on a win.
            if (win == true)
                UICollectPvP.AddChests = 1;
            UICollectPvP.Collect();
        });
    }

    // Gold Bounus
    public void OnCollect()
    {
        UICollectPvP.AddGolds = getGold;
        UITopCurrency.Reload();
    }
}
