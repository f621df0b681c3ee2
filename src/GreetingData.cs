/*
 * Loads greeting messages from the "greetings" JSON array and groups them by stage_condition, so a
 * caller can draw a random greeting for a stage. Message resolves the stored key through
 * LocalizationData on first read and caches the result.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using I2.Loc;

public class GreetingData
{
    public int id;
    public int stage_condition;
    public string message;

    string _localizedMsg = string.Empty;
    
    /// <summary>
    /// Keyed by stage_condition. Every list holds at least one greeting, because a list is created
    /// only when its first item arrives.
    /// </summary>
    static Dictionary<int, List<GreetingData>> _greetingMap = new Dictionary<int, List<GreetingData>>();
    static List<GreetingData> _greetingList = new List<GreetingData>();

    public GreetingData()
    {
    }

    /// <summary>
    /// Returns null when no greeting has exactly this stage_condition; there is no fallback to a
    /// nearby stage.
    /// </summary>
    public static GreetingData Get(int stage)
    {
        if(_greetingMap.ContainsKey(stage)) {
            // Random.Range with int bounds excludes Count, so any greeting in the group can be
            // chosen.
            return _greetingMap[stage][UnityEngine.Random.Range(0, _greetingMap[stage].Count)];
        }
        return null;
    }

    public static GreetingData GetRandom()
    {
        // Draws from the group with stage_condition 0, or returns null if that group does not
        // exist.
        if(_greetingMap.ContainsKey(0)) {
            return _greetingMap[0][UnityEngine.Random.Range(0, _greetingMap[0].Count)];
        }
        return null;
    }

    public static void Init( TextAsset textAsset )
    {
        LoadJson( textAsset );
    }

    static void LoadJson( TextAsset textAsset )
    {
        JSONObject jsonObjects = new JSONObject( textAsset.text );
        foreach( var obj in jsonObjects[ "greetings" ].list ) {
            var data = new GreetingData();
            data.LoadFrom( obj );

            _greetingList.Add(data);

            if (_greetingMap.ContainsKey(data.stage_condition)) {
                _greetingMap[data.stage_condition].Add(data);
            } else {
                var datas = new List<GreetingData>();
                datas.Add(data);
                _greetingMap.Add(data.stage_condition, datas);
            }
        }
    }

    void LoadFrom( JSONObject obj )
    {
        id = (int)obj[ "id" ].n;

        stage_condition = (int)obj[ "stage_condition" ].n;
        message = obj[ "message" ].str;
    }

    public string Message {
        get { 
            if (string.IsNullOrEmpty(_localizedMsg)) {
                _localizedMsg = LocalizationData.Get(message);
            }
            return _localizedMsg;
        }
    }
}
