/*
 * Holds game data records: UserQuest tracks a player's progress on one quest, round-trips it
 * through JSONObject and looks up its QuestData definition by id, while UserQuestComparer orders
 * these records by descending questId. AchievementData and InappProduct are plain field holders
 * for achievement state and in-app product details.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 유저 퀘스트 데이터에 대한 정렬 클래스
/// </summary>
public class UserQuestComparer : IComparer<UserQuest>
{
    public int Compare(UserQuest x, UserQuest y)
    {
        if (x.questId == y.questId) return 0;
        // Larger ids sort first: Compare on ids 3 and 7 returns 1, so the record with id 7 comes
        // before the one with id 3.
        if (x.questId < y.questId) return 1;

        return -1;
    }
}

/// <summary>
/// 유저 퀘스트 데이터
/// </summary>
public class UserQuest
{
    public int              mapId;
    public int              questId;
    public int              complete;
    public DateTime         clearTime;

    private QuestData       _qData;

    public UserQuest()
    {
        questId     = 0;
        complete    = 0;
        mapId       = 0;
        // clearTime starts at the Unix epoch date until From or Clear sets it.
        clearTime   = DateTime.Parse("1970-01-01");
    }

    public UserQuest(int nQuestId, int nMapId)
    {
        questId     = nQuestId;
        mapId       = nMapId;
        complete    = 0;
        clearTime   = DateTime.Parse("1970-01-01");

        // Loading QuestData here lets Quest and IsCompleted work; the parameterless constructor
        // skips this, so Quest stays null until From runs.
        ReloadData();
    }

    //-GETTERS----------------------
    public QuestData Quest
    {
        get
        {
            return _qData;
        }
    }

    public bool IsEmpty
    {
        get
        {
            return mapId == 0;
        }
    }

    public bool IsCompleted
    {
        get
        {
            // complete is compared against Quest.variable: with variable 5, a complete of 5 counts
            // as done, and a null Quest never does.
            return Quest != null && complete >= Quest.variable;
        }
    }

    public void Clear()
    {
        mapId = 0;
        questId = 0;
        // complete is kept, and _qData still holds the old QuestData because ReloadData is not
        // called.
        clearTime = DateTime.UtcNow;
    }

    public void From(JSONObject obj)
    {
        // map_id is optional and leaves mapId unchanged when absent; the other three fields are
        // read without a check.
        if(obj["map_id"] != null)
            mapId = (int)obj["map_id"].n;
        questId = (int)obj["quest_id"].n;
        complete = (int)obj["complete"].n;
        // clear_time is written and read back with the invariant culture, so a change of the
        // device locale still reads it.
        clearTime = DateTime.Parse(obj["clear_time"].str, System.Globalization.CultureInfo.InvariantCulture);
        ReloadData();
    }

    public JSONObject ToJson()
    {
        JSONObject res = new JSONObject();
        res.AddField("map_id", mapId);
        res.AddField("quest_id", questId);
        res.AddField("complete", complete);
        res.AddField("clear_time", clearTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return res;
    }

    private void ReloadData()
    {
        _qData = QuestData.Get(questId);
    }
}

/// <summary>
/// 업적 데이터 구조
/// </summary>
public class AchievementData
{
    public string           Key;
    public int              Value;
    public AchievementType  Type;
    public bool             Completed;

    public AchievementData(string key, int val, AchievementType type)
    {
        this.Key = key;
        this.Value = val;
        this.Type = type;
    }
}

/// <summary>
/// 유료 아이템에 대한 특징
/// </summary>
public class InappProduct
{
    //-상품 고유번호 ---------------
    public string   productId;

    //-가격 ----------------------
    public long     priceAmount;

    //-인앱상품 설명 --------------
    public string   localizedDescription;

    //-현지화된 가격 ----------------
    public string   localizedPrice;

    //-인앱상품 타이틀 -------------
    public string   localizedTitle;

    //-ISO 화폐코드 ----------------
    public string   priceCurrencyCode;

    public int      valid;

    public InappProduct()
    {

    }
}
