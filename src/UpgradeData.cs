using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creature upgrade costs; the row for a level is the cost of going to the next level.
/// </summary>
public class UpgradeData
{
    static List<UpgradeData> _upgradeList = new List<UpgradeData>();

    public int id;
    public int level;
    public int card;
    public int gold;

    /// <summary>
    /// A level with no row (past the table) gets the last row, so a cost is never 0.
    /// </summary>
    static UpgradeData Get(int level)
    {
        var data = _upgradeList.Find(x => x.level == level);
        return data != null ? data : _upgradeList[_upgradeList.Count - 1];
    }

    public static int GetNextCostCard(int level)
    {
        return Get(level).card;
    }

    public static int GetNextCostGold(int level)
    {
        return Get(level).gold;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["upgrades"].list) {
            var data = new UpgradeData();
            data.LoadFrom(obj);

            _upgradeList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        level = (int)obj["level"].n;
        card = (int)obj["card"].n;
        gold = (int)obj["gold"].n;
    }
}
