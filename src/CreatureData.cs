/*
 * Holds creature definitions parsed from the "creatures" array of a JSON text asset and indexes
 * them three ways: a flat list searched by id, a map from each name to every entry with that name,
 * and a list of names offered for random picks. Init must run before any lookup, because every
 * static query reads the collections that LoadJson fills, and each Init call appends to them
 * rather than replacing them. Instances expose a localized title and description through
 * LocalizationData, cached on first read, and a charge color chosen from the type string.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CreatureData
{
    public const int INVALID_ID = -1;

    static List<CreatureData> _creatureList = new List<CreatureData>();
    /// <summary>
    /// Maps a name to all entries sharing that name, in file order; Get(name, lv) searches within
    /// one of these lists.
    /// </summary>
    static Dictionary<string, List<CreatureData>> _creatureMaps = new Dictionary<string, List<CreatureData>>();
    /// <summary>
    /// Names eligible for random picks; filled only from the first entry seen for each name.
    /// </summary>
    static List<string> _creatureNames = new List<string>();

    public int id;
    public string name;
    public string title;
    public string desc;
    public int level;
    public int rarity;
    public string type;
    public string archetype;
    public int attack;
    public int attack_layout;
    public int defense;
    public string active;
    public string passive;
    public string icon;
    public string coin;
    public string model;
    public string model2d;

    string _localizedTitle = string.Empty;
    string _localizedDesc = string.Empty;

    public CreatureData()
    {
    }

    public static CreatureData Get(int creatureId)
    {
        // Linear search that returns null when no entry has the id.
        return _creatureList.Find(x => x.id == creatureId);
    }

    public static CreatureData Get(string name, int lv)
    {
        // An unknown name falls back to the creature_llama entries, and if that key is also absent
        // the indexer throws KeyNotFoundException. In both cases the result is null when no entry
        // has level lv.
        if( _creatureMaps.ContainsKey( name ) ) {
            return _creatureMaps[ name ].Find(x => x.level == lv);
        }
        return _creatureMaps[ "creature_llama" ].Find(x => x.level == lv);
    }

    public static List<string> GetAllNames()
    {
        // Returns the live list, not a copy; CreatureUnlockData copies it before removing names.
        return _creatureNames;
    }

    public static string GetRandom()
    {
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count-1
        // can be drawn. With no names, index 0 is out of range and the call throws.
        return _creatureNames[ UnityEngine.Random.Range( 0, _creatureNames.Count ) ];
    }

    public static string RandomTexture {
        get {
            return "Prefabs/Creatures/Coins/avatar_coin_question"; 
        }
    }

    public static List<CreatureData> GetAll()
    {
        return _creatureList;
    }

    public static void Init( TextAsset textAsset )
    {
        LoadJson( textAsset );
    }

    static void LoadJson( TextAsset textAsset )
    {
        JSONObject jsonObjects = new JSONObject( textAsset.text );
        foreach( var obj in jsonObjects[ "creatures" ].list ) {
            var data = new CreatureData();
            data.LoadFrom( obj );

            _creatureList.Add( data );
            // The id test is made only on the first entry for a name. If a name first appears with
            // id 99 and later with id 150, it is never added to the random-pick names.
            if( !_creatureMaps.ContainsKey( data.name ) ) {
                var new_list = new List<CreatureData>();
                new_list.Add( data );

                _creatureMaps.Add( data.name, new_list );

                if( data.id >= 100 ) {
                    _creatureNames.Add( data.name );
                }
            } else {
                _creatureMaps[ data.name ].Add( data );
            }
        }
    }

    void LoadFrom( JSONObject obj )
    {
        id = (int)obj[ "id" ].n;

        name = obj[ "name" ].str;
        title = obj[ "title" ].str;
        desc = obj[ "desc" ].str;
        level = (int)obj[ "level" ].n;
        rarity = (int)obj[ "rarity" ].n;
        type = obj[ "type" ].str;
        archetype = obj[ "archetype" ].str;
        attack = (int)obj[ "attack" ].n;
        this.attack_layout = (int)obj[ "attack_layout" ].n;
        defense = (int)obj[ "defense" ].n;
        active = obj[ "active" ].str;  //string
        passive = obj[ "passive" ].str;    //string
        icon = obj[ "icon" ].str;
        this.coin = obj[ "coin" ].str;
        this.model = obj[ "model" ].str;
        this.model2d = obj[ "2d_model" ].str;
    }

    public string Title {
        get {
            // The cache counts as empty while the lookup result is empty, so an empty localized
            // string is looked up again on every read.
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

    public Color ChargeColor {
        get {
            // Unlisted type strings, and a null type, fall through to white.
            switch(type) {
                case "wind":
                    return PowerUpItem.COLOR_WIND;
                case "life":
                    return PowerUpItem.COLOR_LIFE;
                case "warmth":
                    return PowerUpItem.COLOR_WARMTH;
                case "solar":
                    return PowerUpItem.COLOR_SOLAR;
                case "water":
                    return PowerUpItem.COLOR_WATER;
                case "earth":
                    return PowerUpItem.COLOR_EARTH;
            }

            return Color.white;
        }
    }

    public string RandomCoin {
        get { return "Prefabs/Creatures/Coins/avatar_coin_question"; }
    }
}
