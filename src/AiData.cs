/*
 * Holds a static catalog of AI opponents loaded from JSON, plus a separate pool of display names.
 * Init parses the "ai" array into a shared list in file order and points Current at the first
 * entry. InitName fills the name pool from an "ai_name" array. Every lookup reads that shared
 * list, so Init must run before any Get call, and the index-based pickers depend on the order of
 * entries in the JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiData
{
    public static AiData Current = null;
    private static List<AiData> _aiList = new List<AiData>();
    private static List<string> _aiNames = new List<string>();

    public int id;
    public string idName;
    public string name;
    public string title;
    public string desc;
    public int tier;
    public int elo_rating;

    public float match_min;
    public float match_max;
    public int skill_min;
    public int skill_max;
    public int block_min;
    public int block_max;

    public static AiData Get(int nId)
    {
        // List.Find returns null when no entry matches, and returns the first match when ids
        // repeat.
        return _aiList.Find(x => x.id == nId);
    }
    public static AiData Get(string name)
    {
        return _aiList.Find(x => x.name.Equals(name));
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the count itself is the bound and
    /// every entry can be picked. An empty list throws.
    /// </summary>
    public static AiData GetRandom()
    {
        Debug.Log(_aiList.Count);
        return _aiList[Random.Range(0, _aiList.Count)];
    }

    public static AiData GetRandomPvPAI()
    {
        Debug.Log(_aiList.Count);
        // The pick window starts as indexes 16 to 19, because the int upper bound is excluded.
        // Consecutive wins raise the lower bound and consecutive losses lower the upper bound,
        // each by at most 4. Example: 2 wins and 0 losses give Range(18, 20), so index 18 or 19. 0
        // wins and 3 losses give Range(16, 17), so only index 16.
        int minRange = 16;
        int maxRange = 20;

        int lossCount = AccountManager.CurrentUser.consecutiveLoss;
        int winCount = AccountManager.CurrentUser.consecutiveWin;

        minRange += winCount >= 5 ? 4 : winCount;
        maxRange -= lossCount >= 5 ? 4 : lossCount;

        Debug.Log("AI RANGE = " + minRange + " ~ " + maxRange);
        return _aiList[Random.Range(minRange, maxRange)];
    }

    public static AiData GetQualifyingAI( int round )
    {
        Debug.Log( _aiList.Count );

        // Round 0 maps to list index 21, round 1 to 22, and so on. An index past the end of the
        // list throws.
        int aiStartIndex = 21;
        return _aiList[ aiStartIndex + round ];
    }

    public static AiData GetWithPvpTier(string tierName)
    {
        // Tier names are matched exactly. Any other value falls back to "ai_easy_1". Lookups go
        // through Get(string), which compares the name field, so a null result means no loaded
        // entry has that name.
        if (tierName.Equals("pvp_tier_1"))
            return Get("ai_pvp_tier_1");
        else if (tierName.Equals("pvp_tier_2"))
            return Get("ai_pvp_tier_2");
        else if (tierName.Equals("pvp_tier_3"))
            return Get("ai_pvp_tier_3");
        else if (tierName.Equals("pvp_tier_4"))
            return Get("ai_pvp_tier_4");
        else if (tierName.Equals("pvp_tier_5"))
            return Get("ai_pvp_tier_5");
        return Get("ai_easy_1");
    }

    public static List<AiData> GetAll()
    {
        return _aiList;
    }

    public static string GetRandomName()
    {
        return _aiNames[Random.Range(0, _aiNames.Count)];
    }

    public static void Init(TextAsset textAsset)
    {
        // Entries are appended to the shared list, so a second Init call adds a second copy of
        // each entry, and Get keeps returning the first copy.
        LoadJson(textAsset);
    }

    public static void InitName(TextAsset textAsset)
    {
        LoadNameJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject json = new JSONObject(textAsset.text);

        foreach (JSONObject item in json["ai"].list)
        {
            AiData data = new AiData();
            data.LoadFrom(item);
            _aiList.Add(data);
        }

        // An empty "ai" array makes this indexer throw instead of leaving Current null.
        Current = _aiList[0];
    }

    static void LoadNameJson(TextAsset textAsset)
    {
        JSONObject json = new JSONObject(textAsset.text);

        foreach (JSONObject item in json["ai_name"].list)
        {
            _aiNames.Add(item["name"].str);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        // The (int) casts drop any fractional part of the JSON number, while match_min and
        // match_max keep theirs as floats.
        this.id = (int)obj["id"].n;
        this.name = obj["name"].str;
        this.title = obj["title"].str;
        this.desc = obj["desc"].str;
        this.tier = (int)obj["tier"].n;
        this.elo_rating = (int)obj["elo_rating"].n;
        this.match_min = obj["match_min"].n;
        this.match_max = obj["match_max"].n;
        this.skill_min = (int)obj["skill_min"].n;
        this.skill_max = (int)obj["skill_max"].n;
        this.block_min = (int)obj["block_min"].n;
        this.block_max = (int)obj["block_max"].n;
    }
}
