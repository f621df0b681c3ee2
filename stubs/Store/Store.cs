// Stand-in for the platform store / billing SDK that ToyManager buys through: a product catalogue and purchases that answer unpaid; only a test's own call (SetPaid) makes the next purchase paid.
using System;
using System.Collections.Generic;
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
		static readonly List<StoreProduct> _products = new List<StoreProduct>();
		static string _paidReceipt;

		static Billing() { EngineLoop.OnReset += () => { _products.Clear(); _paidReceipt = null; }; }

		/// <summary>The products the store lists for this app (none unless a test adds some).</summary>
		public static IReadOnlyList<StoreProduct> Products => _products;

		public static void AddProduct(StoreProduct product) => _products.Add(product);

		/// <summary>For tests only: the next purchase is paid, with this receipt.</summary>
		public static void SetPaid(string receipt) => _paidReceipt = receipt;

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
