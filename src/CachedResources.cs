using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Resources.Load remembered per path and type, so repeated sprite lookups load once.
/// </summary>
public static class CachedResources
{
    static Dictionary<string, Object> _cache = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object
    {
        string key = typeof(T).FullName + ":" + path;
        Object cached;
        if (_cache.TryGetValue(key, out cached) && cached != null)
            return (T)cached;

        T asset = Resources.Load<T>(path);
        if (asset != null)
            _cache[key] = asset;
        return asset;
    }
}
