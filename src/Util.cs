using System.Collections.Generic;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Fisher-Yates shuffle in place.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Removes every occurrence of c, e.g. ("1.2.3", '.') gives "123".
    /// </summary>
    public static string TrimMid(string str, char c)
    {
        return str.Replace(c.ToString(), string.Empty);
    }

    public static bool IsMobilePlatform()
    {
        return Application.isMobilePlatform;
    }

    /// <summary>
    /// Instantiates prefab under parent with the prefab's local transform, on the parent's layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform, false);
        go.layer = parent.layer;
        return go;
    }
}
