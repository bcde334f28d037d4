/*
 * Runs the options screen. It wires toggle widgets for Facebook, controls, music, SFX and the
 * CYVERA account, and restores store purchases. m_toggleStates is a working copy of the user's
 * settings, indexed by eSettings. It is filled in OnStart, changed by each toggle handler, and
 * written back and saved only in OnBackClicked. TransitionIn changes the layout when the Hud
 * screen is active, may reconnect to the server, and subscribes to Google billing events that
 * TransitionOut removes. Restoring runs OnRetrievePurchasesClicked, then GoogleIAB.init, then
 * billingSupported and queryInventory, then queryInventorySucceeded or queryInventoryFailed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class Options : ScreenBase
{
	/// <summary>
	/// Each value is an index into both m_toggleStates and ActiveUser.Settings, so renumbering one
	/// changes which stored slot that toggle reads and writes.
	/// </summary>
	public enum eSettings : int
	{
		Facebook = 0,
		Controls = 1,
		Music = 2,
		SFX = 3,
		CYVERAAccount = 4
	}

	public Option m_optionFacebook;
	public Option m_optionCYVERAAccount;
	public Option m_optionControls;
	public Option m_optionMusic;
	public Option m_optionSFX;

	public GameObject	m_creditsButton;
	public GameObject	m_restoreButton;
	public GameObject	m_tutorialButton;
	
	public UILabel m_versionLabel;
	
	/// <summary>
	/// Set true only when the tutorial is started from its popup, and cleared on every
	/// TransitionIn; TransitionOutComplete reads it to tell the loading screen that this screen has
	/// finished leaving.
	/// </summary>
	private bool m_toInGame;
	/// <summary>
	/// Holds 1 for on and 0 for off per eSettings slot. The Facebook and CYVERAAccount slots are
	/// written here, but their toggle positions are driven by the user's HasLoggedInWith flags.
	/// </summary>
	private List<int> m_toggleStates;
	
	public override void OnStart()
	{
		m_optionFacebook.m_onButtonReleased += OnFacebookReleased;
		m_optionControls.m_onButtonReleased += OnControlsReleased;
		m_optionMusic.m_onButtonReleased += OnMusicReleased;
		m_optionSFX.m_onButtonReleased += OnSFXReleased;
		m_optionCYVERAAccount.m_onButtonReleased += OnCYVERAAccountReleased;

		// Both positions of the controls toggle share the green colour, because each position
		// selects a control style (B or A in OnControlsReleased).
		m_optionControls.ColorOn = m_optionControls.ColorGreen;
		m_optionControls.ColorOff = m_optionControls.ColorGreen;
		m_optionControls.ColorDefault = m_optionControls.ColorRed;

		m_versionLabel.text = string.Format("Game Version: {0}", ObjectPersistence.User.CURRENT_VERSION);
		
		// A new list copied from the user's settings, so toggling never touches the saved record
		// until back is pressed; SetDefaults reads this list and must follow.
		m_toggleStates = new List<int>(DatabaseManager.ActiveUser.Settings);
		SetDefaults();
	}
	
	public override void TransitionIn()
	{
		m_toInGame = false;
		// Only the controls slot is re-read from saved settings on each entry; the other slots
		// keep what earlier handlers left in them.
		m_toggleStates[(int)eSettings.Controls] = DatabaseManager.ActiveUser.Settings[(int)eSettings.Controls];
		bool on = m_toggleStates[(int)eSettings.Controls] == 1;
		m_optionControls.ForceButtonPositionWithoutCallback(on);

		// An active Hud screen is taken to mean the screen was opened from a running game;
		// OnBackClicked uses the same test to choose where to return.
		bool isFromInGame = ScreenManager.GetLoadedScreen("Hud").gameObject.activeSelf;
		
		if (isFromInGame)
		{
			m_creditsButton.SetActive(false);
			m_restoreButton.SetActive(false);
			m_tutorialButton.SetActive(false);

			m_optionFacebook.Switchable = false;
			m_optionCYVERAAccount.Switchable = false;
		}
		else
		{
			m_creditsButton.SetActive(true);
			m_restoreButton.SetActive(true);
			m_tutorialButton.SetActive(true);

			m_optionFacebook.Switchable = true;
			m_optionCYVERAAccount.Switchable = true;

			CurrencyBar.Hide();
			
			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				// Reconnects only for a user who logged in before with either service and is not
				// currently logged in.
				if (DatabaseManager.ActiveUser.HasLoggedInWithFacebook || DatabaseManager.ActiveUser.HasLoggedInWithCYVERA)
				{
					if (!DerbyNetwork.Instance.IsLoggedIn())
					{
						// The popup's timeout callback unsubscribes the connect handler, so a late
						// connect result after the timeout is ignored.
						PopupFactory.CreateLabelPopup("Connecting to server...", DerbyNetwork.TIMEOUT_SEC, "Failed to connect to server.", ((string str)=>
						{
							DerbyNetwork.Instance.SmartFoxConnectedAction -= SmartFoxConnectedAction;
						}));
						
						// Subscribed before Connect so the result cannot arrive before the handler
						// is attached.
						DerbyNetwork.Instance.SmartFoxConnectedAction += SmartFoxConnectedAction;
						DerbyNetwork.Instance.Connect(false);
					}
				}
			}
		}
		
		// Added on every entry and removed in TransitionOut; the two must stay paired or billing
		// handlers would run more than once per event.
		Prime31.GoogleIABManager.billingSupportedEvent += billingSupported;
		Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupported;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceeded;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailed;
		
		// Without internet both login toggles show off, but the stored login flags are left
		// unchanged.
		if(DerbyNetwork.Instance.HasInternetConnection())
		{
			m_optionFacebook.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithFacebook);
			m_optionCYVERAAccount.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithCYVERA);
		}
		else
		{
			m_optionFacebook.ForceButtonPositionWithoutCallback(false);
			m_optionCYVERAAccount.ForceButtonPositionWithoutCallback(false);
		}
		
		base.TransitionIn();
	}
	
	public override void TransitionOutComplete()
	{
		base.TransitionOutComplete();
		
		if (m_toInGame)
		{
			(ScreenManager.GetLoadedScreen("LoadingScreen") as LoadingScreen).PreviousTransOutComplete();
		}
	}
	
	/// <summary>
	/// Handles a single connect result: it unsubscribes itself, closes the connecting popup after a
	/// short delay, and shows an error only when the connection failed.
	/// </summary>
	void SmartFoxConnectedAction (bool result)
	{
		StartCoroutine(ClosePopup());

		DerbyNetwork.Instance.SmartFoxConnectedAction -= SmartFoxConnectedAction;
		
		if(!result)
		{
			ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error",  new Vector2(200, 200), PopupButtons.OK);
			popup.GetResult( (PopupResult close) =>
			{
				popup.Close();
			});
		}
	}
	
	System.Collections.IEnumerator ClosePopup()
	{
		// Waits 0.1 seconds before closing all label popups, including the one shown by
		// TransitionIn.
		yield return new WaitForSeconds(0.1f);

		PopupFactory.CloseAllLabelPopups();
	}
	
	public override void TransitionOut()
	{
		Prime31.GoogleIABManager.billingSupportedEvent -= billingSupported;
		Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupported;
		Prime31.GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceeded;
		Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailed;
		
		base.TransitionOut();
	}
	
	
	private void SetDefaults()
	{
		// A stored 1 means on; any other value leaves the toggle off.
		bool on = m_toggleStates[(int)eSettings.Controls] == 1;
		m_optionControls.SetButtonState(on);
		
		on = m_toggleStates[(int)eSettings.Music] == 1;
		m_optionMusic.SetButtonState(on);
		
		on = m_toggleStates[(int)eSettings.SFX] == 1;
		m_optionSFX.SetButtonState(on);
	}
	
	private void OnFacebookReleased(bool on)
	{
		// The slot is recorded at once and reverted to 0 below if there is no connection.
		m_toggleStates[(int)eSettings.Facebook] = on ? 1 : 0;
		if (on)
		{
			//login
			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				PopupFactory.CreateLabelPopup("Connecting to server...", DerbyNetwork.TIMEOUT_SEC, "Failed to connect to server.");
				DerbyNetwork.Instance.Connect(false);

				// The login result arrives later in FacebookLoginHandler, which closes the
				// connecting popup and re-syncs the toggles.
				DerbyNetwork.Instance.RequestFacebookLogin(FacebookLoginHandler);
			}
			else
			{
				m_optionFacebook.SetButtonState(false);
				DatabaseManager.ActiveUser.HasLoggedInWithFacebook = false;
				m_toggleStates[(int)eSettings.Facebook] = 0;
				
				ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error",  new Vector2(200, 200), PopupButtons.OK);
				popup.GetResult( (PopupResult result) =>
				                {
					popup.Close();
				});
			}
		}
		else
		{
			// Logging out clears and saves the flag at once, unlike the toggle states, which are
			// saved only on back.
			DatabaseManager.ActiveUser.HasLoggedInWithFacebook = false;
			DatabaseManager.UserDb.SaveList();
			DerbyNetwork.Instance.FacebookLogout();
		}
	}
	
	private void OnCYVERAAccountReleased(bool on)
	{
		m_toggleStates[(int)eSettings.CYVERAAccount] = on ? 1 : 0;
		if (on)
		{
			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				// No connecting popup is shown here, but CYVERALoginCallback still closes all
				// label popups.
				DerbyNetwork.Instance.Connect(false);
				DerbyNetwork.Instance.RequestCYVERAManualLogin(CYVERALoginCallback);
			}
			else
			{
				DatabaseManager.ActiveUser.HasLoggedInWithCYVERA = false;
				m_optionCYVERAAccount.SetButtonState(false);
				m_toggleStates[(int)eSettings.CYVERAAccount] = 0;

				ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error",  new Vector2(200, 200), PopupButtons.OK);
				popup.GetResult( (PopupResult result) =>
				                {
					popup.Close();
				});
			}
		}
		else
		{
			// Logging out also clears the stored ID and fingerprint before saving.
			DerbyNetwork.Instance.CYVERALogout();
			
			DatabaseManager.ActiveUser.HasLoggedInWithCYVERA = false;
			DatabaseManager.ActiveUser.CyveraID = 0;
			DatabaseManager.ActiveUser.CyveraFingerprint = string.Empty;
			DatabaseManager.UserDb.SaveList();
		}
	}
	
	/// <summary>
	/// Updates the login flag from the result, then forces both toggles to match the flags and
	/// shows the Options screen again. For example, a cancelled login sets the flag false, so the
	/// toggle springs back to off.
	/// </summary>
	void CYVERALoginCallback(LoginResult result)
	{
		PopupFactory.CloseAllLabelPopups();
		
		switch (result)
		{
			case LoginResult.Success:
				DatabaseManager.ActiveUser.HasLoggedInWithCYVERA = true;
				DatabaseManager.UserDb.SaveList();
				break;
			
			case LoginResult.Cancel:
				DatabaseManager.ActiveUser.HasLoggedInWithCYVERA = false;
				DatabaseManager.UserDb.SaveList();
				break;
			
			case LoginResult.Failure:
				// On failure only the PlayerPrefs key is zeroed; HasLoggedInWithCYVERA is not
				// touched, so the toggle returns to its previous position.
				PlayerPrefs.SetInt("CYVERAAccount", 0);
			
				ModalPopup popup = PopupFactory.CreateModalPopup("Failed to login", "Failure",  new Vector2(200, 200), PopupButtons.OK);
				popup.GetResult( (PopupResult popupResult) =>
				                {
					popup.Close();
				});
				break;
		}
		
		m_optionFacebook.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithFacebook);
		m_optionCYVERAAccount.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithCYVERA);

		ScreenManager.ShowScreen("Options");		
	}
	
	void FacebookLoginHandler(LoginResult result)
	{
		PopupFactory.CloseAllLabelPopups();
		
		switch (result)
		{
			case LoginResult.Success:
				DatabaseManager.ActiveUser.HasLoggedInWithFacebook = true;
				DatabaseManager.UserDb.SaveList();
				break;
			
			case LoginResult.Cancel:
				DatabaseManager.ActiveUser.HasLoggedInWithFacebook = false;
				DatabaseManager.UserDb.SaveList();
				break;
			
			case LoginResult.Failure:
				DatabaseManager.ActiveUser.HasLoggedInWithFacebook = false;
				DatabaseManager.UserDb.SaveList();

				ModalPopup popup = PopupFactory.CreateModalPopup("Failed to access Facebook", "Failure",  new Vector2(200, 200), PopupButtons.OK);
				popup.GetResult( (PopupResult popupResult) =>
				                {
					popup.Close();
				});
				break;
		}
		
		// Re-syncs both toggles from the flags, so a cancelled or failed login moves the Facebook
		// toggle back to off.
		m_optionFacebook.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithFacebook);
		m_optionCYVERAAccount.ForceButtonPositionWithoutCallback(DatabaseManager.ActiveUser.HasLoggedInWithCYVERA);
		
		ScreenManager.ShowScreen("Options");
	}
	
	private void OnControlsReleased(bool on)
	{
		// On selects control style B and off selects style A, applied immediately.
		m_toggleStates[(int)eSettings.Controls] = on ? 1 : 0;
		if (on)
		{
			InputMechanicManager.Instance.SetControlStyle(InputMechanicManager.ControlStyle.B);
		}
		else
		{
			InputMechanicManager.Instance.SetControlStyle(InputMechanicManager.ControlStyle.A);
		}

		// Logs the analytics event only when the new value differs from the saved setting. With 0
		// saved, toggling on logs "2 Touch", back off logs nothing, and on again logs a second
		// time, since Settings is only updated on back.
		if(DatabaseManager.ActiveUser.Settings[(int)eSettings.Controls] != m_toggleStates[(int)eSettings.Controls])
		{
			string controlType = "1 Touch";
			
			if(on)
			{
				controlType = "2 Touch";
			}
			
			Dictionary<string, string> flurryParams = new Dictionary<string, string>
			{
				{FlurryEvents.Controls_PType, controlType},
				{FlurryEvents.Controls_PFrom, "Options"},
			};
			
			FlurryEvents.LogEvent(FlurryEvents.Controls, flurryParams);
		}
	}
	
	private void OnMusicReleased(bool on)
	{
		// Volume is applied at once, at 1 for on and 0 for off; the choice persists only through
		// OnBackClicked.
		m_toggleStates[(int)eSettings.Music] = on ? 1 : 0;
		if (on)
		{
			AudioController.SetCategoryVolume("USER_MUSIC", 1);
		}
		else
		{
			AudioController.SetCategoryVolume("USER_MUSIC", 0);
		}

	}
	
	private void OnSFXReleased(bool on)
	{
		m_toggleStates[(int)eSettings.SFX] = on ? 1 : 0;
		if (on)
		{
			AudioController.SetCategoryVolume("USER_SFX", 1);
		}
		else
		{
			AudioController.SetCategoryVolume("USER_SFX", 0);
		}

	}
	
	/// <summary>
	/// Copies every working slot into the user's settings by index and saves, then returns to the
	/// pause menu when the Hud is active, or to the main menu otherwise.
	/// </summary>
	private void OnBackClicked()
	{
		for (int i = 0; i < m_toggleStates.Count; ++i)
		{
			DatabaseManager.ActiveUser.Settings[i] = m_toggleStates[i];
		}
		
		DatabaseManager.UserDb.SaveList();

		bool isFromInGame = ScreenManager.GetLoadedScreen("Hud").gameObject.activeSelf;

		if (isFromInGame)
		{
			// Blocking so we don't get HUD exposed.
			ScreenManager.ShowScreen("PauseMenu", true);
		}
		else
		{
			// Restores the currency bar that TransitionIn hid for the main-menu case.
			CurrencyBar.Show();
			// Blocking - see above.
			ScreenManager.ShowScreen("MainMenu", true);
		}
	}

	private void OnCreditsClicked()
	{
		ScreenManager.ShowScreen("Credits");
	}
	
	private void OnTutorialClicked()
	{
		ModalPopup popup = PopupFactory.CreateModalPopup("Start tutorial?", "Tutorial",  new Vector2(200, 200), PopupButtons.YesNo);
		popup.GetResult( (PopupResult result) =>
		                {
			if (result == PopupResult.Yes)
			{
				// On Yes, the tutorial is set up as single player, the loading screen is shown,
				// and m_toInGame is set so TransitionOutComplete notifies that screen.
				GameMode.SetPlayMode(ePlayMode.SinglePlayer);
				GameMode.SetGameMode(eGameMode.Tutorial);
				ScreenManager.ShowScreen("LoadingScreen");
				m_toInGame = true;
			}
			
			popup.Close();
		});
	}
	
	private void OnRetrievePurchasesClicked()
	{
		if(DerbyNetwork.Instance.HasInternetConnection())
		{
			// The outcome arrives through the billing events subscribed in TransitionIn, so the
			// handlers only run while this screen is showing.
			Prime31.GoogleIAB.init(DerbyNetwork.GetIABKey());
		}
		else
		{
			ModalPopup popup = PopupFactory.CreateModalPopup("Unable to connect to the network.", "Error",  new Vector2(200, 200), PopupButtons.OK);
			popup.GetResult( (PopupResult result) =>
			                {
				popup.Close();
			});
		}
	}
	
	private void billingSupported()
	{
		// Queries the store for every ticket multiplier product ID, in list order.
		string[] purchasedItems = new string[DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems.Count];
		
		for(int i = 0; i < DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems.Count; i++)
		{
			purchasedItems[i] = DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[i].ProductID;
		}
		
		Prime31.GoogleIAB.queryInventory(purchasedItems);

	}
	
	private void billingNotSupported(string message)
	{
		PopupFactory.CloseAllLabelPopups();
		
		ModalPopup popup = PopupFactory.CreateModalPopup("Billing not supported.", "Failure",  new Vector2(200, 200), PopupButtons.OK);
		AudioController.Play("UI_Error");
		
		popup.GetResult( (PopupResult result) =>
		                {
			popup.Close();
		});
	}
	
	private void queryInventorySucceeded(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skuInfo)
	{
		PopupFactory.CloseAllLabelPopups();
		bool needSave = false;
		foreach(Prime31.GooglePurchase purchase in purchases)
		{
			// Item 0 restores the ticket doubler and item 1 the double doubler, so the list must
			// hold at least two items here; the user is saved only if one of them was found.
			if(purchase.productId == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID)
			{
				DatabaseManager.ActiveUser.RestoreTicketDoubler();
				needSave = true;
			}
			else if(purchase.productId == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[1].ProductID)
			{
				DatabaseManager.ActiveUser.RestoreDoubleDoubler();
				needSave = true;
			}
		}
		
		if(needSave)
		{
			DatabaseManager.UserDb.SaveList();
		}
		
		PopupFactory.CloseAllLabelPopups();
		
		ModalPopup popup = PopupFactory.CreateModalPopup("Restore transactions succeeded.", "Success",  new Vector2(200, 200), PopupButtons.OK);
		popup.GetResult( (PopupResult result) =>
		                {
			popup.Close();
		});

		
		// Every other owned product is consumed, while the two multiplier products are skipped and
		// stay owned.
		foreach(Prime31.GooglePurchase purchase in purchases)
		{
			if(purchase.productId == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[0].ProductID
				|| purchase.productId == DatabaseManager.TicketMultiplierIAPs.TicketMultiplierItems[1].ProductID)
			{
				continue;
			}
			
			Prime31.GoogleIAB.consumeProduct(purchase.productId);
		}
	}
	
	private void queryInventoryFailed(string message)
	{
		PopupFactory.CloseAllLabelPopups();
		
		// The popup text comes from the error database entry posted under this code.
		ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(20001), new Vector2(200, 200), PopupButtons.OK);
		
		AudioController.Play("UI_Error");
		
		popup.GetResult( (PopupResult result) =>
		                {
			popup.Close();
		});
	}
}
