/*
 * Keeps a static table of chest definitions read from the "chests" JSON array, looked up by id, by
 * name, or by name together with a tier bonus. Each instance can also roll a gold reward inside
 * its own range. Its title and description keys are translated through LocalizationData on first
 * read and then cached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChestData
{
    public const int INVALID_ID = -1;

    static List<ChestData> _chestList = new List<ChestData>();

    public int id;
    public string name;
    public string title;
    public string desc;
    public string icon;
    public string model;
    public int tierbonus;
    public int starcost;
    public int cooltime;
    public int card_min;
    public int card_max;
    public int gem_min;
    public int gem_max;
    public int gold_min;
    public int gold_max;

    private string _localizedTitle = string.Empty;
    private string _localizedDesc = string.Empty;

    public static ChestData Get(int id)
    {
        return _chestList.Find(x => x.id == id);
    }

    public static ChestData Get(string name)
    {
        return _chestList.Find(x => x.name.Equals(name));
    }

    public static ChestData Get(string name, int tier_bonus)
    {
        // Both parts must match, so one name can appear once per tier bonus; the first match wins.
        return _chestList.Find(x => x.name.Equals(name) && x.tierbonus == tier_bonus);
    }

    public static ChestData GetRandom ()
    {
        // Range(0, Count) covers every index. With an empty list it yields 0, and the indexer then
        // throws.
        int index = UnityEngine.Random.Range(0, _chestList.Count);
        return _chestList[index];
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject json = new JSONObject(textAsset.text);

        foreach (JSONObject item in json["chests"].list)
        {
            ChestData data = new ChestData();
            data.LoadFrom(item);
            _chestList.Add(data);
        }
    }

    public int GetRandomGold()
    {
        // The int overload excludes gold_max: bounds of 10 and 20 yield 10 through 19. Equal
        // bounds return that single value.
        return UnityEngine.Random.Range(this.gold_min, this.gold_max);
    }

    void LoadFrom(JSONObject obj)
    {
        this.id = (int)obj["id"].n;
        this.name = obj["name"].str;
        this.title = obj["title"].str;
        this.desc = obj["description"].str;
        this.icon = obj["icon"].str;
        this.model = obj["model"].str;
        // The JSON keys tier_bonus and star_cost fill the differently spelled fields tierbonus and
        // starcost.
        this.tierbonus = (int)obj["tier_bonus"].n;
        this.starcost = (int)obj["star_cost"].n;
        this.cooltime = (int)obj["cooltime"].n;
        this.card_min = (int)obj["card_min"].n;
        this.card_max = (int)obj["card_max"].n;
        this.gem_min = (int)obj["gem_min"].n;
        this.gem_max = (int)obj["gem_max"].n;
        this.gold_min = (int)obj["gold_min"].n;
        this.gold_max = (int)obj["gold_max"].n;
    }

    static int totalchance = 0;

    public string Title
    {
        get
        {
            // The cached text is kept only when it is non-empty, so a key that localizes to an
            // empty string is looked up again on every read.
            if (string.IsNullOrEmpty(_localizedTitle))
            {
                _localizedTitle = LocalizationData.Get(title);
            }
            return _localizedTitle;
        }
    }

    public string Desc
    {
        get
        {
            if (string.IsNullOrEmpty(_localizedDesc))
            {
                _localizedDesc = LocalizationData.Get(desc);
            }
            return _localizedDesc;
        }
    }
}
