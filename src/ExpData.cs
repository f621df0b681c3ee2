/*
 * Turns a total experience count into a level, and into progress through the current level, using
 * per-level XP costs read from the "xp" JSON array. LoadJson builds a running-sum table of the XP
 * needed to start each level. Levels past the table are priced at the largest single-level cost.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ExpData
{
    static List<ExpData> _ExpList = new List<ExpData>();
    /// <summary>
    /// Cumulative thresholds: entry 0 is 0 and entry k is the sum of the first k costs, so this
    /// list has one more entry than _ExpList. Costs of 100, 150 and 200 give 0, 100, 250, 450.
    /// </summary>
    static List<int> _DemandExpList = new List<int>();
    static int MaxLevelXp = 0;

    /// <summary>
    /// Side outputs of the last GetProgress call: the XP earned within the level and the XP that
    /// level requires.
    /// </summary>
    public static int LastTotalCurrent = 0;
    public static int LastCurrent = 0;

    public int id;
    public int xp;

    public ExpData()
    {
    }

    /// <summary>
    /// level starts at 1. With the example table, level 2 and exp 180 give start 100, current 80
    /// and total 150, so progress is 0.533. Level 5 starts at 450 + 200 * 1 = 650 and needs 200.
    /// </summary>
    public static float GetProgress(int level, int exp)
    {
        int startCurrent = 0;
        if(level - 1 < _DemandExpList.Count) {
            startCurrent = _DemandExpList[level - 1];
        } else {
            startCurrent = _DemandExpList[_DemandExpList.Count - 1] + (MaxLevelXp * (level - _DemandExpList.Count));
        }

        LastCurrent = exp - startCurrent;

        if(level <= _ExpList.Count) {
            LastTotalCurrent = _ExpList[level-1].xp;
        } else {
            LastTotalCurrent = MaxLevelXp;
        }

        return ((float)LastCurrent / LastTotalCurrent);
    }

    public static int GetLevel(int exp)
    {
        // Returns the entry before the first threshold that is above exp: exp 180 stops at
        // threshold 250 (index 2) and yields the second entry's id. At or above the last threshold
        // the last entry's id is returned, so unlike GetProgress this never goes past the table.
        for (int i = 0; i < _DemandExpList.Count; i++) {
            if (_DemandExpList[i] > exp) {
                return _ExpList[i-1].id;
            }
        }

        return _ExpList[_ExpList.Count - 1].id;
    }

    public static void Init( TextAsset textAsset )
    {
        LoadJson( textAsset );
    }

    static void LoadJson( TextAsset textAsset )
    {
        JSONObject jsonObjects = new JSONObject( textAsset.text );
        int xpCount = 0;

        _DemandExpList.Add(xpCount);
        foreach( var obj in jsonObjects[ "xp" ].list ) {
            var data = new ExpData();
            data.LoadFrom( obj );

            xpCount += data.xp;
            _ExpList.Add( data );
            _DemandExpList.Add(xpCount);

            if( MaxLevelXp < data.xp ) {
                MaxLevelXp = data.xp;
            }
        }
    }

    void LoadFrom( JSONObject obj )
    {
        id = (int)obj[ "id" ].n;
        xp = (int)obj[ "xp" ].n;
    }
}
