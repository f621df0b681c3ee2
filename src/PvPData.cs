/*
 * Loads arena tiers from the "pvp" array of a JSON text asset into a static list, then sets
 * Current to the first row. The asset must hold at least one tier, or that indexing throws. Get
 * finds a tier by id and returns null when it is absent. ArenaTitle localizes the arena key on
 * first read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arena tiers; the id is 100 plus the tier bonus.
/// </summary>
public class PvPData
{
    /// <summary>
    /// The first tier once Init has run.
    /// </summary>
    public static PvPData Current = null;
    static List<PvPData> _pvpList = new List<PvPData>();

    public int id;
    public string title;
    public string arena;
    /// <summary>
    /// Medals needed; 0 marks the training tier.
    /// </summary>
    public int rank_req;
    public int bonus_reward;
    public string map;
    public int ai_threshold;

    string _localizedArena = string.Empty;

    public static PvPData Get(int id)
    {
        return _pvpList.Find(x => x.id == id);
    }

    public static List<PvPData> GetAll()
    {
        // Returns the live list itself, so a caller that adds or removes entries changes the
        // shared table.
        return _pvpList;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["pvp"].list) {
            var data = new PvPData();
            data.LoadFrom(obj);

            _pvpList.Add(data);
        }

        // Calling Init again appends rows but still resets Current to the first tier ever loaded.
        Current = _pvpList[0];
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        title = obj["title"].str;
        arena = obj["arena"].str;
        rank_req = (int)obj["rank_req"].n;
        bonus_reward = (int)obj["bonus_reward"].n;
        map = obj["map"].str;
        ai_threshold = (int)obj["ai_threshold"].n;
    }

    public string ArenaTitle {
        get {
            if (string.IsNullOrEmpty(_localizedArena)) {
                _localizedArena = LocalizationData.Get(arena);
            }
            return _localizedArena;
        }
    }
}
