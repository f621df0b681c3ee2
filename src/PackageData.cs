/*
 * Loads purchasable item packages from the "item_packages" JSON array and decides which one, if
 * any, is on offer now. Packages are offered in file order, indexed by the user's BuyPackageNo.
 * Each offer runs for duration hours and is then hidden until duration plus cooltime hours have
 * passed since it was issued. The issue time is saved in SecurityPlayerPrefs and read back during
 * Init.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class PackageData
{
    static List<PackageData> _packageList = new List<PackageData>();

    /// <summary>
    /// The time the current package was last issued, compared against DateTime.UtcNow.
    /// </summary>
    public static DateTime LastIssueDate;
    /// <summary>
    /// The package on offer after the last Reload, or null when none is.
    /// </summary>
    public static PackageData Current = null;

    public int id;
    public string name;
    public string title;
    public string package;
    public string chest;
    public string creature;
    public int creature_count;
    public int gem_count;
    public int gold_count;
    public int duration;
    public int cooltime;
    public string price;

    string _localizedTitle = string.Empty;

    public PackageData()
    {
    }

    public static List<PackageData> GetAll()
    {
        return _packageList;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    public static void Reload()
    {
        // No package is offered before PvE stage 15.
        if(AccountManager.CurrentUser.PvEStageNo < 15) {
            Current = null;
            return;
        }
       
        // All packages issued
        if(AccountManager.CurrentUser.BuyPackageNo == _packageList.Count) {
            Current = null;
            return;
        }

        // BuyPackageNo indexes the package list, so here it must lie between 0 and Count-1; the
        // check above handles Count.
        Current = _packageList[AccountManager.CurrentUser.BuyPackageNo];
        // Example with duration 24 and cooltime 48, issued at time T: at T+10 the package stays
        // Current, at T+30 Current becomes null, and after T+72 it is issued again with a new
        // time.
        if(LastIssueDate.AddHours(Current.duration + Current.cooltime) < DateTime.UtcNow) {
            // cooldown 넘으면 이슈 한다.
            LastIssueDate = DateTime.UtcNow;
            SecurityPlayerPrefs.SetString("SPROUTS_PACKAGE_ISSUE_DATE", LastIssueDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
        } else {
            if(LastIssueDate.AddHours(Current.duration) < DateTime.UtcNow) {
                // 시간 지나면 삭제
                Current = null;
            }
        }
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach(var obj in jsonObjects["item_packages"].list) {
            var data = new PackageData();
            data.LoadFrom(obj);

            _packageList.Add(data);
        }

        // The saved date is written and parsed back with the invariant culture, so a change of the
        // device locale still reads it.
        string date = SecurityPlayerPrefs.GetString("SPROUTS_PACKAGE_ISSUE_DATE", string.Empty);
        if (!string.IsNullOrEmpty(date)) {
            LastIssueDate = DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture);
        } else {
            // With no saved date the issue time is 1970-01-01, so the first Reload at stage 15 or
            // above issues the package at once.
            LastIssueDate = DateTime.Parse("1970-01-01");
        }
    }

    void LoadFrom(JSONObject obj)
    {
        id = (int)obj["id"].n;

        name = obj["name"].str;
        title = obj["title"].str;
        package = obj["package"].str;
        chest = obj["chest"].str;
        creature = obj["creature"].str;
        creature_count = (int)obj["creature_count"].n;
        gem_count = (int)obj["gem_count"].n;
        gold_count = (int)obj["gold_count"].n;
        duration = (int)obj["duration"].n;
        cooltime = (int)obj["cooltime"].n;
        price = obj["price"].str;
    }

    public string Title {
        get {
            if (string.IsNullOrEmpty(_localizedTitle)) {
                _localizedTitle = LocalizationData.Get(title);
            }

            return _localizedTitle;
        }
    }
}
