using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;

using Prime31;

using System.Linq;

public class PopupSeltaLor : MonoBehaviour
{
	public UILabel m_currentSeltaLor;
	public UILabel m_yourSeltaLor;

	public MLBuckUIItem mlbuckitemPrefab;
	public UITable mlbuckItemParentTable;

	//
	// Variables
	//
	[SerializeField]	private MLBuckUIItem[] MLBuckObj;

	private Dictionary<string, MLBuckItem> MLBuckItems = new Dictionary<string, MLBuckItem>();

	private bool iapsRetrieved = false;

	private List<string> MLBuckItemsQueryList = new List<string>();
	private List<GooglePurchase> IABPurchases = new List<GooglePurchase>();
	private List<GoogleSkuInfo> IABSkuInfo = new List<GoogleSkuInfo>();

	MLBuckItem m_clickedIAPItem;

	void OnEnable()
	{
		// Offline only shows the failure popup. The rest of the setup still runs.
		if (!DerbyNetwork.Instance.HasInternetConnection()) {
			ExpirationFunction();
		}

		m_currentSeltaLor.text = DatabaseManager.ActiveUser.SeltaLor.ToString ();
		RepositionText();

		// These events are static. Subscribing here and removing the same handlers in OnDisable
		// keeps re-enabling from adding duplicates.
		GoogleIABManager.billingSupportedEvent		+= billingSupported;
		GoogleIABManager.billingNotSupportedEvent	+= billingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent	+= queryInventoryFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent		+= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent		+= purchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent	+= consumePurchaseFailed;

		// IAB
		// PC and/or Chance interface can trigger multiple times,
		// so prevent fetching of IAP more than once ..
		if (!iapsRetrieved) {

			// This label stays up until a result handler calls CloseAllLabelPopups or the timeout
			// passes.
			PopupFactory.CreateLabelPopup("Connecting to in-app purchase server...",
			                              DerbyNetwork.TIMEOUT_SEC, "Failed to connect to in-app purchase server");
			GoogleIAB.init( DerbyNetwork.GetIABKey() );
		}
	}

	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent			-= billingSupported;
		GoogleIABManager.billingNotSupportedEvent		-= billingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent	-= queryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent		-= queryInventoryFailed;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseSucceededEvent			-= purchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent			-= purchaseFailed;
		GoogleIABManager.consumePurchaseSucceededEvent	-= consumePurchaseSucceeded;
		GoogleIABManager.consumePurchaseFailedEvent		-= consumePurchaseFailed;
	}

	void GetInAppPurchasesInChunks()
	{
		// According to Google, 20 is the maximum you can query at once but we're using 18 to be on the safe side
		List<string> querySet = new List<string>();
		// Takes at most 18 ids from the front of the queue, so repeated calls walk the whole list
		// in order.
		while (querySet.Count < 18 && MLBuckItemsQueryList.Count > 0) {
			querySet.Add(MLBuckItemsQueryList[0]);
			MLBuckItemsQueryList.RemoveAt(0);
		}
		
		DerbyNetwork.Instance.GetInAppPurchases(querySet);
	}

	void billingSupported()
	{
		Debug.Log( "billingSupported" );
		// Rebuild the queue from every known product id and clear earlier results, so a repeated
		// billingSupported doesn't double the lists.
		MLBuckItemsQueryList = MLBuckItems.Keys.ToList();
		IABSkuInfo.Clear();
		IABPurchases.Clear();
		GetInAppPurchasesInChunks();
	}

	void billingNotSupported( string message )
	{
		Debug.Log( "billingNotSupported message = " + message );
		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalPopup("Billing not supported: " + message, "Failure", new Vector2(200, 200), PopupButtons.OK);

		AudioController.Play("UI_Error");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	/// <summary>
	/// Strips "$" and parses what remains as a float, e.g. "$4.99" becomes 4.99.
	/// </summary>
	private int SortByPrice(GoogleSkuInfo a, GoogleSkuInfo b)
	{
		float f = float.Parse(a.price.Replace("$", string.Empty));
		float s = float.Parse(b.price.Replace("$", string.Empty));
		return f.CompareTo(s);
	}

	void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo)
	{
		Debug.Log("queryInventorySucceeded " + purchases.Count + " purchases, " + skuInfo.Count + " sku info");
		// Results pile up across chunks and are processed only after the last chunk comes back.
		IABPurchases.AddRange(purchases);
		IABSkuInfo.AddRange(skuInfo);

		// We are called once per 20 item, where original id is split into two, the display/price for ## and the unlock for ##_more30 (and ##_more50 replaces ##_more30 once user purchase)
		// When we are done with the iteration we should have a SkuInfo tally size for each MLBuckItem (ie 8 * 2 = 16)
		if (MLBuckItemsQueryList.Count>0) {
			GetInAppPurchasesInChunks();
		} else {

			// First verify to see if it is the first time calling this, IAB seems to call this multiple times.
			if (IABSkuInfo.Count == 0 || iapsRetrieved) {
				return;
			}

			// Allow this event to be processed the one time.
			iapsRetrieved = true;

			// Hide display label fetching IAP items
			PopupFactory.CloseAllLabelPopups();

			// Remove items we don't need
			for (int index = IABSkuInfo.Count - 1; index >= 0; --index) {

				// Remove any unwanted IAPs and outdated entries
				if (IABSkuInfo[index].description.StartsWith("-1")) {

					IABSkuInfo.RemoveAt (index);
				} else if (IABSkuInfo [index].productId.EndsWith ("_more30")) {

					// This is a virtual product item (not an IAP item). It is used to set the flag for a returning item to show as 'Purchased YES' affecting this approach of analyzing SKU
					// The _more50 item differs only in that it lets the user buy a final item at a greater discount.
					string baseId = IABSkuInfo [index].productId.Replace ("_more30", string.Empty);

					// A _more30 entry is dropped when a _more50 sibling exists, e.g. "x_more30"
					// goes when "x_more50" is present. _more50 entries are only removed by the
					// "-1" rule.
					if (IABSkuInfo.Any (item => item.productId == baseId + "_more50")) {
						IABSkuInfo.RemoveAt (index);
					}
				} else if (!IABSkuInfo [index].productId.EndsWith ("_more50") && !IABSkuInfo [index].productId.EndsWith ("_more30")) {

					// This is the base product that the user sees as available, but could be replaced with '_more30' and (or '_more50') version depending on whether user is triggered to purchase.

					string baseId = IABSkuInfo [index].productId;

					// Check to see if the _more30 or _more50 has been already purchased, if it has then remove the base key (otherwise both overlap in UI )
					if (IABSkuInfo.Any (item => item.productId == baseId + "_more30" || item.productId == baseId + "_more50")) {
						IABSkuInfo.RemoveAt (index);
					}
				}
			}

			// Sort by $ price
			IABSkuInfo.Sort(SortByPrice);

			// i advances only for SKUs that match a known item, which keeps the shown slots
			// contiguous.
			int i = 0;
			foreach (GoogleSkuInfo sku in IABSkuInfo ) {
				if (MLBuckItems.ContainsKey(sku.productId)) {
					MLBuckItem myitem = MLBuckItems [sku.productId];
					myitem.DisplayPrice = sku.price;
					MLBuckObj [i].Setup( i, myitem );
					// The handler is attached in the one pass guarded by iapsRetrieved.
					MLBuckObj[i].mlbuckItemClicked += HandleMlbuckItemClicked;
					MLBuckObj[i].gameObject.SetActive(true);
					++i;
				} else {
					Debug.LogWarning("IAB item not found! " + sku.productId );
				}
			}

			// Hide the slots left over, up to the eight the UI holds.
			for( ; i<8; ++i ) {
				MLBuckObj[i].gameObject.SetActive(false);
			}

			// Owned items are consumed here. Each success goes through consumePurchaseSucceeded,
			// which credits SeltaLor, so an earlier purchase left unconsumed is credited now.
			foreach(GooglePurchase purchase in IABPurchases ) {
				if (MLBuckItems.ContainsKey(purchase.productId))
				{
					// Always consume the purchased database item
					GoogleIAB.consumeProduct( purchase.productId );
				}
			}
		}

	}

	void queryInventoryFailed(string message)
	{
		Debug.Log( "queryInventoryFailed message = " + message );
		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(20001, message), new Vector2(200, 200), PopupButtons.OK);
		
		AudioController.Play("UI_Error");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	void purchaseCompleteAwaitingVerification( string purchase, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerification" );
		PopupFactory.CreateLabelPopup("Purchase complete, awaiting verification...",
		                              DerbyNetwork.TIMEOUT_SEC, "Failed to connect to in-app purchase server", null, false);
	}

	void purchaseSucceeded( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceeded purchase.packageName = " + purchase.packageName );

		// The first two ticket multiplier products stay unconsumed. Every other purchase is
		// consumed, and crediting waits for the consume to succeed.
		if (purchase.productId != DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID && purchase.productId != DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[1].ProductID)
		{
			Debug.Log("Consuming: " + purchase.productId);
			GoogleIAB.consumeProduct( purchase.productId );
		}
		else
		{
			Debug.Log("NOT Consuming: " + purchase.productId);
			// Do nothing since we do not want to auto-consume the Ticket Multiplier IAP's, this allows the user to
			// consume an item from the digital locker.
		}
	}

	void purchaseFailed( string message, int response )
	{
		Debug.Log( "purchaseFailed message = " + message );
		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalPopup("Purchase failed: " + message, "Failure", new Vector2(200, 200), PopupButtons.OK);
		
		AudioController.Play("UI_Error");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	void consumePurchaseSucceeded( GooglePurchase purchase )
	{
		Debug.Log( "consumePurchaseSucceeded purchase.packageName = " + purchase.packageName );

		PopupFactory.CloseAllLabelPopups();

		// SeltaLor is credited only after a consume succeeds, by looking up the consumed product
		// id.
		ObjectPersistence.MLBuckItem mlbuckItem = MLBuckItems [purchase.productId];

		BuySeltaLor( mlbuckItem.RealMLBuckAmount(), mlbuckItem.RealDollarCost );

		ModalPopup popup = PopupFactory.CreateModalPopup("You purchased " + mlbuckItem.RealMLBuckAmount() + " SeltaLor.", "Success", new Vector2(200, 200), PopupButtons.OK);
		AudioController.Play("UI_CashRegister");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	void consumePurchaseFailed( string message )
	{
		Debug.Log( "consumePurchaseFailed message = " + message );

		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalPopup("Purchase failed: " + message, "Failure", new Vector2(200, 200), PopupButtons.OK);
		
		AudioController.Play("UI_Error");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	void Awake()
	{
		foreach (ObjectPersistence.MLBuckItem mlbuckItem in DatabaseManager.MLBuckIAPs.MLBuckItems)
		{
			// Dictionary.Add throws if two items share a ProductID.
			MLBuckItems.Add(mlbuckItem.ProductID, mlbuckItem);
		}
	}

	void ExpirationFunction() {
		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalPopup("Failed to connect to in-app purchase server", "Failure", new Vector2(200, 200), PopupButtons.OK);
		
		AudioController.Play("UI_Error");
		popup.GetResult(delegate (PopupResult result) {
			popup.Close ();
		});
	}

	//
	// Callbacks
	//
	private void HandleMlbuckItemClicked(ObjectPersistence.MLBuckItem item) {

		if (DerbyNetwork.Instance.HasInternetConnection()) {
			PopupFactory.CreateLabelPopup("Connecting to in-app purchase server...",
			                              DerbyNetwork.TIMEOUT_SEC,
			                              "Failed to connect to in-app purchase server");
			
			// Kept so the analytics call below logs the item that was clicked.
			m_clickedIAPItem = item;
			CYVERA.Analytics.AnalyticsManager.LogIAP(CYVERA.Analytics.EventNames.IAP_Initiated, m_clickedIAPItem.ProductID, 
                                                  m_clickedIAPItem.RealDollarCost, m_clickedIAPItem.CountryCode, m_clickedIAPItem.MLBuckAmount);

			GoogleIAB.purchaseProduct( item.ProductID );
		} else {
			ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error", new Vector2(200, 200), PopupButtons.OK);
			popup.GetResult(delegate (PopupResult result) {
				popup.Close ();
			});
		}
	}

	private void RepositionText()
	{
		// Position text so both currency numbers are close to one another
		// #### Your $####s
		Vector2 v = NGUIText.CalculatePrintedSize(m_currentSeltaLor.text);
		float width = v.x * m_currentSeltaLor.transform.localScale.x;
		
		Vector3 local = m_yourSeltaLor.transform.localPosition;
		// Put the second label 5 units past the scaled printed width of the first.
		local.x = m_currentSeltaLor.transform.localPosition.x + width + 5f;
		
		m_yourSeltaLor.transform.localPosition = local;        
	}

	//
	// Methods
	//
	private void BuySeltaLor(int SeltaLor, float cost)
	{
		// Save right after incrementing, then refresh the label and its position from the stored
		// total.
		DatabaseManager.ActiveUser.IncrementSeltaLor(SeltaLor, false);
		DatabaseManager.UserDb.SaveList();
		
		m_currentSeltaLor.text = DatabaseManager.ActiveUser.SeltaLor.ToString();
		
		RepositionText();	
	}

}
