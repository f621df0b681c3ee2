using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Flies a claimed quest's reward from its row (QuestIndex) to the top gold or gem counter, then calls
/// back. The claim reply sets AddGolds or AddGems; each is used once.
/// </summary>
public class UICollectQuest : SceneSingleton<UICollectQuest>
{
    public static int QuestIndex;
    public static int AddGolds;
    public static int AddGems;

    [Header("[ Collect ]")]
    public UICollectItem[] collectItems;

    public void Reload(OnPopupClose callback)
    {
        StartCoroutine(RunCollect(callback));
    }

    private IEnumerator RunCollect(OnPopupClose callback)
    {
        int golds = AddGolds;
        int gems = AddGems;
        AddGolds = 0;
        AddGems = 0;

        // The counter first shows the balance without the reward; the landing adds it back.
        Transform target;
        if (golds > 0)
        {
            UITopGold.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold - golds);
            target = UITopGold.Instance.tfIcon;
        }
        else
        {
            UITopGem.Instance.ReloadGem(AccountManager.CurrentUser.CurrentGem - gems);
            target = UITopGem.Instance.tfIcon;
        }

        Vector3 from = UIQuests.Instance.questItems[QuestIndex].reward.transform.position;
        for (int i = 0; i < collectItems.Length; i++)
        {
            if (golds > 0)
                collectItems[i].SetGold();
            else
                collectItems[i].SetGem();

            collectItems[i].transform.position = from;
            collectItems[i].transform.localScale = Vector3.zero;
            collectItems[i].gameObject.SetActive(true);
            collectItems[i].transform.DOScale(Vector3.one, 0.2f);
            // Staggered so the icons arrive one after another.
            collectItems[i].transform.DOMove(target.position, 0.5f).SetDelay(0.2f + 0.05f * i);
        }

        yield return new WaitForSeconds(0.7f + 0.05f * collectItems.Length);

        for (int i = 0; i < collectItems.Length; i++)
        {
            collectItems[i].gameObject.SetActive(false);
        }

        if (golds > 0)
        {
            UITopGold.Instance.Collect();
            UITopGold.Instance.AddGold(golds);
        }
        else
        {
            UITopGem.Instance.Collect();
            UITopGem.Instance.AddGem(gems);
        }

        callback();
    }
}
