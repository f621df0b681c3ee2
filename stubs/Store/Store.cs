// Stand-in for the platform store / billing SDK that ToyManager buys through: a product listing priced from the game's data and purchases that answer unpaid; only a test's own call (SetPaid) makes the next purchase paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Store
{
	public class StoreProduct
	{
		public string productId, title, description, price, currencyCode = "USD";
		public long priceMicros;
	}

	public class PurchaseResult
	{
		public string productId;
		public bool paid;
		/// <summary>The store's receipt for a paid purchase; null when unpaid.</summary>
		public string receipt;
	}

	public static class Billing
	{
		static string _paidReceipt;

		static Billing() { EngineLoop.OnReset += () => { _paidReceipt = null; }; }

		/// <summary>The store's listing of the products asked for, priced from the game's data (the "price" of
		/// item_packages' package or item_shop's name); a product without a price there is not listed.</summary>
		public static List<StoreProduct> QueryProducts(IEnumerable<string> productIds)
		{
			var rows = new List<JSONObject>();
			foreach (string table in new[] { "item_packages", "item_shop" })
				rows.AddRange(new JSONObject(Resources.Load<TextAsset>("Data/" + table).text)[table].list);
			var products = new List<StoreProduct>();
			foreach (string id in productIds)
			{
				JSONObject row = rows.Find(r => (r["package"] ?? r["name"]).str == id && r["price"] != null);
				if (row == null) continue;
				string price = row["price"].str;
				products.Add(new StoreProduct { productId = id, title = row["title"].str, description = string.Empty, price = price,
					priceMicros = (long)(decimal.Parse(price.TrimStart('$'), CultureInfo.InvariantCulture) * 1000000) });
			}
			return products;
		}

		/// <summary>For tests only (internal, visible to tests/): the next purchase is paid, with this receipt.</summary>
		internal static void SetPaid(string receipt) => _paidReceipt = receipt;

		/// <summary>Buys a product: unpaid (no receipt) unless a test called SetPaid.</summary>
		public static void Purchase(string productId, Action<PurchaseResult> callback)
		{
			var result = new PurchaseResult { productId = productId, paid = _paidReceipt != null, receipt = _paidReceipt };
			_paidReceipt = null;
			Debug.Log(string.Format("[Store] purchase {0}: {1}", productId, result.paid ? "paid" : "unpaid"));
			callback(result);
		}
	}
}
