/*
 * Loads shop items from the "item_shop" array of a JSON text asset into a static list that Get
 * searches by name. Get returns the first match or null. Nothing is found before Init runs, and
 * each Init call appends another copy of the rows.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shop items bought with gems. A chest item's name is also its ChestData name.
/// </summary>
public class ShopData
{
    static List<ShopData> _shopList = new List<ShopData>();

    public int id;
    public string name;
    public string title;
    public string icon;
    public int sale_price;
    public int quantity;

    public static ShopData Get(string name)
    {
        return _shopList.Find(x => x.name.Equals(name));
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["item_shop"].list) {
            var data = new ShopData();
            data.LoadFrom(obj);

            _shopList.Add(data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;
        name = obj["name"].str;
        title = obj["title"].str;
        icon = obj["icon"].str;
        // sale_price and quantity come through an int cast, which drops any fraction.
        sale_price = (int)obj["sale_price"].n;
        quantity = (int)obj["quantity"].n;
    }
}
