// Stand-in for the Fabric Answers analytics SDK: each event logs a line.
using System.Collections.Generic;
using System.Linq;

namespace Fabric.Answers
{
	/// <summary>
	/// Events only go to the console here, while Answers sends them to Fabric.
	/// </summary>
	public static class Answers
	{
		static string Attrs(Dictionary<string, object> a) { return a == null ? "" : " {" + string.Join(", ", a.Select(kv => kv.Key + "=" + kv.Value)) + "}"; }

		public static void LogLogin(string method = null, bool? success = null, Dictionary<string, object> customAttributes = null)
		{
			System.Console.WriteLine("[Answers] login " + method + " success=" + success + Attrs(customAttributes));
		}

		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			System.Console.WriteLine("[Answers] " + eventName + Attrs(customAttributes));
		}

		public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
		{
			System.Console.WriteLine("[Answers] purchase " + itemId + " " + itemName + " " + itemType + " " + price + " " + currency + " success=" + success + Attrs(customAttributes));
		}
	}
}
