/*
 * Holds HP layout entries parsed from the "hp" JSON array and supplies resource paths for tile
 * prefabs. Each entry keeps its list of counts and their sum. The prefab getters return fixed
 * Resources paths, and GetAttackPrefab also checks the current PvE data.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class HPData
{
    public int id;
    public int total;
    /// <summary>
    /// Counts in file order; total holds their sum.
    /// </summary>
    public List<int> layouts = new List<int>();

    static List<HPData> _hpList = new List<HPData>();

    public HPData()
    {
    }

    public static HPData Get(int hp)
    {
        // Matches on id and returns null when no entry matches.
        return _hpList.Find(x => x.id == hp);
    }
    
    public static string GetAIPrefab()
    {
        return "Prefabs/Tiles/AI/ai_hp";
    }

    public static string GetAIFlyingPrefab()
    {
        return "Prefabs/Flyingitems/AI/ai_flying_hp";
    }

    public static string GetPrefab(HP_TYPE type)
    {
        switch(type) {
            case HP_TYPE.HP_3: return "Prefabs/Tiles/attack_3";
            case HP_TYPE.HP_2: return "Prefabs/Tiles/attack_2";
            case HP_TYPE.HP_1: return "Prefabs/Tiles/attack_1";
        }

        // HP_TYPE values other than the three listed yield an empty path.
        return string.Empty;
    }

    public static string GetAttackPrefab( ATTACK_TYPE attType )
    {
        // A block PvE stage uses the block-break prefab, and this check comes before any random
        // pick.
        if (PvEData.Current != null && PvEData.Current.IsBlockPvE()) {
            return "Prefabs/Tiles/attack_block_break";
        }

        // Random.Range with int bounds yields 0, 1 or 2, and the result is cast to ATTACK_TYPE. A
        // value that matches none of the cases falls back to attack_1.
        attType = (ATTACK_TYPE)UnityEngine.Random.Range(0, 3);
        switch( attType ) {
            case ATTACK_TYPE.ATTACK_CREATURE3: return "Prefabs/Tiles/attack_3";
            case ATTACK_TYPE.ATTACK_CREATURE2: return "Prefabs/Tiles/attack_2";
            case ATTACK_TYPE.ATTACK_CREATURE1: return "Prefabs/Tiles/attack_1";
        }

        return "Prefabs/Tiles/attack_1";
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["hp"].list) {
            var data = new HPData();
            data.LoadFrom(obj);

            _hpList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;

        // Example: data [3, 2, 1] gives layouts 3, 2, 1 and a total of 6.
        foreach(var layout in obj["data"].list) {
            int count = (int)layout.n;
            total += count;
            layouts.Add(count);
        }
    }
}
