using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the player's quest slots and writes them to SecurityPlayerPrefs after every completion.
/// Progress counts only once duel is unlocked.
/// </summary>
public class QuestManager : Singleton<QuestManager> {

    public DateTime IssueDate;

    public List<UserQuest> CurrentQuests = new List<UserQuest>();

    #region API

    /// <summary>
    /// One win can raise several quests: 100 always, then one per colour and role present. A team
    /// with warmth, water and a support creature completes 100, 103, 104 and 113. Each Complete
    /// saves, so one win can write storage up to 12 times.
    /// </summary>
    public void CompletePvPWin(SproutCharacter localChar)
    {
        if(false == AccountManager.CurrentUser.IsUnlockedDuel)
        {
            return;
        }

        // PvP 게임에 승리
        Complete(QuestDef.QUEST_WIN_PVP_MATCHES);

        // warmth 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("warmth"))
        {
            Complete(QuestDef.QUEST_WIN_RED_CREATURE);
        }
        // water 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("water"))
        {
            Complete(QuestDef.QUEST_WIN_BLUE_CREATURE);
        }
        // solar 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("solar"))
        {
            Complete(QuestDef.QUEST_WIN_YELLOW_CREATURE);
        }
        // life 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("life"))
        {
            Complete(QuestDef.QUEST_WIN_GREEN_CREATURE);
        }
        // earth 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("earth"))
        {
            Complete(QuestDef.QUEST_WIN_ORANGE_CREATURE);
        }
        // wind 타입의 크리쳐가 포함된 상태로 PvP 게임에서 한번 승리
        if (localChar.HasColor("wind"))
        {
            Complete(QuestDef.QUEST_WIN_PURPLE_CREATURE);
        }

        // 서로 다른 타입의 크리쳐만 사용하여 PvP 게임에서 승리
        if (localChar.IsAllDifferentType())
        {
            Complete(QuestDef.QUEST_MIX_UP_CREATURES);
        }
        // support 크리쳐가 포함된 상태로 PvP 게임에서 승리
        if (localChar.HasType("support"))
        {
            Complete(QuestDef.QUEST_WIN_SUPPORT_TYPES);
        }
        // guardian 크리쳐가 포함된 상태로 PvP 게임에서 승리
        if (localChar.HasType("guardian"))
        {
            Complete(QuestDef.QUEST_WIN_GUARDIAN_TYPES);
        }
        // striker 크리쳐가 포함된 상태로 PvP 게임에서 승리
        if (localChar.HasType("striker"))
        {
            Complete(QuestDef.QUEST_WIN_STRIKER_TYPES);
        }
        // trickster 크리쳐가 포함된 상태로 PvP 게임에서 승리
        if (localChar.HasType("trickster"))
        {
            Complete(QuestDef.QUEST_WIN_TRICKY_TYPES);
        }
    }

    /// <summary>
    /// Same as the PvP path but with 101. Quests 103 to 116 are shared by both modes.
    /// </summary>
    public void CompletePvEWin(SproutCharacter localChar)
    {
        if (false == AccountManager.CurrentUser.IsUnlockedDuel)
        {
            return;
        }

        // PvE 게임에 승리
        Complete(QuestDef.QUEST_WIN_PVE_MATCHES);

        // warmth 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("warmth"))
        {
            Complete(QuestDef.QUEST_WIN_RED_CREATURE);
        }
        // water 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("water"))
        {
            Complete(QuestDef.QUEST_WIN_BLUE_CREATURE);
        }
        // solar 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("solar"))
        {
            Complete(QuestDef.QUEST_WIN_YELLOW_CREATURE);
        }
        // life 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("life"))
        {
            Complete(QuestDef.QUEST_WIN_GREEN_CREATURE);
        }
        // earth 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("earth"))
        {
            Complete(QuestDef.QUEST_WIN_ORANGE_CREATURE);
        }
        // wind 타입의 크리쳐가 포함된 상태로 PvE 게임에서 한번 승리
        if (localChar.HasColor("wind"))
        {
            Complete(QuestDef.QUEST_WIN_PURPLE_CREATURE);
        }

        // 서로 다른 타입의 크리쳐만 사용하여 PvE 게임에서 승리
        if (localChar.IsAllDifferentType())
        {
            Complete(QuestDef.QUEST_MIX_UP_CREATURES);
        }
        // support 크리쳐가 포함된 상태로 PvE 게임에서 승리
        if (localChar.HasType("support"))
        {
            Complete(QuestDef.QUEST_WIN_SUPPORT_TYPES);
        }
        // guardian 크리쳐가 포함된 상태로 PvE 게임에서 승리
        if (localChar.HasType("guardian"))
        {
            Complete(QuestDef.QUEST_WIN_GUARDIAN_TYPES);
        }
        // striker 크리쳐가 포함된 상태로 PvE 게임에서 승리
        if (localChar.HasType("striker"))
        {
            Complete(QuestDef.QUEST_WIN_STRIKER_TYPES);
        }
        // trickster 크리쳐가 포함된 상태로 PvE 게임에서 승리
        if (localChar.HasType("trickster"))
        {
            Complete(QuestDef.QUEST_WIN_TRICKY_TYPES);
        }
    }

    /// <summary>
    /// Every slot with a matching questId gains one, so duplicate ids each count, and no target
    /// caps the count here. It saves even when nothing matched.
    /// </summary>
    public void Complete(int nQuestType)
    {
        if (false == AccountManager.CurrentUser.IsUnlockedDuel)
        {
            return;
        }

        for (int i = 0; i < CurrentQuests.Count; ++i)
        {
            if (CurrentQuests[i].questId == nQuestType)
            {
                // 조건 달성
                CurrentQuests[i].complete++;
            }
        }
        SaveToFile();
    }

    public void Save()
    {
        SaveToFile();
    }

    #endregion // API

    /// <summary>
    /// Slots with mapId 0 are not daily and are kept. Daily slots missing from the new list are
    /// cleared, which frees them for AddDailyQuest. Nothing is saved here.
    /// </summary>
    public void SetNewDailyQuest(List<int> newQuestMapIds)
    {
        for (int i = 0; i < CurrentQuests.Count; ++i)
        {
            if (CurrentQuests[i].mapId == 0)
            {
                // 일일 퀘스트가 아님, 스킵
                continue;
            }

            if (false == newQuestMapIds.Contains(CurrentQuests[i].mapId))
            {
                // 없는거는 제거
                CurrentQuests[i].Clear();
            }
        }
    }

    /// <summary>
    /// IssueDate only moves forward. A mapId already present is skipped. The quest takes the first
    /// empty slot and is dropped when none is empty. Nothing is saved.
    /// </summary>
    public void AddDailyQuest(int questId, int mapId, DateTime lastIssueDate)
    {
        if (lastIssueDate > IssueDate)
        {
            IssueDate = lastIssueDate;
        }

        for (int i = 0; i < CurrentQuests.Count; ++i)
        {
            if (CurrentQuests[i].mapId == mapId)
            {
                // 이미 존재하는 값임
                return;
            }
        }

        for (int i=0; i<CurrentQuests.Count; ++i)
        {
            if (CurrentQuests[i].IsEmpty == true)
            {
                CurrentQuests[i] = new UserQuest(questId, mapId);
                break;
            }
        }
    }

    /// <summary>
    /// Appends to CurrentQuests. With no stored date, 1970-01-01 makes any issued date later. Three
    /// empty slots are made only when nothing is stored. A stored array keeps its own length, and a
    /// stored non-array adds none.
    /// </summary>
    public void LoadFromFile()
    {
        string curJSONStr = SecurityPlayerPrefs.GetString("SPROUTS_QUESTS", string.Empty);
        string issueDateStr = SecurityPlayerPrefs.GetString("SPROUTS_QUEST_ISSUE_DATE", string.Empty);
        if (string.IsNullOrEmpty(issueDateStr) == false)
        {
            // Parsed with the invariant culture, as SaveToFile writes it, so a change of the device
            // locale between sessions still reads it.
            IssueDate = DateTime.Parse(issueDateStr, System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            IssueDate = DateTime.Parse("1970-01-01");
        }

        if (string.IsNullOrEmpty(curJSONStr) == false)
        {
            var objJson = new JSONObject(curJSONStr);
            if (objJson.IsArray)
            {
                foreach (var item in objJson.list)
                {
                    var userQuest = new UserQuest();
                    userQuest.From(item);
                    CurrentQuests.Add(userQuest);
                }
            }
        }
        else
        {
            // 3개 슬롯 보장
            for (int i = 0; i < UserDef.MAX_QUESTS; ++i)
            {
                UserQuest quest = new UserQuest();
                CurrentQuests.Add(quest);
            }
        }
    }

    private void SaveToFile()
    {
        var objJson = new JSONObject();
        for (int i = 0; i < CurrentQuests.Count; ++i)
        {
            objJson.Add(CurrentQuests[i].ToJson());
        }
        SecurityPlayerPrefs.SetString("SPROUTS_QUESTS", objJson.ToString());
        SecurityPlayerPrefs.SetString("SPROUTS_QUEST_ISSUE_DATE", IssueDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
