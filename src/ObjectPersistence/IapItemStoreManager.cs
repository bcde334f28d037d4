/*
 * Loads the in-app purchase catalog from one XML document into per-kind item stores, then runs the
 * Google billing flow to sync prices, restore owned items and buy new ones. Control moves through
 * static billing events. GetIAPs or RestorePurchases start billing, BillingSupported requests
 * product data, and QueryInventorySucceeded fills in names and prices, restores unconsumed items
 * and consumes the rest. A purchase starts in TriggerPurchaseIAP, is consumed in
 * PurchaseSucceeded, and is granted, logged and receipt-checked in ConsumePurchaseSucceeded. The
 * pending item, both result callbacks and the synced flag are instance fields shared by these
 * handlers, so a second call before the first finishes replaces the stored item or callback.
 */
using Prime31;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;
using CYVERA.Analytics;

namespace ObjectPersistence
{
	/// <summary>
	/// CreateItemStores passes the same XML string to every store, and this class reads only the
	/// SeasonPasses array of it, each Pass element becoming one SeasonPassItem.
	/// </summary>
	[XmlRoot("InAppPurchases")]
	[Serializable]
	public class SeasonPassItemStore
	{
		[XmlArray("SeasonPasses")]
		[XmlArrayItem("Pass")]
		public List<SeasonPassItem> PassItems = new List<SeasonPassItem>();

		/// <summary>
		/// Matches on both season and pass type, comparing PassType with the enum member's name as
		/// text, so a Pass whose type in the XML differs in case or spelling is never found.
		/// Returns null when nothing matches.
		/// </summary>
		public SeasonPassItem GetPassItemByTypeAndId(int seasonId, SeasonPassItem.SeasonIAPType iapType)
		{
			return PassItems.FirstOrDefault(pass => pass.SeasonId == seasonId && pass.PassType == iapType.ToString());
		}

		/// <summary>
		/// Builds a new XmlSerializer on each call and deserialises the whole document. Malformed
		/// XML, or a root other than InAppPurchases, makes the serializer throw an
		/// InvalidOperationException.
		/// </summary>
		public static SeasonPassItemStore LoadFromXml(string xmlStr)
		{
			StringReader stringReader = new StringReader(xmlStr);
			XmlSerializer serializer = new XmlSerializer(typeof(SeasonPassItemStore));
			SeasonPassItemStore store = (SeasonPassItemStore)serializer.Deserialize(stringReader);
			return store;
		}
	}

	public class IapItemStoreManager
	{


		#region static references
		/// <summary>
		/// The doubler IDs mark purchases that PurchaseSucceeded leaves unconsumed, and
		/// DoubleDoublerProductId also selects the restore branch in QueryInventorySucceeded.
		/// </summary>
		public static readonly string SingleTicketProductId = "single_ticket";
		public static readonly string TicketPackProductId = "hb_derby_ticket_pack";
		public static readonly string TicketDoublerProductId = "hb_derby_tickets_doubler";
		public static readonly string DoubleDoublerProductId = "hb_derby_double_doubler";
		/// <summary>
		/// Used case-insensitively in QueryInventorySucceeded to strip matching parenthesised text
		/// from store titles.
		/// </summary>
		public static readonly string RegExCutOutAppName = @"\(([^)]+[(home)+(derby)+]+)\)";	// whatever within 2 () with "home" and "derby"
		#endregion


		public CoinItemStore CoinIAPs { get; private set; }
		public MLBuckItemStore MLBuckIAPs { get; private set; }
		public TicketMultiplierItemStore TicketMultiplierIAPs { get; private set; }
		public StadiumItemStore StadiumIAPs { get; private set; }
		public BundleItemStore BundleIAPs { get; private set; }
		public SeasonPassItemStore SeasonPassIAPs { get; private set; }
		/// <summary>
		/// Becomes true after a successful inventory query; from then on GetIAPs answers at once
		/// without touching billing.
		/// </summary>
		public bool IapsSynced { get { return iapsSynced; } }

		#region private members
		/// <summary>
		/// Stays -1 until a version attribute has been parsed from XML.
		/// </summary>
		private int m_version = -1;
		/// <summary>
		/// Every known product keyed by ID, built from the coin, MLBuck, stadium, bundle and
		/// season-pass stores; ticket multiplier items are not included. Its keys are the product
		/// list sent to the server and the filter for incoming SKU data.
		/// </summary>
		private Dictionary<string, IIapItem> iapItems;
		private string iapXmlFile;
		private bool iapsSynced = false;
		/// <summary>
		/// The item of the purchase in progress. It is cleared after a completed or failed
		/// purchase, and looked up by product ID when a consume succeeds without one.
		/// </summary>
		private IIapItem itemToPurchase = null;
		private string lastTransactionId;
		/// <summary>
		/// Receives the result of a sync or restore, and is replaced by each GetIAPs call that has
		/// to sync.
		/// </summary>
		private Action<bool> onIapsReadyCallback = null;
		/// <summary>
		/// Receives the result of the purchase started by TriggerPurchaseIAP, and is cleared once
		/// it has been called.
		/// </summary>
		private Action<bool> onPurchaseCompleteCallback = null;
		/// <summary>
		/// When true, OnIapPurchaseCompleted grants the item but skips the sound, callback, popup
		/// and state reset.
		/// </summary>
		private bool isRestoring = false;
		#endregion

		public IapItemStoreManager(TextAsset inAppPurchaseXml)
		{
			iapXmlFile = ContentManagementSystem.CMS.GetDataPath("InAppPurchases.xml");
			// The stores must exist before InitDefaultValues, which reads their item lists to fill
			// iapItems.
			CreateItemStores(inAppPurchaseXml.text);
			InitDefaultValues();
			RegisterIapCallbacks();
		}

		private void CreateItemStores(string inAppPurchaseXml)
		{
			// Reads the root's version attribute before any store is replaced. A missing root or
			// attribute throws a NullReferenceException, and a non-numeric value throws a
			// FormatException.
			XDocument xmlDoc = XDocument.Parse(inAppPurchaseXml);
			m_version = Convert.ToInt32(xmlDoc.Element("InAppPurchases").Attribute("version").Value);


			// Each store deserialises the whole document and takes its own section, so all six
			// share one XML string.
			CoinIAPs = CoinItemStore.LoadFromXml(inAppPurchaseXml);
			MLBuckIAPs = MLBuckItemStore.LoadFromXml(inAppPurchaseXml);
			TicketMultiplierIAPs = TicketMultiplierItemStore.LoadFromXml(inAppPurchaseXml);
			StadiumIAPs = StadiumItemStore.LoadFromXml(inAppPurchaseXml);
			BundleIAPs = BundleItemStore.LoadFromXml(inAppPurchaseXml);
			SeasonPassIAPs = SeasonPassItemStore.LoadFromXml(inAppPurchaseXml);
		}

		/// <summary>
		/// Rebuilds every store and the product map from new XML, then starts an inventory sync so
		/// the new items get store data. m_version ends as the version read from this XML.
		/// </summary>
		public void UpdateFromXml(string xml, int version, bool saveToDisk)
		{
			XDocument xmlDoc = XDocument.Parse(xml);
			int xmlVersion = Convert.ToInt32(xmlDoc.Element("InAppPurchases").Attribute("version").Value);

			CreateItemStores(xml);
			InitDefaultValues();

			// sync at the start, in case someone got into the IAPs without ever connecting this session
			DatabaseManager.IAPManager.GetIAPs(OnIapsReadyCallback, false, false);

			m_version = xmlVersion;
		}

		private void OnIapsReadyCallback(bool success)
		{
			if (!success)
			{

				return;
			}
		}


		/// <summary>
		/// Dictionary.Add throws ArgumentException if a product ID appears twice, whether within
		/// one store or across stores, so IDs must be unique across the whole document. The map is
		/// rebuilt from scratch, so items dropped from the XML disappear from it.
		/// </summary>
		private void InitDefaultValues()
		{
			iapItems = new Dictionary<string, IIapItem>();
			foreach (CoinItem c in CoinIAPs.CoinItems)
			{
				iapItems.Add(c.ProductID, c);
			}
			foreach (MLBuckItem m in MLBuckIAPs.MLBuckItems)
			{
				iapItems.Add(m.ProductID, m);
			}
			foreach (StadiumItem s in StadiumIAPs.StadiumItems)
			{
				iapItems.Add(s.ProductID, s);
			}
			foreach (BundleItem b in BundleIAPs.BundleItems)
			{
				iapItems.Add(b.ProductID, b);
			}
			foreach (SeasonPassItem sp in SeasonPassIAPs.PassItems)
			{
				iapItems.Add(sp.ProductID, sp);
			}
		}

		private void RegisterIapCallbacks()
		{

			GoogleIABManager.billingSupportedEvent += BillingSupported;
			GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;		// To get inventory items and prices
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
			GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceeded;     // When purchase complete
			GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailed;

		}

		/// <summary>
		/// When already synced, the callback fires synchronously with true. Otherwise it is stored
		/// and answered later by the billing handlers, or at once with false when there is no
		/// connection.
		/// </summary>
		public void GetIAPs(Action<bool> onIapsReadyCallback, bool showPopup = true, bool showCancelButton = false)
		{
			if (iapsSynced)
			{
				if (onIapsReadyCallback != null)
				{
					onIapsReadyCallback(true);
				}
			}
			else
			{
				this.onIapsReadyCallback = onIapsReadyCallback;
				isRestoring = false;
				SyncIAPs(showPopup, showCancelButton);
			}
		}

		/// <summary>
		/// Without internet the stored callback gets false and billing is never started. Otherwise
		/// the outcome of init arrives through the billing events registered in
		/// RegisterIapCallbacks.
		/// </summary>
		private void SyncIAPs(bool showPopup = true, bool showCancelButton = false)
		{
			if (!DerbyNetwork.Instance.HasInternetConnection())
			{
				if (onIapsReadyCallback != null)
				{
					onIapsReadyCallback(false);
				}
				return;
			}

			if (showPopup)
			{
				// The handler given here closes the label, shows error 10010, and reports false
				// through onIapsReadyCallback once the player dismisses the popup.
				PopupFactory.CreateLabelPopup("Connecting to in-app purchase server...", 30f, string.Empty, str =>
				{
					PopupFactory.CloseAllLabelPopups();
					ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10010), PopupButtons.OK);
					popup.GetResult(result =>
					{
						popup.Close();
						if (onIapsReadyCallback != null)
						{
							onIapsReadyCallback(false);
						}
					});
					CurrencyBar.Instance.HideBacking();
					CurrencyBar.Instance.EnableAllButtons();
				}, showCancelButton);
			}
			GoogleIAB.init(DerbyNetwork.GetIABKey());
		}

		/// <summary>
		/// Stores the callback, then syncs. When inventory is already synced, the callback receives
		/// true at once and no new restore query is made.
		/// </summary>
		public void RestorePurchases(Action<bool> onRestoreCompleteCallback)
		{
			this.onIapsReadyCallback = onRestoreCompleteCallback;
			this.GetIAPs(onRestoreCompleteCallback, true);
		}

		/// <summary>
		/// Records the item and callback that later billing events will use; the grant itself
		/// happens only in ConsumePurchaseSucceeded.
		/// </summary>
		public void TriggerPurchaseIAP(IIapItem iapItem, Action<bool> onPurchaseCompleteCallback = null)
		{
			this.onPurchaseCompleteCallback = onPurchaseCompleteCallback;
			itemToPurchase = iapItem;
			isRestoring = false;

			PopupFactory.CreateLabelPopup("Connecting to in-app purchase server...", DerbyNetwork.IAP_TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError(10010), null, false);

			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				PopupFactory.CreateLabelPopup("Connecting to in-app purchase server...", DerbyNetwork.IAP_TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError(10010), null, true);

				// Logged before the store is contacted, using the price last copied from SKU data.
				AnalyticsManager.LogIAP(EventNames.IAP_Initiated, itemToPurchase.ProductID, itemToPurchase.RealDollarCost);

				GoogleIAB.purchaseProduct(itemToPurchase.ProductID);
			}
			else
			{
				// Offline, no billing call is made and onPurchaseCompleteCallback is not invoked
				// for this attempt.
				ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error", new Vector2(200f, 200f), PopupButtons.OK);
				popup.GetResult(result =>
				{
					popup.Close();
				});
			}
		}

		/// <summary>
		/// Applies the reward for itemToPurchase to the active user and saves. Coins and SeltaLor
		/// rise by CeilToInt of amount times multiplier, so 333 coins at 1.5 gives 499.5, stored as
		/// 500. Stadiums are restored by ID, while bundles and season passes change nothing here.
		/// </summary>
		private void Purchase()
		{
			if (itemToPurchase is CoinItem)
			{
				CoinItem coinItem = itemToPurchase as CoinItem;
				DatabaseManager.ActiveUser.Coins = DatabaseManager.ActiveUser.Coins + Mathf.CeilToInt(coinItem.CoinAmount * coinItem.Multiplier);
				DatabaseManager.ActiveUser.SendFirstCoinPurchaseEvent = true;
			}
			else if (itemToPurchase is MLBuckItem)
			{
				MLBuckItem mlBuckItem = itemToPurchase as MLBuckItem;
				DatabaseManager.ActiveUser.SeltaLor = DatabaseManager.ActiveUser.SeltaLor + Mathf.CeilToInt(mlBuckItem.MLBuckAmount * mlBuckItem.Multiplier);
				DatabaseManager.ActiveUser.SendFirstMLBuckPurchaseEvent = true;
			}
			else if (itemToPurchase is StadiumItem)
			{
				StadiumItem stadiumIAP = itemToPurchase as StadiumItem;
				DatabaseManager.ActiveUser.RestoreStadium(stadiumIAP.StadiumID);

				//save user datadabase to disk since we are restoring a purchase right away
				DatabaseManager.UserDb.SaveList();
			}
			else if (itemToPurchase is BundleItem)
			{
				//handled in IAPBundleManager
			}

			DatabaseManager.UserDb.SaveList();

			// Tracker data is pushed only when online, but the local save above happens either
			// way.
			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				DerbyNetwork.Instance.UpdateUserTrackerData();
			}
		}

		/// <summary>
		/// Purchase reads itemToPurchase and the popup text needs its Name, so both must run before
		/// the fields are cleared at the end.
		/// </summary>
		private void OnIapPurchaseCompleted()
		{
			Purchase();

			if (isRestoring)
			{
				// currently we don't want popups for restore purchases they can get annoying...
				return;
			}

			AudioController.Play("UI_CashRegister");
			PopupFactory.CloseAllLabelPopups();

			if (onPurchaseCompleteCallback != null)
			{
				onPurchaseCompleteCallback(true);
			}

			ModalPopup popup = PopupFactory.CreateModalPopup(string.Format("{0} purchased!", itemToPurchase.Name), PopupButtons.OK);
			popup.GetResult(result =>
			{
				popup.Close();
			});

			// Clearing the pending item ends this purchase, so a later consume event with no
			// purchase looks its item up by product ID.
			onPurchaseCompleteCallback = null;
			itemToPurchase = null;
			lastTransactionId = string.Empty;
		}

		private void OnIapPurchaseFailed()
		{
			PopupFactory.CloseAllLabelPopups();

			if (onPurchaseCompleteCallback != null)
			{
				onPurchaseCompleteCallback(false);
			}
			onPurchaseCompleteCallback = null;
			itemToPurchase = null;
		}

		/// <summary>
		/// Searches coins, MLBucks, stadiums, bundles and season passes in that order and returns
		/// the first match. Ticket multiplier items are never found, and an unknown ID logs an
		/// error and returns null.
		/// </summary>
		private IIapItem GetItemByProductId(string productId)
		{
			IIapItem item = null;
			if (CoinIAPs.CoinItems.Find(iap => iap.ProductID == productId) != null)
			{
				item = CoinIAPs.CoinItems.Find(iap => iap.ProductID == productId);
			}
			else if (MLBuckIAPs.MLBuckItems.Find(iap => iap.ProductID == productId) != null)
			{
				item = MLBuckIAPs.MLBuckItems.Find(iap => iap.ProductID == productId);
			}
			else if (StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == productId) != null)
			{
				item = StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == productId);
			}
			else if (BundleIAPs.BundleItems.Find(iap => iap.ProductID == productId) != null)
			{
				item = BundleIAPs.BundleItems.Find(iap => iap.ProductID == productId);
			}
			else if (SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == productId) != null)
			{
				item = SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == productId);
			}

			if (item == null)
			{
				Debug.LogError("Invalid product ID: " + productId);
			}
			return item;
		}

		private void BillingSupported()
		{
			Debug.Log("billingSupported, retrieving IAPs");
			// Requests server data for every product ID in iapItems.
			DerbyNetwork.Instance.GetInAppPurchases(iapItems.Keys.ToList());
		}

		private void BillingNotSupported(string message)
		{

            Debug.Log("billingNotSupported message = " + message);
			PopupFactory.CloseAllLabelPopups();

			if (onIapsReadyCallback != null)
			{
				onIapsReadyCallback(false);
			}

			ModalPopup popup = PopupFactory.CreateModalPopup("Billing not supported: " + message, "Failure", new Vector2(200f, 200f), PopupButtons.OK);

			AudioController.Play("UI_Error");

			popup.GetResult(result =>
			{
				popup.Close();
			});
		}

		/// <summary>
		/// First pass copies store data onto known items. A SKU is ignored if its ID is not in
		/// iapItems or its description starts with "-1", so such items keep their earlier values.
		/// The price string is parsed as currency under the current culture, so "$0.99" under en-US
		/// gives 0.99, while DisplayPrice keeps the original text.
		/// </summary>
		private void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
		{
			Debug.Log("queryInventorySucceeded " + purchases.Count + " purchases, " + skuInfo.Count + " sku info");

			for (int i = 0; i < skuInfo.Count; i++)
			{
				GoogleSkuInfo product = skuInfo[i];
				if (!iapItems.ContainsKey(product.productId))
				{
					continue;
				}
				IIapItem item = null;

				if (CoinIAPs.CoinItems.Find(iap => iap.ProductID == product.productId) != null &&
                    !product.description.StartsWith("-1"))
				{
					item = CoinIAPs.CoinItems.Find(iap => iap.ProductID == product.productId);
				}
				else if (MLBuckIAPs.MLBuckItems.Find(iap => iap.ProductID == product.productId) != null &&
                        !product.description.StartsWith("-1"))
				{
					item = MLBuckIAPs.MLBuckItems.Find(iap => iap.ProductID == product.productId);
				}
				else if (StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == product.productId) != null &&
                        !product.description.StartsWith("-1"))
				{
					item = StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == product.productId);
				}
				else if (BundleIAPs.BundleItems.Find(iap => iap.ProductID == product.productId) != null &&
                        !product.description.StartsWith("-1"))
				{
					item = BundleIAPs.BundleItems.Find(iap => iap.ProductID == product.productId);
				}
				else if (SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == product.productId) != null &&
                        !product.description.StartsWith("-1"))
				{
					item = SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == product.productId);
				}


				if (item == null) continue;

				item.Name = product.title;

				// Each loop pass runs a full Replace, so all matches are gone after the first
				// pass, and a title with no match is left unchanged.
				Regex rx = new Regex(RegExCutOutAppName, RegexOptions.IgnoreCase);
				MatchCollection matches = rx.Matches(item.Name);

				foreach (Match match in matches)
				{
					item.Name = Regex.Replace(item.Name, RegExCutOutAppName, m => string.Empty, RegexOptions.IgnoreCase);
				}

				item.Description = product.description;
				item.RealDollarCost = float.Parse(product.price, System.Globalization.NumberStyles.Currency);
				item.DisplayPrice = product.price;
				item.CountryCode = product.priceCurrencyCode;
				item.IsAvailable = true;
			}

			bool showRestoreNotice = false;
			List<string> purchasesToConsume = new List<string>();

			// Second pass handles owned purchases. Stadiums, the double doubler and bundles are
			// not consumed, and are re-granted only when the user lacks them, which sets
			// showRestoreNotice. Any other product, season passes included, is queued for
			// consumption after any season-pass restore.
			for (int i = 0; i < purchases.Count; i++)
			{

				// stadiums
				if (StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == purchases[i].productId) != null)
				{
					// stadium needs to be restored
					StadiumItem stadiumIAP = StadiumIAPs.StadiumItems.Find(iap => iap.ProductID == purchases[i].productId);
					if (!DatabaseManager.ActiveUser.StadiumsOwned.Contains(stadiumIAP.StadiumID))
					{
						DatabaseManager.ActiveUser.RestoreStadium(stadiumIAP.StadiumID);
						showRestoreNotice = true;
					}
				}
				else if (purchases[i].productId == DoubleDoublerProductId)
				{
					// doubledoubler needs to be restored
					if (!DatabaseManager.ActiveUser.DoubleDoubler)
					{
						DatabaseManager.ActiveUser.RestoreDoubleDoubler();
						showRestoreNotice = true;
					}
				}
				else if (BundleIAPs.BundleItems.Find(iap => iap.ProductID == purchases[i].productId) != null)
				{
					// bundle needs to be restored
					BundleItem bundleIAP = BundleIAPs.BundleItems.Find(iap => iap.ProductID == purchases[i].productId);
					if (!IAPBundleManager.UserOwnsAnyBundleItems(bundleIAP.BundleID))
					{
						IAPBundleManager.RestoreIAPPurchaseItems(bundleIAP.BundleID);
						showRestoreNotice = true;
					}
				}
				else
				{
					if (SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == purchases[i].productId) != null)
					{
						SeasonPassItem seasonPassIap = SeasonPassIAPs.PassItems.Find(iap => iap.ProductID == purchases[i].productId);
						IAPSeasonPassManager.TryRestoreSeasonPass(seasonPassIap.SeasonId, seasonPassIap.PassType);
					}

					// season passes, coins and seltalor purchases need to be consumed
					purchasesToConsume.Add(purchases[i].productId);
				}
			}

			// Consumption results come back through ConsumePurchaseSucceeded or
			// ConsumePurchaseFailed, the same handlers used for new purchases.
			if (purchasesToConsume.Count > 0)
			{
				GoogleIAB.consumeProducts(purchasesToConsume.ToArray());
			}

			if (showRestoreNotice)
			{
				// The user database is saved only when something was restored locally.
				DatabaseManager.UserDb.SaveList();
				ModalPopup popup = PopupFactory.CreateModalPopup(Localization.Localize("$AndroidPurchasesRestored"), PopupButtons.OK);
				popup.GetResult(result =>
				{
					popup.Close();
				});
			}

			PopupFactory.CloseAllLabelPopups();
			// The flag is set just before the callback, so a callback that calls GetIAPs again is
			// answered immediately.
			iapsSynced = true;

			if (onIapsReadyCallback != null)
			{
				onIapsReadyCallback(true);
			}
		}

		/// <summary>
		/// Reports false and shows error 20000 with the store's message. iapsSynced stays false, so
		/// the next GetIAPs tries again.
		/// </summary>
		private void QueryInventoryFailed(string message)
		{
			Debug.Log("queryInventoryFailed message = " + message);
			PopupFactory.CloseAllLabelPopups();

			if (onIapsReadyCallback != null)
			{
				onIapsReadyCallback(false);
			}

			ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(20000, message), new Vector2(200f, 200f), PopupButtons.OK);

			AudioController.Play("UI_Error");

			popup.GetResult(result =>
			{
				popup.Close();
			});
		}

		private void PurchaseCompleteAwaitingVerification(string a, string b)
		{
			Debug.Log("purchaseCompleteAwaitingVerification a = " + a + ", b = " + b);
			PopupFactory.CreateLabelPopup("Purchase complete, awaiting verification...", DerbyNetwork.IAP_TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError(10010), null, false);
		}

		/// <summary>
		/// Consumes every product except the two doublers, which stay owned in the store. Consumed
		/// items are granted later, in ConsumePurchaseSucceeded.
		/// </summary>
		private void PurchaseSucceeded(GooglePurchase purchase)
		{
			Debug.Log("purchaseSucceeded purchase.packageName = " + purchase.packageName);
			if (purchase.productId != TicketDoublerProductId && purchase.productId != DoubleDoublerProductId)
			{
				Debug.Log("Consuming: " + purchase.productId);
				GoogleIAB.consumeProduct(purchase.productId);
			}
			else
			{
				Debug.Log("NOT Consuming: " + purchase.productId);
			}


		}

		/// <summary>
		/// Shows error 20005, then clears the pending purchase and reports false through
		/// onPurchaseCompleteCallback.
		/// </summary>
		private void PurchaseFailed(string message, int response)
		{
			Debug.Log("purchaseFailed message = " + message);
			PopupFactory.CloseAllLabelPopups();
			ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(20005, message), new Vector2(200f, 200f), PopupButtons.OK);

			AudioController.Play("UI_Error");

			popup.GetResult(result =>
			{
				popup.Close();
			});

			OnIapPurchaseFailed();
		}

		/// <summary>
		/// The item is granted before receipt validation, because OnIapPurchaseCompleted runs
		/// first. The validator result only decides the analytics event and the server record.
		/// </summary>
		private void ConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			PopupFactory.CloseAllLabelPopups();
			if (itemToPurchase == null)
			{
				itemToPurchase = GetItemByProductId(purchase.productId);
			}
			lastTransactionId = purchase.orderId;

			IIapItem purchasedItem = itemToPurchase; //needed to keep ref after nulling
			string transactionId = purchase.orderId;

			OnIapPurchaseCompleted();

			string type = string.Empty;
			float fPrice = 0;
			string sPrice = string.Empty;
			string currency = string.Empty;
			// Items with no amount, such as stadiums and bundles, log an amount of 1. Season
			// passes match no branch, so they log an empty type and the price "0".
			int amount = 1;

			if (purchasedItem is CoinItem)
			{
				CoinItem ci = purchasedItem as CoinItem;
				fPrice = ci.RealDollarCost;
				currency = ci.CountryCode;
				amount = ci.CoinAmount;

				type = "Coin";
			}
			else if (purchasedItem is MLBuckItem)
			{
				MLBuckItem mb = purchasedItem as MLBuckItem;
				fPrice = mb.RealDollarCost;
				currency = mb.CountryCode;
				amount = mb.MLBuckAmount;

				type = "MLBuck";
			}
			else if (purchasedItem is StadiumItem)
			{
				StadiumItem si = purchasedItem as StadiumItem;
				fPrice = si.RealDollarCost;
				currency = si.CountryCode;

				type = "Stadium";
			}
			else if (purchasedItem is BundleItem)
			{
				BundleItem bi = purchasedItem as BundleItem;
				fPrice = bi.RealDollarCost;
				currency = bi.CountryCode;

				type = "Bundle";
			}

			sPrice = fPrice.ToString();

			// receipt validation through server
			AnalyticsManager.Instance.purchaseValidator.ValidateReceipt(purchase, type, sPrice, currency, success =>
			{
				if (success)
				{
					Debug.Log("!!!!! PURCHASE VALID !!!!!");

					AnalyticsManager.LogIAPSuccess(EventNames.IAP_Confirmed, purchase.productId, fPrice, currency, amount, transactionId);

					if(DerbyNetwork.Instance.IsLoggedIn())
						// notify server this user has made a purchase
						DerbyNetwork.Instance.RecordPlayerPurchase(purchasedItem, OnRecordPlayerPurchase);
				}
				else
				{
					Debug.Log("!!!!! INVALID PURCHASE !!!!!");
				}
			});
		}

		/// <summary>
		/// Handled like PurchaseFailed with error 20005, ending the pending purchase with false.
		/// </summary>
		private void ConsumePurchaseFailed(string message)
		{
			Debug.Log("consumePurchaseFailed message = " + message);
			PopupFactory.CloseAllLabelPopups();

			ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(20005, message), new Vector2(200f, 200f), PopupButtons.OK);

			AudioController.Play("UI_Error");

			popup.GetResult(result =>
			{
				popup.Close();
			});
			OnIapPurchaseFailed();
		}

		/// <summary>
		/// Responses whose status is not Success are ignored without a message.
		/// </summary>
		private void OnRecordPlayerPurchase(RecordPlayerPurchaseResponse response)
		{
			// if hack detected, show modal popup saying nothing has been purchased
			if (response.Status == DerbyResponseStatus.Success && response.HackDetected)
			{
				ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(30001), PopupButtons.OK);
				popup.GetResult(result =>
				{
					popup.Close();
				});
			}
		}
	}
}
