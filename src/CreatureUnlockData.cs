/*
 * Loads creature unlock tiers from the "creature_unlock" JSON array. It keeps them in file order
 * and also maps each creature name to the stage number that unlocks it. GetAvailableCreatures
 * combines these tiers with CreatureData's name list to offer a random choice of creatures
 * unlocked at the current stage, so CreatureData.Init must have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureUnlockData
{
    static List<CreatureUnlockData> _unlockTierList = new List<CreatureUnlockData>();
    static Dictionary<string, int> _unlockCreatures = new Dictionary<string, int>();

    public int id;
    public string title;
    public string desc;
    public int stage_no;
    public string creature;

    string _localizedTitle = string.Empty;
    string _localizedDesc = string.Empty;
    string _localizedOppName = string.Empty;

    public CreatureUnlockData()
    {
    }

    public static CreatureUnlockData Get(int index)
    {
        return _unlockTierList.Find(x => x.id == index);
    }

    public static int GetReqStageNo(string creatureName)
    {
        if(_unlockCreatures.ContainsKey(creatureName)) {
            return _unlockCreatures[creatureName];
        }

        // Creatures that are absent from every tier report stage 0.
        return 0;
    }

    public static List<string> GetAvailableCreatures(int currentStage)
    {
        // The list is copied so that removing and shuffling leave CreatureData's shared name list
        // unchanged.
        var availables = new List<string>(CreatureData.GetAllNames());
        // Walks the tiers from last to first and stops at the first one already reached, so it
        // relies on tiers being ordered by ascending stage_no. Example: with tiers at stages 5, 10
        // and 20 and currentStage 12, only the stage-20 creature is removed, then the loop stops
        // at 10.
        for (int i = _unlockTierList.Count - 1; i >= 0; i--) {
            if(_unlockTierList[i].stage_no > currentStage) {
                availables.Remove(_unlockTierList[i].creature);
            } else {
                break;
            }
        }

        Util.Shuffle(availables);
        // At least three names must remain after removal, otherwise GetRange throws
        // ArgumentException.
        return availables.GetRange(0, 3);
    }

    public static void Init( TextAsset textAsset )
    {
        LoadJson( textAsset );
    }

    static void LoadJson( TextAsset textAsset )
    {
        JSONObject jsonObjects = new JSONObject( textAsset.text );
        foreach( var obj in jsonObjects[ "creature_unlock" ].list ) {
            var data = new CreatureUnlockData();
            data.LoadFrom( obj );

            _unlockTierList.Add( data );
            // Dictionary.Add throws ArgumentException when a creature is named in two tiers, which
            // stops the load at that row.
            _unlockCreatures.Add(data.creature, data.stage_no);
        }
    }

    void LoadFrom( JSONObject obj )
    {
        id = (int)obj[ "id" ].n;
        title = obj[ "unlock_title" ].str;
        desc = obj[ "unlock_desc" ].str;
        stage_no = (int)obj[ "unlock_stage_no" ].n;
        creature = obj[ "creature" ].str;
    }

    public string Title {
        get {
            if( string.IsNullOrEmpty( _localizedTitle ) ) {
                _localizedTitle = LocalizationData.Get( title );
            }
            
            return _localizedTitle;
        }
    }

    public string Desc {
        get {
            if( string.IsNullOrEmpty( _localizedDesc ) ) {
                _localizedDesc = LocalizationData.Get( desc );
            }
            return _localizedDesc;
        }
    }

    public bool IsUnLocked(int currentStage) {
        if (stage_no <= currentStage) {
            return true;
        }

        return false;
    }
}
