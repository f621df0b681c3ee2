/*
 * Maps text keys to English and Korean strings loaded from the "localizations" JSON array. Get
 * picks the column from the static language setting, and the other data classes' localized
 * properties read their text through it.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationData
{
    public static SystemLanguage language = SystemLanguage.English;

    public string key;
    public string english;
    public string korean;

    static Dictionary<string, LocalizationData> _localizations = new Dictionary<string, LocalizationData>();

    public LocalizationData()
    {
    }

    /// <summary>
    /// Only Korean selects the Korean column; every other language, including those GetLanguageName
    /// names, gets English. An unknown key comes back unchanged, so the raw key is shown instead of
    /// causing a failure.
    /// </summary>
    public static string Get(string key)
    {
        if(_localizations.ContainsKey(key)) {
            var data = _localizations[key];
            switch(language) {
                case SystemLanguage.Korean:
                    return data.korean;
                default:
                    return data.english;
            }
        }

        return key;
    }

    public static void Init(TextAsset textAsset)
    {
        LoadJson(textAsset);
    }

    /// <summary>
    /// Languages not listed here, English among them, map to "English".
    /// </summary>
    static string GetLanguageName(SystemLanguage selectedLang)
    {
        switch(selectedLang) {
            case SystemLanguage.Korean:
                return "Korean";
            case SystemLanguage.Japanese:
                return "Japanese";
            case SystemLanguage.ChineseSimplified:
                return "Chinese";
            case SystemLanguage.ChineseTraditional:
                return "Taiwanese";
            case SystemLanguage.Indonesian:
                return "Indonesian";
        }

        return "English";
    }

    static void LoadJson(TextAsset textAsset)
    {
        JSONObject jsonObjects = new JSONObject(textAsset.text);
        foreach (var obj in jsonObjects["localizations"].list) {
            var data = new LocalizationData();
            data.LoadFrom(obj);

            // Dictionary.Add throws on a repeated KEY, which stops the load at that row.
            _localizations.Add(data.key, data);
        }
    }

    void LoadFrom(JSONObject obj)
    {
        key = obj["KEY"].str;
        english = obj["English"].str;
        korean = obj["Korean"].str;
    }
}
