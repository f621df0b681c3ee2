/*
 * Builds the power-up table from the "powerup items" array of a JSON text asset and serves lookups
 * by name or ability code. Init must run before Get or GetByType, since until then the static list
 * is empty and both return null. Each Init call appends another full copy of the rows. Title, Desc
 * and StatDesc turn the stored keys into localized text on first read and cache it per row.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creature power-up table ("powerup items"); CreatureData.active and passive name its rows.
/// </summary>
public class PowerUpData
{
    static List<PowerUpData> _powerUpList = new List<PowerUpData>();

    public int id;
    public string name;
    /// <summary>
    /// Ability code read by Item: 100 bomb, 114 random line, 136 column, 137 row, 141 cross.
    /// </summary>
    public int type;
    public string title;
    public string desc;
    public string stat_desc;
    /// <summary>
    /// 0 marks a gem-cost-only power-up; values over 99 are hundredths of a percent.
    /// </summary>
    public int variable;
    public int charge;
    public string icon;
    public string iconSymbol;
    public string iconBg;
    public int unlock_level;

    string _localizedTitle = string.Empty;
    string _localizedDesc = string.Empty;
    string _localizedStatDesc = string.Empty;

    public static PowerUpData Get(string name)
    {
        // A linear, case-sensitive search that returns the first matching row in load order, or
        // null when none matches.
        return _powerUpList.Find(x => x.name.Equals(name));
    }

    public static PowerUpData GetByType(int type)
    {
        // Several rows can share a type, and the one loaded earliest is returned.
        return _powerUpList.Find(x => x.type == type);
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["powerup items"].list) {
            var data = new PowerUpData();
            data.LoadFrom(obj);

            _powerUpList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        name = obj["name"].str;
        type = (int)obj["type"].n;
        title = obj["title"].str;
        desc = obj["desc"].str;
        // The source key is "stat_descr", not "stat_desc".
        stat_desc = obj["stat_descr"].str;
        // Numbers pass through an int cast, so any fractional part is dropped.
        variable = (int)obj["variable"].n;
        charge = (int)obj["charge"].n;
        icon = obj["icon"].str;
        iconSymbol = obj["icon_symbol"].str;
        iconBg = obj["icon_bg"].str;
        unlock_level = (int)obj["unlock_level"].n;
    }

    public string Title {
        get {
            // An empty localization result leaves the cache empty, so the lookup repeats on the
            // next read.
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
}
