/*
 * Reports the next uncleared PvE stage as finished with zero for every score argument. On a win
 * reply, it grants one star, advances the account's stage, reloads the star panel and relabels the
 * lobby's next stage.
 */
using UnityEngine;
using TMPro;

public class PvETools : MonoBehaviour
{
    public int stage;
    public bool win = true;
    public int getExp = 100;
    public int getGold = 10;
    public int getStars = 3;

    void Start()
    {
        // 현재 클리어 스테이지
        // 다음 스테이지 ID
        stage = AccountManager.CurrentUser.PvEStageNo + 1;      
    }

    public void OnClearStage()
    {
        ApiSender.Instance
            .P_USER_FINISH_PVE_STAGE(stage, win, 0, 0, 0, 0, 0, 0, (recv) => {
                // Reads win when the reply arrives, not when the request was sent; with PvEStageNo
                // 4, stage starts at 5 and a win relabels the lobby "Stage 6".
                if (win == true)
                {
                    UICollectStar.AddStars = 1;

                    AccountManager.CurrentUser.AddPvEStage();

                    UICollectStar.Instance.Reload();

                    stage++;
                    LobbyStage.Instance.nextPvEStage.text = string.Format("Stage {0}", stage);
                }
            });
    }
}
