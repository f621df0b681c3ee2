// Stand-in for the publisher's NPA account/analytics SDK: a guest account id kept in its own file in the prefs folder; events log a line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NPA
{
	public class NPAccount
	{
		static NPAccount _instance;
		public static NPAccount Instance { get { return _instance ?? (_instance = new NPAccount()); } }

		static NPAccount() { EngineLoop.OnReset += () => _instance = null; }

		Dictionary<string, object> _mapFieldDefaults = new Dictionary<string, object>();

		/// <summary>The guest account id: generated on first use, then kept in the SDK's own file in the prefs folder (the game's PlayerPrefs don't hold it).</summary>
		public string GuestId
		{
			get
			{
				string path = System.IO.Path.Combine(PlayerPrefs.Folder, "npa_guest_id");
				if (System.IO.File.Exists(path)) return System.IO.File.ReadAllText(path);
				string id = System.Guid.NewGuid().ToString("N");
				System.IO.Directory.CreateDirectory(PlayerPrefs.Folder);
				System.IO.File.WriteAllText(path, id);
				return id;
			}
		}

		public Dictionary<string, object> GetMapFieldDefaultValues() { return new Dictionary<string, object>(_mapFieldDefaults); }

		public void SetMapFieldDefaultValues(Dictionary<string, object> values) { _mapFieldDefaults = new Dictionary<string, object>(values); }

		public string GetMapJsonClientMetadata()
		{
			return "{\"guest_id\":\"" + GuestId + "\",\"app_version\":\"" + Application.version + "\",\"os\":\"" + SystemInfo.operatingSystem.Replace("\"", "'") + "\"}";
		}

		public void ReportMapCustomEvent(string eventName, Dictionary<string, object> fields)
		{
			var all = new Dictionary<string, object>(_mapFieldDefaults);
			if (fields != null) foreach (var kv in fields) all[kv.Key] = kv.Value;
			System.Console.WriteLine("[NPA] " + eventName + " {" + string.Join(", ", all.Select(kv => kv.Key + "=" + kv.Value)) + "}");
		}
	}
}
