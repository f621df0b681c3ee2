/*
 * Loads stage objectives from the "objectives" JSON array. It turns each objective's type and
 * variable strings into OBJECTIVE_TYPE and ITEM_TYPE values, plus an ItemDef color code for gem
 * objectives. Objectives are found by name through Get after Init has run.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ObjectiveData
{
    public int id;
    public string name;
    public string title;
    public string desc;
    public OBJECTIVE_TYPE type;
    public ITEM_TYPE variable;
    public int color;

    static List<ObjectiveData> _objectiveList = new List<ObjectiveData>();

    public ObjectiveData()
    {
    }

    public static ObjectiveData Get(string name)
    {
        // Returns the first objective with this name, or null.
        return _objectiveList.Find(x => x.name.Equals(name));
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        var objTextAsset = Resources.Load<TextAsset>(string.Format("Data/{0}", "objectives"));
        // When Resources cannot load Data/objectives, the method logs an error and returns before
        // adding any objective.
        if(objTextAsset == null) {
            Debug.LogError("Can not load objectives data");
            return;
        }

        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["objectives"].list) {
            var data = new ObjectiveData();
            data.LoadFrom(obj);

            _objectiveList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;

        name = obj["name"].str;
        title = obj["title"].str;
        desc = obj["desc"].str;
        string type_str = obj["type"].str;
        string variable_str = obj["variable"].str;

        // SEESAW is the default: any type string not matched below keeps it, and such objectives
        // leave variable and color at their defaults.
        type = OBJECTIVE_TYPE.SEESAW;
        // Gem objectives are the only ones that set color. The variable names a gem color, so
        // "green" becomes GEM_LIFE with COLOR_LIFE.
        if (type_str.Equals("gem")) {
            type = OBJECTIVE_TYPE.GEM;
            // An unlisted color leaves variable at the enum's zero value and color at 0.
            switch (variable_str) {
                case "green":
                    variable = ITEM_TYPE.GEM_LIFE;
                    color = ItemDef.COLOR_LIFE;
                    break;
                case "blue":
                    variable = ITEM_TYPE.GEM_WATER;
                    color = ItemDef.COLOR_WATER;
                    break;
                case "purple":
                    variable = ITEM_TYPE.GEM_WIND;
                    color = ItemDef.COLOR_WIND;
                    break;
                case "red":
                    variable = ITEM_TYPE.GEM_WARMTH;
                    color = ItemDef.COLOR_WARMTH;
                    break;
                case "orange":
                    variable = ITEM_TYPE.GEM_EARTH;
                    color = ItemDef.COLOR_EARTH;
                    break;
                case "yellow":
                    variable = ITEM_TYPE.GEM_SOLAR;
                    color = ItemDef.COLOR_SOLAR;
                    break;
            }
        } else if(type_str.Equals("block")) {
            type = OBJECTIVE_TYPE.BLOCK;
        } else if(type_str.Equals("obstacle")) {
            type = OBJECTIVE_TYPE.OBSTACLE;
            // Obstacle objectives set only variable, from the obstacle name, and color stays 0. An
            // unlisted name leaves variable at the enum's zero value.
            switch(variable_str) {
                case "fire":
                    variable = ITEM_TYPE.OBSTACLE_FIRE;
                    break;
                case "guard":
                    variable = ITEM_TYPE.OBSTACLE_GUARD;
                    break;
                case "cloud":
                    variable = ITEM_TYPE.OBSTACLE_CLOUD;
                    break;
                case "boulder":
                    variable = ITEM_TYPE.OBSTACLE_BOULDER;
                    break;
                case "freeze":
                    variable = ITEM_TYPE.OBSTACLE_FREEZE;
                    break;
                case "storm":
                    variable = ITEM_TYPE.OBSTACLE_STORM;
                    break;
                case "zap":
                    variable = ITEM_TYPE.OBSTACLE_STORM;
                    break;
                case "poison":
                    variable = ITEM_TYPE.OBSTACLE_POISON;
                    break;
                case "void":
                    variable = ITEM_TYPE.OBSTACLE_VOID;
                    break;
				case "cage":
					variable = ITEM_TYPE.OBSTACLE_CAGE;
					break;
            }
        } else if(type_str.Equals("score")) {
            // Score, damage, block and both power-gem types carry no variable.
            type = OBJECTIVE_TYPE.SCORE;
        } else if(type_str.Equals("damage")) {
            type = OBJECTIVE_TYPE.DAMAGE;
        } else if (type_str.Equals("powergem_sweep")) {
            type = OBJECTIVE_TYPE.POWERGEM_SWEEP;
        } else if (type_str.Equals("powergem_bomb")) {
            type = OBJECTIVE_TYPE.POWERGEM_BOMB;
        }
    }
}
