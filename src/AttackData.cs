/*
 * Keeps a static table of attack specials loaded from the "attacks" JSON array. Entries are found
 * either by the numeric value of an AttackSpecial or by their special string, so the enum values
 * must equal the ids in the JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackData
{
    private static List<AttackData> _attackList = new List<AttackData>();

    public int id;
    public string special;
    public string title;
    public string desc;
    public int timers;

    public static AttackData Get(AttackSpecial type)
    {
        return _attackList.Find(x => x.id == (int)type);
    }

    public static int GetTimers(AttackSpecial type)
    {
        AttackData attackData = _attackList.Find(x => x.id == (int)type);
        // An unknown special yields zero timers rather than an error, whereas Get returns null for
        // the same input.
        if (attackData == null)
            return 0;
        return attackData.timers;
    }

    public static AttackData Get(string special)
    {
        return _attackList.Find(x => x.special.Equals(special));
    }

    public static List<AttackData> GetAll()
    {
        return _attackList;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject json = new JSONObject(textAsset.text);

        foreach (JSONObject item in json["attacks"].list)
        {
            AttackData data = new AttackData();
            data.LoadFrom(item);
            _attackList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        this.id = (int)obj["id"].n;
        this.special = obj["special"].str;
        this.title = obj["title"].str;
        // The JSON key "description" fills desc.
        this.desc = obj["description"].str;
        this.timers = (int)obj["timers"].n;
    }
}
