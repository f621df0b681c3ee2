/*
 * Loads obstacle definitions from the "obstacles" JSON array and offers lookups by id or by name.
 * While loading, each entry's element type string is translated into an obstacle ITEM_TYPE. Four
 * text fields are stored as localization keys and resolved through LocalizationData by properties
 * that cache the first non-empty result.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ObstacleData {
    public int id;
    public string idName;
    public string name;
    public string title;
    public string desc;
    public string type;
    public ITEM_TYPE obstacle_type;
    public int unlock_level;
    public string stat_desc;
    public string tutorial_desc;
    public int count;
    public string icon_symbol;
    public string icon_bg;

    string _localizedTitle = string.Empty;
    string _localizedDesc = string.Empty;
    string _localizedStatDesc = string.Empty;
    string _localizedTutorialDesc = string.Empty;

    static List<ObstacleData> _obstacleList = new List<ObstacleData>();

    public ObstacleData()
    {
    }

    public static ObstacleData Get(int nId)
    {
        // Linear search by id; returns null when no entry has the id.
        return _obstacleList.Find(x => x.id == nId);
    }

    public static ObstacleData Get(string name)
    {
        // Returns the first match by name, or null when there is none.
        return _obstacleList.Find(x => x.name.Equals(name));
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["obstacles"].list) {
            var data = new ObstacleData();
            data.LoadFrom(obj);

            _obstacleList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;

        name = obj["name"].str;
        title = obj["title"].str;
        desc = obj["desc"].str;
        type = obj["type"].str;
        // Derived from the type string alone; an unmatched string gives ITEM_TYPE.NONE.
        obstacle_type = GetItemType(type);

        unlock_level = (int)obj["unlock_level"].n;
        // Read from the JSON key "stat_descr", not "stat_desc".
        stat_desc = obj["stat_descr"].str;
        tutorial_desc = obj["tutorial_desc"].str;
        count = (int)obj["count"].n;
        icon_symbol = obj["icon_symbol"].str;
        icon_bg = obj["icon_bg"].str;
    }

    public string Title {
        get {
            // An empty lookup result is retried on every read, while a key without a translation
            // is stored as the key itself.
            if (string.IsNullOrEmpty(_localizedTitle)) {
                _localizedTitle = LocalizationData.Get(title);
            }

            return _localizedTitle;
        }
    }

    public string Desc {
        get {
            if (string.IsNullOrEmpty(_localizedDesc)) {
                _localizedDesc = LocalizationData.Get(desc);
            }
            return _localizedDesc;
        }
    }

    public string StatDesc {
        get {
            if (string.IsNullOrEmpty(_localizedStatDesc)) {
                _localizedStatDesc = LocalizationData.Get(stat_desc);
            }
            return _localizedStatDesc;
        }
    }

    public string TutorialDesc {
        get {
            if (string.IsNullOrEmpty(_localizedTutorialDesc)) {
                _localizedTutorialDesc = LocalizationData.Get(tutorial_desc);
            }
            return _localizedTutorialDesc;
        }
    }

    /// <summary>
    /// Only six elements are mapped here; poison, void and cage obstacles are not reachable from a
    /// type string.
    /// </summary>
    ITEM_TYPE GetItemType(string str)
    {
        // Maps element strings to obstacle kinds, for example "warmth" to fire and "water" to
        // freeze. Any other string, null included, returns NONE.
        switch (str) {
            case "warmth":
                return ITEM_TYPE.OBSTACLE_FIRE;
            case "life":
                return ITEM_TYPE.OBSTACLE_GUARD;
            case "solar":
                return ITEM_TYPE.OBSTACLE_CLOUD;
            case "earth":
                return ITEM_TYPE.OBSTACLE_BOULDER;
            case "water":
                return ITEM_TYPE.OBSTACLE_FREEZE;
            case "wind":
                return ITEM_TYPE.OBSTACLE_STORM;
            default:
                return ITEM_TYPE.NONE;
        }
    }
}
