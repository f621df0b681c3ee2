using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign backgrounds by stage range; map is the background object's name.
/// </summary>
public class PvEMapData
{
    /// <summary>
    /// The first row once Init has run.
    /// </summary>
    public static PvEMapData Current = null;
    static List<PvEMapData> _mapList = new List<PvEMapData>();

    public int id;
    public string map;
    public int stage_min;
    public int stage_max;

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["pve_map"].list) {
            var data = new PvEMapData();
            data.LoadFrom(obj);

            _mapList.Add(data);
        }

        Current = _mapList[0];
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        map = obj["map"].str;
        stage_min = (int)obj["stage_min"].n;
        stage_max = (int)obj["stage_max"].n;
    }
}
