using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest page: one UIQuestItem row per QuestManager slot, active quests first. BadgeCount is the
/// number of rows asking for attention, shown on the quest tab.
/// </summary>
public class UIQuests : SceneSingleton<UIQuests>
{
    public static int BadgeCount;

    public UIQuestItem[] questItems;

    protected override void OnInit()
    {
        UnityEventManager.StartListeningIntEvent("PageScrollEnd", OnPageScrollEnd);
    }

    protected override void OnClose()
    {
        UnityEventManager.StopListeningIntEvent("PageScrollEnd", OnPageScrollEnd);
    }

    void Start()
    {
        Reload();
    }

    // Progress made on the lobby's other pages (a chest opened in the shop) shows once a page settles.
    void OnPageScrollEnd(int page)
    {
        Reload();
    }

    public override void Reload()
    {
        var quests = new List<UserQuest>(QuestManager.Instance.CurrentQuests);
        quests.Sort(new UserQuestComparer());

        BadgeCount = 0;
        for (int i = 0; i < questItems.Length; ++i)
        {
            questItems[i].gameObject.SetActive(i < quests.Count);
            if (i >= quests.Count)
                continue;

            // A claimed row was shrunk to nothing before the refetch.
            questItems[i].index = i;
            questItems[i].transform.localScale = Vector3.one;

            // A slot already counting down to this expiry keeps its timer: an expired one has asked once.
            if (quests[i].IsEmpty)
            {
                if (!questItems[i].goEmpty.activeSelf || questItems[i].nextTime != QuestManager.Instance.IssueDate.AddHours(6))
                    questItems[i].SetEmpty(quests[i]);
            }
            else
                questItems[i].SetQuest(quests[i]);

            if (questItems[i].IsNotifyBadge)
                BadgeCount++;
        }
    }
}
