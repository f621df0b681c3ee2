using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign stages and qualifier rounds ("pve"), with the A/B copy ("pve_abtest") that
/// Configure.isBTest selects. stage_no is unique across all rows.
/// </summary>
public class PvEData
{
    /// <summary>
    /// The first stage once Init has run.
    /// </summary>
    public static PvEData Current = null;
    static List<PvEData> _pveList = new List<PvEData>();
    static List<PvEData> _pveListB = new List<PvEData>();

    public int id;
    public string name;
    public int stage_no;
    public string title;
    public string desc;
    public LIMIT_TYPE limit_type;
    /// <summary>
    /// Moves for a TURN stage, seconds for a TIME stage.
    /// </summary>
    public int limit;
    public List<ITEM_TYPE> removeGems = new List<ITEM_TYPE>();
    public List<PvEObjective> objectives = new List<PvEObjective>();
    public List<PvEReward> item_rewards = new List<PvEReward>();
    public AiData aiData;
    public List<UserCreature> oppCreatures = new List<UserCreature>();
    /// <summary>
    /// The fixed team used when player_loadout is false.
    /// </summary>
    public List<UserCreature> localCreatures = new List<UserCreature>();
    public bool player_loadout;
    /// <summary>
    /// A tutorial stage's fixed board, top row first (PlayStage.SetRow letters; a lower-case letter's gem
    /// holds the stage's obstacle); empty for a random board.
    /// </summary>
    public List<string> rows = new List<string>();

    string _localizedTitle = string.Empty;

    static List<PvEData> Stages {
        get { return Configure.Instance.isBTest ? _pveListB : _pveList; }
    }

    public static PvEData Get(string name)
    {
        return Stages.Find(x => x.name.Equals(name));
    }

    public static PvEData GetStage(int stageNo)
    {
        return Stages.Find(x => x.stage_no == stageNo);
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset, "pve", _pveList);
        Current = _pveList[0];
    }

    public static void InitB(TextAsset textAsset)
    {
        LoadJson(textAsset, "pve_abtest", _pveListB);
    }

    static void LoadJson(TextAsset textAsset, string rootKey, List<PvEData> list)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects[rootKey].list) {
            var data = new PvEData();
            data.LoadFrom(obj);

            list.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        name = obj["name"].str;
        stage_no = (int)obj["stage_no"].n;
        title = obj["title"].str;
        desc = obj["desc"].str;
        switch (obj["limit_type"].str) {
            case "turn":
                limit_type = LIMIT_TYPE.TURN;
                break;
            case "time":
                limit_type = LIMIT_TYPE.TIME;
                break;
            default:
                limit_type = LIMIT_TYPE.NONE;
                break;
        }
        limit = (int)obj["limit"].n;

        foreach (var gem in obj["remove_gems"].list) {
            removeGems.Add(Configure.DataToItemType(gem.str));
        }
        for (int i = 0; i < obj["objectives"].list.Count; i++) {
            var objective = new PvEObjective();
            objective.objective = ObjectiveData.Get(obj["objectives"][i].str);
            objective.count = (int)obj["objective_counts"][i].n;
            objectives.Add(objective);
        }
        for (int i = 0; i < obj["rewards"].list.Count; i++) {
            var reward = new PvEReward();
            reward.creature = obj["rewards"][i].str;
            reward.count = (int)obj["reward_counts"][i].n;
            item_rewards.Add(reward);
        }

        aiData = AiData.Get(obj["ai"].str);
        for (int i = 0; i < obj["opp_creatures"].list.Count; i++) {
            oppCreatures.Add(new UserCreature(obj["opp_creatures"][i].str, 0, (int)obj["opp_levels"][i].n));
        }
        for (int i = 0; i < obj["local_creatures"].list.Count; i++) {
            localCreatures.Add(new UserCreature(obj["local_creatures"][i].str, 0, (int)obj["local_levels"][i].n));
        }
        player_loadout = obj["player_loadout"].b;
        if (obj["rows"] != null)
            foreach (var row in obj["rows"].list)
                rows.Add(row.str);
    }

    public string Title {
        get {
            if (string.IsNullOrEmpty(_localizedTitle)) {
                _localizedTitle = LocalizationData.Get(title);
            }
            return _localizedTitle;
        }
    }

    bool HasObjective(OBJECTIVE_TYPE type)
    {
        return objectives.Exists(x => x.objective.type == type);
    }

    /// <summary>
    /// A boss duel: a SEESAW or BATTLE objective; the boss is oppCreatures[0].
    /// </summary>
    public bool IsBossPvE()
    {
        return HasObjective(OBJECTIVE_TYPE.SEESAW) || HasObjective(OBJECTIVE_TYPE.BATTLE);
    }

    public bool IsDamagePvE()
    {
        return HasObjective(OBJECTIVE_TYPE.DAMAGE);
    }

    /// <summary>
    /// The blob monster is the target of a DAMAGE stage.
    /// </summary>
    public bool HasBlobMonster()
    {
        return IsDamagePvE();
    }

    public bool IsBlockPvE()
    {
        return HasObjective(OBJECTIVE_TYPE.BLOCK);
    }
}
