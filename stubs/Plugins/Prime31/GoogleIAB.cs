// Stand-in for Prime31 Google in-app billing: billing answers unpaid (purchases fail, inventory holds no purchase); only a test may approve a purchase.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class GooglePurchase
	{
		public string packageName, orderId, productId, purchaseToken;
		public override string ToString() { return string.Format("<GooglePurchase> productId: {0}, orderId: {1}", productId, orderId); }
	}

	public class GoogleSkuInfo
	{
		public string title, price, description, productId, priceCurrencyCode;
	}

	public static class GoogleIAB
	{
		const int BILLING_UNAVAILABLE = 3, ITEM_NOT_OWNED = 8;
		static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
		static readonly HashSet<string> approved = new HashSet<string>();
		static readonly List<GoogleSkuInfo> listed = new List<GoogleSkuInfo>();
		static bool initialized;

		// For tests only: the next purchase of this product succeeds (no store is reached).
		public static void ApprovePurchaseForTest(string productId) { approved.Add(productId); }

		// For tests only: the store lists this product (with its price) when the game asks for its products.
		public static void ListProductForTest(GoogleSkuInfo product) { listed.Add(product); }

		/// <summary>
		/// The public key is ignored. The Prime31 plugin hands it to the billing library to check
		/// purchase signatures, while purchases made here carry no signature.
		/// </summary>
		public static void init(string publicKey)
		{
			Debug.Log("GoogleIAB.init");
			initialized = true;
			GoogleIABManager.Queue(() => GoogleIABManager.billingSupportedEvent?.Invoke());
		}

		public static void queryInventory(string[] skus)
		{
			Debug.Log("GoogleIAB.queryInventory: " + string.Join(", ", skus));
			if (!initialized) { GoogleIABManager.Queue(() => GoogleIABManager.queryInventoryFailedEvent?.Invoke("Billing is not initialized")); return; }
			List<GooglePurchase> purchases = owned.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
			GoogleIABManager.Queue(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, listed.FindAll(p => Array.IndexOf(skus, p.productId) >= 0)));
		}

		public static void purchaseProduct(string sku) { purchaseProduct(sku, string.Empty); }

		public static void purchaseProduct(string sku, string developerPayload)
		{
			Debug.Log("GoogleIAB.purchaseProduct: " + sku);
			if (!initialized || !approved.Remove(sku))
			{
				GoogleIABManager.Queue(() => GoogleIABManager.purchaseFailedEvent?.Invoke("Billing unavailable: the purchase of " + sku + " was not paid", BILLING_UNAVAILABLE));
				return;
			}
			GooglePurchase p = new GooglePurchase { productId = sku, packageName = Application.identifier, orderId = "TEST." + Guid.NewGuid().ToString("N"), purchaseToken = Guid.NewGuid().ToString("N") };
			owned.Add(p);
			GoogleIABManager.Queue(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(p));
		}

		public static void consumeProduct(string sku)
		{
			Debug.Log("GoogleIAB.consumeProduct: " + sku);
			GooglePurchase p = owned.Find(x => x.productId == sku);
			if (p == null) { GoogleIABManager.Queue(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku + " (" + ITEM_NOT_OWNED + ")")); return; }
			owned.Remove(p);
			GoogleIABManager.Queue(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(p));
		}

		public static void consumeProducts(string[] skus) { foreach (string sku in skus) consumeProduct(sku); }
	}

	// Sends the billing answers as events on a later frame, as the store's answers arrive.
	public class GoogleIABManager : MonoBehaviour
	{
		public static Action billingSupportedEvent;
		public static Action<string> billingNotSupportedEvent;
		public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static Action<string> queryInventoryFailedEvent;
		public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static Action<GooglePurchase> purchaseSucceededEvent;
		public static Action<string, int> purchaseFailedEvent;
		public static Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static Action<string> consumePurchaseFailedEvent;

		static GoogleIABManager instance;
		static readonly Queue<Action> pending = new Queue<Action>();

		internal static void Queue(Action a)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GoogleIABManager>();
			}
			pending.Enqueue(a);
		}

		void Update()
		{
			for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
		}
	}
}
