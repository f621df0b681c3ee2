/*
 * Loads modifier definitions from the "modifiers" JSON array into a list that is searched by name.
 * Init must run before Get or GetAll can return anything.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ModifierData
{
    public int id;
    public string name;
    public string title;
    public string desc;
    public int variable;
    public string icon;

    static List<ModifierData> _modifierList = new List<ModifierData>();

    public ModifierData()
    {
    }

    public static ModifierData Get(string name)
    {
        // Returns the first modifier whose name equals the argument, or null if none does.
        return _modifierList.Find(x => x.name.Equals(name));
    }

    public static List<ModifierData> GetAll()
    {
        // Returns the live list, so a caller that changes it changes the shared store.
        return _modifierList;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["modifiers"].list) {
            var data = new ModifierData();
            data.LoadFrom(obj);

            _modifierList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;

        name = obj["name"].str;
        title = obj["title"].str;
        desc = obj["desc"].str;
        variable = (int)obj["variable"].n;
        icon = obj["icon"].str;
    }
}
