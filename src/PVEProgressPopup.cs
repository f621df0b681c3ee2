using UnityEngine;

/// <summary>
/// Star chest progress: one row per ten-stage part from the current one on. Each cleared stage is
/// a star; ten stars open the star chest.
/// </summary>
public class PVEProgressPopup : BasePopup<PVEProgressPopup>
{
    public const int STAGES = 10;

    public UIPvEProgressItem[] items;

    protected override void OnOpen()
    {
        User user = AccountManager.CurrentUser;
        for (int i = 0; i < items.Length; i++)
        {
            UIPvEProgressItem item = items[i];
            int first = (user.PvERewardCnt + i) * STAGES;
            int cleared = Mathf.Clamp(user.PvEStageNo - first, 0, STAGES);
            bool locked = user.PvEStageNo < first;

            item.title.text = string.Format("Stage {0}-{1}", first + 1, first + STAGES);
            item.progress.text = string.Format("{0}/{1}", cleared, STAGES);
            item.imgProgress.fillAmount = (float)cleared / STAGES;
            item.unlock.text = locked ? string.Format("Clear stage {0} to unlock", first) : string.Empty;
            item.goLocked.SetActive(locked);
            item.goProgress.SetActive(!locked);
            item.chapterCleared.SetActive(cleared == STAGES);
        }
    }
}
