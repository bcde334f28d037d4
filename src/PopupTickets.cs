/*
 * Runs the ticket shop popup: buying single tickets with coins, and buying the two
 * ticket-multiplier upgrades through Google in-app billing. Awake pairs the database's multiplier
 * items with local names and descriptions and keys both items and buttons by product ID. OnEnable
 * subscribes to the billing events and starts billing while prices have not yet been retrieved; a
 * successful inventory result then fills in prices and activates the upgrade buttons. Clicking an
 * upgrade button opens the shared more-info panel, whose purchase button starts the store
 * purchase. The success event grants the upgrade, saves the user list and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Prime31;
using ContentManagementSystem;

public class PopupTickets : MonoBehaviour
{
	public UILabel			m_tickets;		
	public UILabel			m_yourCoins;
	public GameObject		m_yourCoinsIcon;

	public MenuButtonType	m_ticketDoublerButton;
	public MenuButtonType	m_doubleDoublerButton;

	public GameObject		m_draggablePanel;

	public UILabel[]		m_ticketIAPDescLabel;
	public PopupTicketsMoreInfo m_moreInfoItem;
	public GameObject[]		m_ticketIconContainer;

	/// <summary>
	/// Keyed by store product ID, filled in Awake and read by every billing handler; product IDs
	/// must be distinct or Dictionary.Add throws.
	/// </summary>
	Dictionary<string, ObjectPersistence.TicketMultiplierItem> m_ticketMultiplierItems = new Dictionary<string, ObjectPersistence.TicketMultiplierItem>();
	Dictionary<string, MenuButtonType> m_ticketMultiplierButtons = new Dictionary<string, MenuButtonType>();
	/// <summary>
	/// Set by the first non-empty inventory result; it stops OnEnable from reconnecting and stops
	/// later inventory results from being applied again.
	/// </summary>
	bool iapsRetrieved = false;
	/// <summary>
	/// Item whose purchase was last started from the more-info panel.
	/// </summary>
	ObjectPersistence.TicketMultiplierItem m_clickedIAPItem;
	/// <summary>
	/// Coin price of one ticket bought in OnOneClicked.
	/// </summary>
	int m_oneTicketCost = 2500;

	/// <summary>
	/// Indexed in parallel with DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems: entry 0
	/// goes with the first item, which purchaseSucceeded grants as the ticket doubler, and entry 1
	/// goes with the second.
	/// </summary>
	string[] m_ticketIAPName = { "Ticket Doubler", "Double Doubler" };
	string[] m_ticketIAPDesc = {
   		"- Permanently doubles Tickets cap\n" 
		+ "- Reduces 'Next Ticket Arrives' time by 50%",

		"- Permanently doubles Tickets cap\n" 
		+ "- Reduces 'Next Ticket Arrives' time by 50%\n" 
		+ "- Starter Pack of 250 SeltaLor\n"
		+ "- x2 for all earned SeltaLor"
	};
	

	void OnEnable()
	{
		SetYourCoins();

        // The billing events are static, so handlers are added here and removed in OnDisable; each
        // enable adds them once, and no handler stays bound while the popup is hidden.
        GoogleIABManager.billingSupportedEvent += billingSupported;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerification;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += purchaseFailed;

		// The connecting label popup is closed by the handlers below through CloseAllLabelPopups.
		if( !iapsRetrieved )
	    {
		    PopupFactory.CreateLabelPopup( "Connecting to in-app purchase server...", DerbyNetwork.TIMEOUT_SEC, "Failed to connect to in-app purchase server", null, true );
		    GoogleIAB.init( DerbyNetwork.GetIABKey() );
		}
	}

	void OnDisable()
	{
		// Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupported;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailed;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerification;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
	}

	// Use this for initialization
	void Awake()
	{
		m_ticketIAPDescLabel[0].text = m_ticketIAPDesc[0];
		m_ticketIAPDescLabel[1].text = m_ticketIAPDesc[1];

		// Copies the local name and description onto each database item by position, then indexes
		// the item by its product ID.
		for( int i=0; i<DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems.Count; ++i )
		{
			ObjectPersistence.TicketMultiplierItem item = DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[i];
			item.Name = m_ticketIAPName[i];
			item.Description = m_ticketIAPDesc[i];
			m_ticketMultiplierItems.Add( item.ProductID, item );
		}

		// The first two product IDs are bound in order to the two serialized buttons.
		m_ticketMultiplierButtons.Add( DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID, m_ticketDoublerButton );
		m_ticketMultiplierButtons.Add( DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[1].ProductID, m_doubleDoublerButton );
	}

	void billingSupported()
	{
		Debug.Log( "billingSupported" );

		// Passes every ticket-multiplier product ID to DerbyNetwork to request their store data.
		DerbyNetwork.Instance.GetInAppPurchases(m_ticketMultiplierItems.Keys.ToList());
	}

	void billingNotSupported( string message )
	{
		Debug.Log( "billingNotSupported message = " + message );

		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalErrorPopup( DatabaseManager.ErrorDb.PostError( 20003, message ), new Vector2( 200f, 200f ), PopupButtons.OK );
		AudioController.Play("UI_Error");
		popup.GetResult( (PopupResult result) =>
		{
			popup.Close();
		} );
	}
	
	void queryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo )
	{
		Debug.Log( "queryInventorySucceeded " + purchases.Count + " purchases, " + skuInfo.Count + " sku info" );

		// An empty SKU list leaves the connecting popup open and iapsRetrieved false, so a later
		// result or the next enable can still fill in the prices.
		if( skuInfo.Count == 0 || iapsRetrieved )
			return;

		iapsRetrieved = true;

		PopupFactory.CloseAllLabelPopups();

	    foreach(GoogleSkuInfo info in skuInfo)
	    {
	        if( m_ticketMultiplierItems.ContainsKey(info.productId) )
	    	{
	    		ObjectPersistence.TicketMultiplierItem item = m_ticketMultiplierItems[info.productId];
				// NumberStyles.Currency lets the parse accept the current culture's currency
				// symbol and group separators; for example, "$1.99" becomes 1.99 under a culture
				// whose currency symbol is $.
				item.RealDollarCost = float.Parse( info.price, NumberStyles.Currency );

	    		MenuButtonType button;
	    		if( m_ticketMultiplierButtons.TryGetValue( info.productId, out button ) )
	    		{
					// The item travels on the button as MetaData, which the two click handlers
					// pass to ShowMoreInfo; the button's parent is activated only here, once a
					// price is known.
					button.MetaData = item;
					button.transform.parent.gameObject.SetActive( true );
				}
			}
			else
			{
				Debug.LogWarning( "IAP item not found! " + info.productId );
			}
	    }

		// consume any purchases that we don't need
	    foreach(GooglePurchase purchase in purchases)
	    {
	        if( !m_ticketMultiplierItems.ContainsKey(purchase.productId) )
	    	{
		        GoogleIAB.consumeProduct( purchase.productId );
			}
		}
	}

	void queryInventoryFailed( string message )
	{
		Debug.Log( "queryInventoryFailed message = " + message );

		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalErrorPopup( DatabaseManager.ErrorDb.PostError( 20001, message ), new Vector2( 200f, 200f ), PopupButtons.OK );
		AudioController.Play("UI_Error");
		popup.GetResult( (PopupResult result) =>
		{
			popup.Close();
		} );
	}

	void purchaseCompleteAwaitingVerification( string a, string b )
	{
		Debug.Log( "purchaseCompleteAwaitingVerification a = " + a + ", b = " + b );
		PopupFactory.CreateLabelPopup( "Purchase complete, awaiting verification...", DerbyNetwork.TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError( 10010 ), null, false );
	}

	void purchaseSucceeded( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceeded purchase.packageName = " + purchase.packageName );

		PopupFactory.CloseAllLabelPopups();

		ObjectPersistence.TicketMultiplierItem item = m_ticketMultiplierItems[purchase.productId];
	    MenuButtonType button = m_ticketMultiplierButtons[purchase.productId];

		// give the purchased item
	    string msg;
	    // Any product other than the first multiplier item is granted as the Double Doubler.
	    if( item.ProductID == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID )
	    {
			msg = "You purchased the Cap Doubler!";

    	    DatabaseManager.ActiveUser.PurchaseTicketDoubler();
	    }
	    else
	    {
			msg = "You purchased the Double Doubler!";

    	    DatabaseManager.ActiveUser.PurchaseDoubleDoubler();
		}
		
		// The user list is saved before the success popup appears, so the grant persists whether
		// or not the popup is dismissed.
		DatabaseManager.UserDb.SaveList();
		
		ModalPopup popup = PopupFactory.CreateModalPopup( msg, "Success", new Vector2( 200f, 200f ), PopupButtons.OK );
		AudioController.Play("UI_CashRegister");
		popup.GetResult( (PopupResult result) =>
		{
			popup.Close();
		} );

		// just close the more info panel
		OnMoreInfoCloseClicked();
	}

	void purchaseFailed( string message, int response )
	{
		Debug.Log( "purchaseFailed message = " + message );

		PopupFactory.CloseAllLabelPopups();

		ModalPopup popup = PopupFactory.CreateModalPopup( "Purchase failed: " + message, "Failure", new Vector2( 200f, 200f ), PopupButtons.OK );
		AudioController.Play("UI_Error");
		popup.GetResult( (PopupResult result) =>
		{
			popup.Close();
		} );
	}

	void SetYourCoins()
	{
		m_yourCoins.text = DatabaseManager.ActiveUser.Coins.ToString();
		// Places the coin icon just left of the coin text, treating the text as centred. The
		// printed width is multiplied by the label's x scale. For example, a label at x 100 with
		// width 40 and scale 1, and an icon scale of 20, gives 100 − 20 − 10 − 2 = 68.
		Vector2 temp = NGUIText.CalculatePrintedSize( m_yourCoins.text );
		float length = temp.x * m_yourCoins.transform.localScale.x;

		Vector3 pos = m_yourCoinsIcon.transform.localPosition;
		pos.x = m_yourCoins.transform.localPosition.x - ( length / 2.0f ) - ( m_yourCoinsIcon.transform.localScale.x / 2.0f ) - 2.0f;
		m_yourCoinsIcon.transform.localPosition = pos;

	}

	void OnOneClicked()
	{
		// At the cap, only a notice is shown and nothing is bought.
		if(DatabaseManager.ActiveUser.Tickets == DatabaseManager.ActiveUser.TicketsMax)
		{
			AudioController.Play("UI_Error");
		    ModalPopup popup = PopupFactory.CreateModalPopup( "Ticket cap reached! Unable to purchase a ticket at this time.", "Ticket Cap Reached", new Vector2( 200f, 200f ), PopupButtons.OK );
		 	popup.GetResult( (PopupResult result) =>
		 	{
		 		popup.Close();
		 	} );
		}
		else if( DatabaseManager.ActiveUser.Coins < m_oneTicketCost )
		{
			AudioController.Play("UI_Error");

			// Without enough SeltaLor for the cheapest coin purchase, the player is steered to the
			// SeltaLor store instead of the coin store.
			if( DatabaseManager.ActiveUser.SeltaLor < PopupCoins.GetLowestCoinCost() )
			{
				ModalPopup popup = PopupFactory.CreateModalPopup( "You need SeltaLor to buy more coins to purchase a ticket! Would you like to visit the SeltaLor store?", "Not Enough SeltaLor", new Vector2( 200f, 200f ), PopupButtons.YesNo );
				popup.GetResult( (PopupResult result) =>
				{
				 	if( result == PopupResult.Yes )
				 	{
						// Records the target store under "GoToPopup" and registers SetYourCoins,
						// so the coin total refreshes when that popup closes.
						ScreenManager.HideScreenPersistent( "PopupDraggableContent" );
						PlayerPrefs.SetString( "GoToPopup", "SeltaLor" );
						PopupDraggableContent pdc = ScreenManager.GetLoadedScreen("PopupDraggableContent") as PopupDraggableContent;
						pdc.OnPopupClosedCallback = SetYourCoins;
	   				}
				 	popup.Close();
				} );
			}
			else
			{
				ModalPopup popup = PopupFactory.CreateModalPopup( "Not enough coins to purchase a ticket! Would you like to visit the coin store?", "Not Enough Coins", new Vector2( 200f, 200f ), PopupButtons.YesNo );
				popup.GetResult( (PopupResult result) =>
				{
				 	if( result == PopupResult.Yes )
				 	{
						ScreenManager.HideScreenPersistent( "PopupDraggableContent" );
						PlayerPrefs.SetString( "GoToPopup", "Coins" );
						PopupDraggableContent pdc = ScreenManager.GetLoadedScreen("PopupDraggableContent") as PopupDraggableContent;
						pdc.OnPopupClosedCallback = SetYourCoins;
					}
				 	popup.Close();
				} );
			}
		}
		else if( DatabaseManager.ActiveUser.Coins >= m_oneTicketCost ) 
		{
			ModalPopup popup = PopupFactory.CreateModalPopup( string.Format( "Purchase a ticket for {0} coins?", m_oneTicketCost ), "Purchase Ticket", new Vector2( 200f, 200f ), PopupButtons.YesNo );
			popup.GetResult( (PopupResult result) =>
			{
			 	if( result == PopupResult.Yes )
			 	{
					AudioController.Play("UI_CashRegister");
					// Adds one ticket and deducts the cost (for example, 3000 coins becomes 500),
					// then saves and refreshes the coin label.
					DatabaseManager.ActiveUser.Tickets = DatabaseManager.ActiveUser.Tickets + 1;
					DatabaseManager.ActiveUser.Coins = DatabaseManager.ActiveUser.Coins - m_oneTicketCost;
					DatabaseManager.UserDb.SaveList();
					SetYourCoins();
				}
			 	popup.Close();
			} );
		}
	}

	void OnDoublerClicked( GameObject go )
	{
		// If the upgrade is already owned, the click only plays an error sound; otherwise the
		// button's MetaData item is shown with the first icon container.
		if( DatabaseManager.ActiveUser.TicketDoubler == true )
		{
			AudioController.Play("UI_Error");
		}
		else
		{
			ShowMoreInfo( go.GetComponent<MenuButtonType>().MetaData, m_ticketIconContainer[0], "CapDoubler" );
		}
	}

	void OnDoubleDoublerClicked( GameObject go )
	{
		if( DatabaseManager.ActiveUser.DoubleDoubler == true )
		{
			AudioController.Play("UI_Error");
		}
		else
		{
			ShowMoreInfo( go.GetComponent<MenuButtonType>().MetaData, m_ticketIconContainer[1], "DoubleDoubler" );
		}
	}

	void OnMoreInfoPurchaseClicked( GameObject go )
	{
		// The item comes from the more-info panel that contains the clicked button, which holds
		// whatever ShowMoreInfo last set up.
		m_clickedIAPItem = go.transform.parent.GetComponent<PopupTicketsMoreInfo>().TicketItem;

		// Ownership is checked again here, before any store call.
		bool isTicketDoubler = m_clickedIAPItem.ProductID == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID;
		if( (isTicketDoubler && DatabaseManager.ActiveUser.TicketDoubler == true) ||
			(!isTicketDoubler && DatabaseManager.ActiveUser.DoubleDoubler == true) )
		{
			AudioController.Play("UI_Error");
		}
		else if( DerbyNetwork.Instance.HasInternetConnection() )
		{
		    PopupFactory.CreateLabelPopup( "Connecting to in-app purchase server...", DerbyNetwork.TIMEOUT_SEC, "Failed to connect to in-app purchase server", null, true );
		    // The outcome arrives through the purchase events subscribed in OnEnable, and those
		    // handlers close the connecting popup.
		    GoogleIAB.purchaseProduct( m_clickedIAPItem.ProductID );
		}
		else
		{
			ModalPopup popup = PopupFactory.CreateModalPopup( "Unable to connect to the network.", "Error", new Vector2( 200f, 200f ), PopupButtons.OK );
			popup.GetResult( (PopupResult result) =>
			{
				popup.Close();
			} );
		}
	}

	void ShowMoreInfo( object buttonTicketItem, GameObject iconContainer, string name )
	{
		ObjectPersistence.TicketMultiplierItem item = buttonTicketItem as ObjectPersistence.TicketMultiplierItem;
		// Setup rebuilds the panel's icon and labels for this item; the panel's parent object is
		// the one that gets shown and hidden.
		m_moreInfoItem.Setup( item, iconContainer );
		m_moreInfoItem.transform.parent.gameObject.SetActive( true );
	}

	void OnMoreInfoCloseClicked()
	{
		// Also called after a successful purchase to dismiss the panel.
		m_moreInfoItem.transform.parent.gameObject.SetActive( false );
	}

	void OnCoinsClicked()
	{
		ScreenManager.HideScreenPersistent( "PopupDraggableContent" );
		PlayerPrefs.SetString( "GoToPopup", "Coins" );
		// Found by absolute scene path, with the same "GoToPopup" key and callback setup as the
		// shortage prompts.
		PopupDraggableContent pdc = GameObject.Find("/PopupDraggableContent").GetComponent<PopupDraggableContent>();
		pdc.OnPopupClosedCallback = SetYourCoins;
	}
}
