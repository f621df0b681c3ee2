// Stand-in for the AssetBundle manager plug-in: the "data" bundle's text assets are fetched over HTTP as <source><bundle>/<asset>.json.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>An operation the engine's coroutines run: MoveNext is true while not done.</summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }
		public abstract bool IsDone();
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		/// <summary>
		/// Done at once and loads no manifest, unlike the plug-in, which downloads the manifest
		/// first.
		/// </summary>
		public override bool IsDone() { return true; }
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly Task<string> _request;
		readonly Type _type;
		readonly string _name;
		UnityEngine.Object _asset;

		internal AssetBundleLoadAssetOperation(Task<string> request, Type type, string name) { _request = request; _type = type; _name = name; }

		public override bool IsDone() { return _request.IsCompleted; }

		public T GetAsset<T>() where T : UnityEngine.Object
		{
			if (!_request.IsCompleted || _request.IsFaulted || _request.Result == null) return null;
			// Only a TextAsset is built, so any other type gives null here, where the plug-in
			// returns the loaded asset.
			if (_asset == null && _type == typeof(TextAsset)) _asset = new TextAsset(_request.Result) { name = _name };
			return _asset as T;
		}
	}

	public static class AssetBundleManager
	{
		static readonly HttpClient http = new HttpClient();
		static string _baseUrl;

		public static void SetSourceAssetBundleURL(string url)
		{
			_baseUrl = url;
		}

		public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			string url = _baseUrl + assetBundleName + "/" + Uri.EscapeDataString(assetName) + ".json";
			return new AssetBundleLoadAssetOperation(Fetch(url), type, assetName);
		}

		static async Task<string> Fetch(string url)
		{
			try
			{
				using (var res = await http.GetAsync(url).ConfigureAwait(false))
				{
					if (!res.IsSuccessStatusCode) { Debug.LogError("AssetBundle: " + url + " answered " + (int)res.StatusCode); return null; }
					return await res.Content.ReadAsStringAsync().ConfigureAwait(false);
				}
			}
			catch (Exception e) { Debug.LogError("AssetBundle: " + url + " failed: " + e.Message); return null; }
		}
	}
}
