/*
 * Loads daily quests from the "quests" array of a JSON text asset into a static list. Get returns
 * the first row with a given id, or null before Init or for an unknown id. Title and Desc localize
 * their keys on first read and keep the result per row. Calling Init twice duplicates every row.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daily quest table; ids 100 to 116 match QuestDef.
/// </summary>
public class QuestData
{
    static List<QuestData> _questList = new List<QuestData>();

    public int id;
    public string title;
    public string desc;
    public int variable;
    public int gold_reward;
    public int gem_reward;

    string _localizedTitle = string.Empty;
    string _localizedDesc = string.Empty;

    public static QuestData Get(int id)
    {
        // With duplicate ids, the row loaded first wins.
        return _questList.Find(x => x.id == id);
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["quests"].list) {
            var data = new QuestData();
            data.LoadFrom(obj);

            _questList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        title = obj["title"].str;
        desc = obj["desc"].str;
        variable = (int)obj["variable"].n;
        gold_reward = (int)obj["gold_reward"].n;
        gem_reward = (int)obj["gem_reward"].n;
    }

    public string Title {
        get {
            if (string.IsNullOrEmpty(_localizedTitle)) {
                _localizedTitle = LocalizationData.Get(title);
            }
            return _localizedTitle;
        }
    }

    public string Desc {
        get {
            if (string.IsNullOrEmpty(_localizedDesc)) {
                // The text is cached only when LocalizationData returns something non-empty;
                // otherwise every read repeats the lookup.
                _localizedDesc = LocalizationData.Get(desc);
            }
            return _localizedDesc;
        }
    }
}
