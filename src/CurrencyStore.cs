/*
 * Runs the persistent store screen, with pages for coins, SeltaLor and tickets. Show stores the
 * requested page in a static field and asks ScreenManager to display the screen. OnShow then
 * selects the tab and title and reads the sale state. Offline, it shows a reduced layout with only
 * the first ticket item. Online, it fills the item slots from in-app purchase data, fetching that
 * data first if it is not yet synced. The visible page is switched one frame later by a coroutine
 * hosted on ScreenManager. While the online layout is up, OnUpdate closes the store and shows an
 * error popup if the connection drops. A rewarded video grants coins or SeltaLor for the current
 * page.
 */
using System.Collections.Generic;
using System.Collections;
using CYVERA.Network;
using UnityEngine;

public class CurrencyStore : ScreenBase
{
	public static CurrencyStore Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Static so that Show can choose the page before the screen instance is displayed.
	/// </summary>
	public static CurrencyStore.Page CurrentPage
	{
		get
		{
			return page;
		}
	}

	[SerializeField] private UILabel headerLabel;
	
	[SerializeField] private GameObject coinPageRoot;
	[SerializeField] private GameObject coinSaleActive;
	[SerializeField] private UILabel coinSaleActiveTimeRemainingLabel;
	[SerializeField] private GameObject buckPageRoot;
	[SerializeField] private GameObject buckSaleActive;
	[SerializeField] private UILabel buckSaleActiveTimeRemainingLabel;
	[SerializeField] private GameObject ticketPageRoot;
	
	[SerializeField] private DropDownButton coinTab;
	[SerializeField] private DropDownButton buckTab;
	[SerializeField] private DropDownButton ticketTab;
	
	[SerializeField] private CurrencyStoreItem[] coinUiItems = new CurrencyStoreItem[4];
	[SerializeField] private CurrencyStoreItem[] buckUiItems = new CurrencyStoreItem[4];
	[SerializeField] private CurrencyStoreItem[] ticketUiItems = new CurrencyStoreItem[4];
	
	[SerializeField] private UILabel noConnectionLabelCoins;
	[SerializeField] private UILabel noConnectionLabelBucks;
	[SerializeField] private UILabel noConnectionLabelTickets;
	
	[SerializeField] private GameObject getMoreCoins;
	[SerializeField] private GameObject getMoreBucks;
	
	[SerializeField] private GameObject currencyStorePanelBacking;
	
	private bool isStoreOpen;
	/// <summary>
	/// Set once in OnShow; OnUpdate and the page coroutine read it to show countdowns and sale
	/// banners.
	/// </summary>
	private bool isSaleActive;
	private static Page page;
	/// <summary>
	/// True while the offline layout is shown or assumed. OnIapsReadyCallback clears it on success,
	/// and that arms the connection check in OnUpdate.
	/// </summary>
	private bool showingOfflineConnectionItems = true;
	private static CurrencyStore _instance;
	
    public static void Show(CurrencyStore.Page page)
    {
		// Qualified with the class name because the parameter has the same name as the static
		// field.
		CurrencyStore.page = page;
        ScreenManager.ShowScreenPersistent("CurrencyStore");
    }

    public static void Hide()
    {
		ScreenManager.HideScreenPersistent("CurrencyStore");
    }
	
    public void Reposition(float xPoint)
    {
        
    }
	
    public void ShowCoins()
	{
		page = CurrencyStore.Page.Coins;
		ShowSelectedStorePage();
	}

	public void ShowBucks()
	{
		page = CurrencyStore.Page.SeltaLor;
		ShowSelectedStorePage();
	}

	public void ShowTickets()
	{
		page = CurrencyStore.Page.Tickets;
		ShowSelectedStorePage();
	}
	
    public override void OnStart()
	{
		// The static accessor refers to whichever instance started last.
		_instance = this;
    }

	public override void OnUpdate()
	{
		// If currency store is open and network connection goes away, close store.
		if (!showingOfflineConnectionItems)
		{
			// Reached only after a successful item fill, so the offline layout never triggers this
			// close.
			if (DerbyNetwork.Instance.HasInternetConnection() == false)
			{
				Hide();
				CurrencyBar.Instance.HideBacking();
				CurrencyBar.Instance.EnableAllButtons();
				// Set back to true so the popup is raised once per connection loss rather than
				// every frame.
				showingOfflineConnectionItems = true;
				var noInternetPopup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10003), PopupButtons.OK);
				noInternetPopup.GetResult((result) => noInternetPopup.Close() );
			}
		}
		
		// Update sale times remaining
		if (isSaleActive)
		{
			// Refreshed every frame while a sale runs, so the countdown stays current.
			coinSaleActiveTimeRemainingLabel.text = Utilities.GetTimeRemainingString(DatabaseManager.TunableDB.TunableData.SaleActive.GetSaleMinutesRemaining());
			buckSaleActiveTimeRemainingLabel.text = Utilities.GetTimeRemainingString(DatabaseManager.TunableDB.TunableData.SaleActive.GetSaleMinutesRemaining());
		}
	}
	
    protected override void OnShow()
	{
        base.OnShow();
		
		//Check if sale is active
		isSaleActive = false;
		// Either the tunable sale window or the test flag turns on the sale banners and
		// countdowns.
		isSaleActive = DatabaseManager.TunableDB.TunableData.SaleActiveAndroid.IsSaleCurrentlyActive() || DatabaseManager.TestSaleActive;
		if (isSaleActive)
		{
			// Get time remaining in sale
			coinSaleActiveTimeRemainingLabel.text = Utilities.GetTimeRemainingString(DatabaseManager.TunableDB.TunableData.SaleActive.GetSaleMinutesRemaining());
			buckSaleActiveTimeRemainingLabel.text = Utilities.GetTimeRemainingString(DatabaseManager.TunableDB.TunableData.SaleActive.GetSaleMinutesRemaining());
		}
		
		// Make correct tab active on the left side menu
		switch (page)
		{
			case Page.Coins:
				coinTab.SetMenuSelected(true);
				buckTab.SetMenuSelected(false);
				ticketTab.SetMenuSelected(false);
				
				break;
			
			case Page.SeltaLor:
				coinTab.SetMenuSelected(false);
				buckTab.SetMenuSelected(true);
				ticketTab.SetMenuSelected(false);
				
				break;
			
			case Page.Tickets:
				coinTab.SetMenuSelected(false);
				buckTab.SetMenuSelected(false);
				ticketTab.SetMenuSelected(true);
				
				break;
		}
		
		SetPageTitle();
		
		// Assume user will have no internet connection
		showingOfflineConnectionItems = true;
		getMoreCoins.gameObject.SetActive(true);
		getMoreBucks.gameObject.SetActive(true);
		
		// Check internet connection to determine what type of purchase buttons to show
		// ---------------------------------------------------------------------------------------
		if (DerbyNetwork.Instance.HasInternetConnection() == false)
		{
			ShowNoConnectionItems();
			ShowSelectedStorePage();
		}
		else
		{
			currencyStorePanelBacking.gameObject.SetActive(false);
			noConnectionLabelCoins.gameObject.SetActive(false);
			noConnectionLabelBucks.gameObject.SetActive(false);
			noConnectionLabelTickets.gameObject.SetActive(false);
			
			// If the IAP data is synced, configure and open the store
			if (DatabaseManager.IAPManager.IapsSynced)
			{
				// When the data is already synced, the slots fill at once. Otherwise all three
				// pages stay hidden until GetIAPs calls back, so unfilled slots are never shown.
				OnIapsReadyCallback(true);
			}
			else
			{
				coinPageRoot.SetActive(false);
				buckPageRoot.SetActive(false);
				ticketPageRoot.SetActive(false);
				
				DatabaseManager.IAPManager.GetIAPs(OnIapsReadyCallback);
			}
		}
	}
	
	private void ShowNoConnectionItems()
	{
		// Hide all items except the first Tickets item
		ticketUiItems[0].ShowTicketItem(DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0]);
		
		for (int i = 1; i < ticketUiItems.Length; ++i)
		{
			ticketUiItems[i].gameObject.SetActive(false);
		}
		
		for (int i = 0; i < ticketUiItems.Length; ++i)
		{
			coinUiItems[i].gameObject.SetActive(false);
			buckUiItems[i].gameObject.SetActive(false);
		}
		
		noConnectionLabelCoins.gameObject.SetActive(true);
		noConnectionLabelBucks.gameObject.SetActive(true);
		noConnectionLabelTickets.gameObject.SetActive(true);
		showingOfflineConnectionItems = true;
		
		currencyStorePanelBacking.gameObject.SetActive(true);
		getMoreCoins.gameObject.SetActive(false);
		getMoreBucks.gameObject.SetActive(false);
	}
	
	private void SetPageTitle()
	{
		// Change title to match selected page
		switch (page)
		{
			case Page.Coins:			
				headerLabel.text = "COINS";
				
				break;
			
			case Page.SeltaLor:
				headerLabel.text = "SELTALOR";
				
				break;
			
			case Page.Tickets:
				headerLabel.text = "TICKETS";
				
				break;
		}
	}
	
	private void ShowSelectedStorePage()
	{
		// Started on ScreenManager rather than on this component, so it can run even while this
		// screen's object is inactive.
		ScreenManager.Instance.StartCoroutine(ShowSelectedStorePageCoroutine());
	}
	
	private IEnumerator ShowSelectedStorePageCoroutine()
	{
		// Wait a frame to make sure OnHide has been called on any existing screen
		yield return new WaitForEndOfFrame();
		
		// The analytics event records which screen was current when the page opened.
		Dictionary<string, string> internalFlurryParams = new Dictionary<string, string>
		{
			{ FlurryEvents.CurrentScreen, ScreenManager.GetCurrentScreenName() }
		};
		
		SetPageTitle();
		
		// Hide sale text
		coinSaleActive.SetActive(false);
		buckSaleActive.SetActive(false);
		
		// Show selected page
		switch (page)
		{
			case Page.Coins:
				coinTab.SetMenuSelected(true);
				buckTab.SetMenuSelected(false);
				ticketTab.SetMenuSelected(false);
				
				coinPageRoot.SetActive(true);
				if (isSaleActive)
				{
					coinSaleActive.SetActive(true);
				}
				buckPageRoot.SetActive(false);
				ticketPageRoot.SetActive(false);
				
				FlurryEvents.LogEvent(FlurryEvents.Coins_Store, internalFlurryParams);
				
				break;
			
			case Page.SeltaLor:
				coinTab.SetMenuSelected(false);
				buckTab.SetMenuSelected(true);
				ticketTab.SetMenuSelected(false);
				
				buckPageRoot.SetActive(true);
				if (isSaleActive)
				{
					buckSaleActive.SetActive(true);
				}
				coinPageRoot.SetActive(false);
				ticketPageRoot.SetActive(false);
				
				FlurryEvents.LogEvent(FlurryEvents.SeltaLor_Store, internalFlurryParams);
				
				break;
			
			case Page.Tickets:
				coinTab.SetMenuSelected(false);
				buckTab.SetMenuSelected(false);
				ticketTab.SetMenuSelected(true);
				
				ticketPageRoot.SetActive(true);
				coinPageRoot.SetActive(false);
				buckPageRoot.SetActive(false);
				
				FlurryEvents.LogEvent(FlurryEvents.Tickets_Store, internalFlurryParams);
				
				break;
		}
	}
	
	private IEnumerator GiveReward()
	{
		yield return new WaitForSeconds(1.5f);
		
		// The tickets page grants no currency but still shows the reward popup and syncs the user.
		if (CurrentPage == Page.Coins)
		{
			DatabaseManager.ActiveUser.Coins += AdManager.adRewardCoins;
		}
		else if (CurrentPage == Page.SeltaLor)
		{
			DatabaseManager.ActiveUser.SeltaLor += AdManager.adRewardSeltaLor;
		}
		
		var fbPopup = PopupFactory.CreateModalPopup(Localization.instance.Get("$Video_Ad_Reward"), "Reward Received!", new Vector2(200, 200), PopupButtons.OK);
		fbPopup.GetResult(result => 
			{
				fbPopup.Close();
			}
		);
		
		// Update user server-side
		DerbyNetwork.Instance.UpdateUserTrackerData();
	}
	
	public void OnGetFreeStuffClicked()
	{
		if (AdManager.IsRewardedVideoAvailable())
		{
			AdManager.ShowRewardVideo(RewardVideoCallback);
		}
		else
		{
			AdManager.DisplayNoAdsAvailablePopup();
		}
	}
	
	private void RewardVideoCallback (bool success)
	{
		if (success)
		{
			// On success the reward is granted after the coroutine's 1.5 s delay; on failure the
			// no-ads popup is shown.
			StartCoroutine(GiveReward());
		}
		else
		{
			AdManager.DisplayNoAdsAvailablePopup();
		}
	}
	
	private void OnIapsReadyCallback(bool success)
	{
		if(success)
		{
			// Clearing the offline flag arms the connection-loss check in OnUpdate.
			showingOfflineConnectionItems = false;
			
			// Show all the coin store items we have active
			int currIndex = 0;
			// Fills slots in order with available items only and stops when the slots run out. For
			// example, with four slots and items A, B (unavailable), C, D, E, F, the slots hold A,
			// C, D and E, and F is not shown. Slots after the last filled one are left as they
			// were.
			foreach(var item in DatabaseManager.CoinIAPs.CoinItems)
			{
				if(item.IsAvailable)
				{
					coinUiItems[currIndex].ShowCoinItem(item);
					coinUiItems[currIndex].gameObject.SetActive(true);

					currIndex++;
					if(currIndex >= coinUiItems.Length) { break; }
				}
			}
			
			// Show all the mlbuck store items we have active
			currIndex = 0;
			foreach(var item in DatabaseManager.MLBuckIAPs.MLBuckItems)
			{
				if(item.IsAvailable)
				{
					buckUiItems[currIndex].ShowBuckItem(item);
					buckUiItems[currIndex].gameObject.SetActive(true);

					currIndex++;
					if(currIndex >= buckUiItems.Length) { break; }
				}
			}	
			
			// Show all the ticket powerup items we have
			currIndex = 0;
			// Ticket items fill the slots with no availability check.
			foreach(var item in DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems)
			{
				ticketUiItems[currIndex].ShowTicketItem(item);
				ticketUiItems[currIndex].gameObject.SetActive(true);

				currIndex++;
				if(currIndex >= ticketUiItems.Length) { break; }
			}
			
			ShowSelectedStorePage();
		}
		else
		{
			// If fetching the data fails, the store falls back to the offline layout.
			showingOfflineConnectionItems = true;
			ShowNoConnectionItems();
			ShowSelectedStorePage();
		}
	}
	
	public enum Page
	{
		Coins,
		SeltaLor,
		Tickets
	}
}
