/*
 * Scene-singleton facade over UnityPooler's GameObjectPool. The static calls return null or do
 * nothing when no instance exists in the scene. Init preloads each prefab in objectsToPreload with
 * the count at the same index of objectsToPreloadTimes, so that array needs at least as many
 * entries. Get(string) calls Resources.Load with the path on every request before asking the pool.
 */
using UnityEngine;
using UnityPooler;

/// <summary>
/// Name : SproutObjectPool
/// Desc : Implement GameObject Pool for speed up
///        Item prefeb need belong to sprout object pool
/// </summary>

public class SproutObjectPool : SceneSingleton<SproutObjectPool> {

    /// <summary>
    /// Indexes into objectsToPreload, so the inspector order must put those prefabs at positions 0
    /// and 1.
    /// </summary>
    public const int FLYING_GEM         = 0;
    public const int FLYING_HP          = 1;

    public GameObject[] objectsToPreload        = new GameObject[0];
    public bool hideObjectsInHierarchy          = false;
    public int[] objectsToPreloadTimes          = new int[0];

    public static GameObject Get(int type)
    {
        if (_instance == null)
            return null;

        return _instance.GetObj(type);
    }

    public static GameObject Get(string resourcePath)
    {
        if (_instance == null)
            return null;

        return _instance.GetObj( resourcePath);
    }

    public static void Release(GameObject pooledObj)
    {
        if (_instance == null)
            return;

        if (pooledObj != null)
        {
            _instance.ReleaseObj(pooledObj);
        }
    }

    public void Init()
    {
        for (int i = 0; i < objectsToPreload.Length; i++)
        {
            GameObjectPool.PopulatePool(objectsToPreload[i], objectsToPreloadTimes[i]);
        }
    }

    private GameObject GetObj(int type)
    {
        return GameObjectPool.Get(objectsToPreload[type]);
    }

    private GameObject GetObj(string resourcePath)
    {
        return GameObjectPool.Get(Resources.Load<GameObject>(resourcePath));
    }

    private void ReleaseObj(GameObject pooledObj)
    {
        GameObjectPool.Release(pooledObj);
    }
}
