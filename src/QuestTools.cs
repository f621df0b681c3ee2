/*
 * Completes the configured quest and refreshes the quest list, or stages a gold or gem reward for
 * a quest index and reloads the collect panel with a callback that does nothing.
 */
using UnityEngine;

public class QuestTools : MonoBehaviour
{
    public int questId;
    public int testCollectIndex;
    public int testCollectGold = 100;
    public int testCollectGem = 10;

    public void OnClearQuest()
    {
        QuestManager.Instance.Complete(questId);

        UIQuests.Instance.Reload();
    }

    public void OnCollectGold()
    {
        // The static index and amount are assigned before Reload is called; OnCollectGem uses the
        // same order.
        UICollectQuest.QuestIndex = testCollectIndex;
        UICollectQuest.AddGolds = testCollectGold;
        UICollectQuest.Instance.Reload(() => { });
    }

    public void OnCollectGem()
    {
        UICollectQuest.QuestIndex = testCollectIndex;
        UICollectQuest.AddGems = testCollectGem;
        UICollectQuest.Instance.Reload(() => { });
    }
}
