// Stand-in for the UnityPooler plug-in: a small pool of inactive prefab clones, reused by Get and kept by Release.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPooler
{
	/// <summary>Marks a pooled clone with the prefab it came from.</summary>
	public class PoolableGameObject : MonoBehaviour
	{
		public GameObject prefab;

		/// <summary>Releases every clone in use back to its pool.</summary>
		public static void ReleaseSceneAll()
		{
			foreach (var go in new List<GameObject>(GameObjectPool.inUse))
				GameObjectPool.Release(go);
		}
	}

	public static class GameObjectPool
	{
		static readonly Dictionary<GameObject, Stack<GameObject>> free = new Dictionary<GameObject, Stack<GameObject>>();
		internal static readonly HashSet<GameObject> inUse = new HashSet<GameObject>();

		static GameObjectPool() { EngineLoop.OnReset += () => { free.Clear(); inUse.Clear(); }; }

		static GameObject Create(GameObject prefab)
		{
			GameObject go = Object.Instantiate(prefab);
			go.AddComponent<PoolableGameObject>().prefab = prefab;
			return go;
		}

		public static void PopulatePool(GameObject prefab, int count)
		{
			if (!free.TryGetValue(prefab, out var stack)) free[prefab] = stack = new Stack<GameObject>();
			for (int i = 0; i < count; i++)
			{
				GameObject go = Create(prefab);
				go.SetActive(false);
				stack.Push(go);
			}
		}

		public static GameObject Get(GameObject prefab)
		{
			GameObject go = null;
			if (free.TryGetValue(prefab, out var stack))
				while (go == null && stack.Count > 0) go = stack.Pop();
			if (go == null) go = Create(prefab);
			inUse.Add(go);
			go.SetActive(true);
			return go;
		}

		/// <summary>Deactivates a pooled clone and keeps it for the next Get; an object not from the pool is destroyed.</summary>
		public static void Release(GameObject go)
		{
			inUse.Remove(go);
			if (go == null) return;
			var poolable = go.GetComponent<PoolableGameObject>();
			if (poolable == null) { Object.Destroy(go); return; }
			go.SetActive(false);
			if (!free.TryGetValue(poolable.prefab, out var stack)) free[poolable.prefab] = stack = new Stack<GameObject>();
			if (!stack.Contains(go)) stack.Push(go);
		}
	}
}
