/*
 * Runs the store screen, where the player browses items in a scrolling NGUI grid, checks the
 * centered ones and buys them with the two balances. Tab clicks and TransitionIn go through
 * SetStoreState, which rebuilds the grid through PopulateStoreItems and flags a deferred
 * reposition. OnUpdate handles that reposition on the next frame and tracks which child is
 * centered. Clicks on the centered item toggle its check and enable or disable the purchase button
 * by affordability. OnPurchaseClicked charges the checked items through the active user, saves,
 * and refreshes the balance displays.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;
using CYVERA.Network;

public class Store : ScreenBase
{

	public YourCurrencyButton m_SeltaLor;
	public YourCurrencyButton m_coins;
	public UILabel m_itemLabel;

	public GameObject m_YearOptionPrefab;
	public GameObject m_StoreItemPrefab;
	public GameObject m_StoreItemPanel;

	public MenuButtonType m_ButtonPurchase;

	public MenuButtonType m_buttonPlayers;
	public MenuButtonType m_buttonBats;
	public MenuButtonType m_buttonCleats;
	public MenuButtonType m_buttonGloves;
	public MenuButtonType m_buttonConsumables;


	public enum eStoreState
	{
		None,
		Players,
		Bats,
		Cleats,
		Gloves,
		Consumables,
		YearSelect
	};

	/// <summary>
	/// Running count of items added to the grid in the current state, shown as the denominator of
	/// the "n/count" label.
	/// </summary>
	int m_storeItemsCount;
	/// <summary>
	/// Year whose players are listed in the Players state; set from a clicked year option or from
	/// the StoreYearForced pref.
	/// </summary>
	int m_yearSelected = 2012;
	/// <summary>
	/// Picks how OnUpdate shifts the grid: true uses the parent's x offset, false snaps the panel
	/// back to x 0. SetStoreState clears it before each rebuild.
	/// </summary>
	bool m_offScreenGridUpdate = true;
	/// <summary>
	/// Player id to scroll to after the next Players rebuild; -1 means none and is restored once
	/// the scroll starts.
	/// </summary>
	int m_forceSelectPlayerId = -1;

	/// <summary>
	/// Set by PopulateStoreItems so the grid is laid out a frame later in OnUpdate, after the newly
	/// added children exist.
	/// </summary>
	bool m_UpdateGridNextFrame;
	/// <summary>
	/// Holds only StoreItem entries in grid order; year options are never added here.
	/// </summary>
	List<StoreItem> m_storeItems = new List<StoreItem>();

	/// <summary>
	/// Centered grid child this frame and the one last marked centered; comparing them detects a
	/// change in OnUpdate.
	/// </summary>
	GameObject m_centerItem;
	GameObject m_centerItemOld;

	ModalPopup m_popup;

	Store.eStoreState m_storeState = eStoreState.None;

	StoreItem m_checkedItem;
	MenuButtonType m_selectedButton;

	/// <summary>
	/// One flag per eStoreState value (7 in all), indexed by the state's int, to limit a state to
	/// one checked item.
	/// </summary>
	bool[] m_restrictModeToSingleItemSelected = new bool[7] {false, false, false, false, false, false, false};

	public override void OnUpdate()
	{
		if (m_UpdateGridNextFrame)
		{
			m_UpdateGridNextFrame = false;

			float offset = 0.0f;
			if (m_offScreenGridUpdate)
			{
				m_offScreenGridUpdate = true;
				offset = m_StoreItemPanel.transform.parent.localPosition.x;
			}
			else
			{
				// Negating the panel's x makes the shift below land the panel at x 0.
				offset = m_StoreItemPanel.transform.localPosition.x * -1;
			}
			
			// Adjust position of grid
			Vector3 pos = m_StoreItemPanel.transform.localPosition;
			pos.x += offset;
			m_StoreItemPanel.transform.localPosition = pos;

			Vector4 clipRange = m_StoreItemPanel.GetComponent<UIPanel>().clipRange;
			// The clip window moves the opposite way to the panel so the same region stays
			// visible.
			clipRange.x -= offset;
			m_StoreItemPanel.GetComponent<UIPanel>().clipRange = clipRange;

			m_StoreItemPanel.GetComponent<UIGrid>().Reposition();

			m_StoreItemPanel.GetComponent<UICenterOnChild>().Recenter();

			if (m_forceSelectPlayerId != -1 && m_storeState == eStoreState.Players)
			{
				// Starts at -1 so the first increment gives index 0. If no id matches, it ends on
				// the last index.
				int newPos = -1;
				foreach (StoreItem item in m_storeItems)
				{
					newPos++;
					if (item.ID == m_forceSelectPlayerId)
					{
						m_itemLabel.text = string.Format("{0}/{1}", item.ItemNumber, m_storeItemsCount);
						break;
					}
				}

				pos = m_StoreItemPanel.transform.localPosition;
				// Moves the panel by one cell width per index, e.g. cellWidth 200 and index 3 give
				// x = -600.
				pos.x = -(m_StoreItemPanel.GetComponent<UIGrid>().cellWidth * newPos);
				SpringPanel.Begin(m_StoreItemPanel, pos, 999).onFinished = ForceSelectPlayerFinished;

				m_forceSelectPlayerId = -1;
			}
		}
		
		// In year mode this keeps exactly one YearOption flagged Centred, the one the grid
		// currently centers.
		if (m_storeState == eStoreState.YearSelect)
		{
			GameObject centerItem = m_StoreItemPanel.GetComponent<UICenterOnChild>().centeredObject;
			YearOption centerOption = centerItem.GetComponent<YearOption>();
			if (!centerOption.Centred)
			{
				foreach (Transform child in m_StoreItemPanel.transform)
				{
					child.gameObject.GetComponent<YearOption>().Centred = false;
				}
				centerOption.Centred = true;
			}
		}
		else
		{
			m_centerItem = m_StoreItemPanel.GetComponent<UICenterOnChild>().centeredObject;
			// Acts only when the centered child changes: unmark the previous one, mark the new one
			// and update the label.
			if (m_centerItem != m_centerItemOld)
			{
				if(m_centerItemOld != null)
				{
					m_centerItemOld.GetComponent<StoreItem>().SetCentered(false);
				}
				m_centerItemOld = m_centerItem;
				m_centerItem.GetComponent<StoreItem>().SetCentered(true);
				OnStoreItemDragFinished();
			}
		}
	}

	/// <summary>
	/// Called when the forced scroll ends, so the center logic picks up the player it landed on.
	/// </summary>
	void ForceSelectPlayerFinished()
	{
		m_StoreItemPanel.GetComponent<UICenterOnChild>().Recenter();
		m_centerItem = m_StoreItemPanel.GetComponent<UICenterOnChild>().centeredObject;
	}

	public override void TransitionIn ()
	{
		// The StoreState pref is one-shot and read as the enum's int; a missing key gives 5, which
		// is Consumables.
		eStoreState newStoreState = (Store.eStoreState)PlayerPrefs.GetInt("StoreState", 5);
		PlayerPrefs.DeleteKey("StoreState");

		if (newStoreState == eStoreState.Players)
		{
			// Resetting to None makes sure SetStoreState rebuilds, since it ignores a state equal
			// to the current one. The forced year and player id read as 0 when their keys are
			// absent.
			m_storeState = eStoreState.None;
			m_yearSelected = PlayerPrefs.GetInt("StoreYearForced");
			PlayerPrefs.DeleteKey("StoreYearForced");	

			m_forceSelectPlayerId = PlayerPrefs.GetInt("StorePlayerIdForced");
			PlayerPrefs.DeleteKey("StorePlayerIdForced");		
		}

		SetStoreState(newStoreState);

		// Starts disabled because nothing is checked after a rebuild.
		m_ButtonPurchase.SetState(MenuButtonType.eButtonState.Disabled);
		RefreshCoinsAndSeltaLor();
		base.TransitionIn ();
	}

	public override void TransitionOut ()
	{
		base.TransitionOut ();
	}

	void RefreshCoinsAndSeltaLor() 
	{
		RefreshCoins();
		RefreshSeltaLor();
	}

	void RefreshCoins() 
	{
		m_coins.Refresh();
	}

	void RefreshSeltaLor() 
	{
		m_SeltaLor.Refresh();
	}

	/// <summary>
	/// Writes the "n/count" label for the centered child. Year mode uses the year's position among
	/// unlocked years, and other modes use the StoreItem's ItemNumber.
	/// </summary>
	void OnStoreItemDragFinished() 
	{
		if (m_storeState == eStoreState.YearSelect)
		{
			foreach (Transform child in m_StoreItemPanel.transform)
			{
				child.gameObject.GetComponent<YearOption>().Centred = false;
			}

			GameObject centerItem = m_StoreItemPanel.GetComponent<UICenterOnChild>().centeredObject;
			YearOption centerOption = centerItem.GetComponent<YearOption>();
			m_itemLabel.text = string.Format("{0}/{1}", centerOption.YearNumber, m_storeItemsCount);
			centerOption.Centred = true;
		}
		else
		{
			m_itemLabel.text = string.Format("{0}/{1}", m_centerItem.GetComponent<StoreItem>().ItemNumber, m_storeItemsCount);
		}
	}

	/// <summary>
	/// Does nothing when the state is unchanged. Otherwise it retargets the tab highlight and the
	/// button label and rebuilds the grid. None and Consumables both fall through to the
	/// Consumables tab and the PURCHASE label.
	/// </summary>
	void SetStoreState(Store.eStoreState state) 
	{
		if (m_storeState != state)
		{
			// Cleared so the first centered child after the rebuild counts as a change in
			// OnUpdate.
			m_centerItemOld = null;

			m_storeState = state;

			MenuButtonType newSelectedButton = m_buttonConsumables;

			m_itemLabel.gameObject.SetActive(true);
			string btnLabel = "PURCHASE";

			if (state == eStoreState.Bats)
			{
				newSelectedButton = m_buttonBats;
			}
			else if (state == eStoreState.Cleats)
			{
				newSelectedButton = m_buttonCleats;
			}
			else if (state == eStoreState.Gloves)
			{
				newSelectedButton = m_buttonGloves;
			}
			else if (state == eStoreState.YearSelect)
			{
				newSelectedButton = m_buttonPlayers;
				m_itemLabel.gameObject.SetActive(false);	
				btnLabel = "SIGN";			
			}
			else if (state == eStoreState.Players)
			{
				newSelectedButton = m_buttonPlayers;
				btnLabel = "SIGN";
			}

			m_ButtonPurchase.SetLabel(btnLabel);
			SetButtonSelected(newSelectedButton);			

			m_offScreenGridUpdate = false;
			PopulateStoreItems();
		}
	}

	void PopulateStoreItems() 
	{
		// Destroys children from the last index down so the remaining indices stay valid while
		// removing.
		for (int i = m_StoreItemPanel.transform.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(m_StoreItemPanel.transform.GetChild(i).gameObject);
		}

		m_storeItemsCount = 0;
		m_storeItems.Clear();

		// Each state pulls its own list from the database; only year select disables purchasing
		// outright.
		if (m_storeState == eStoreState.YearSelect)
		{
			List<YearOptionData> yearOptions = DatabaseManager.YearDb.GetYearOptions();

			foreach (YearOptionData yearOptionData in yearOptions)
			{
				AddYearOption(yearOptionData);
			}

			m_ButtonPurchase.SetState(MenuButtonType.eButtonState.Disabled);
		}
		else if (m_storeState == eStoreState.Players)
		{
			List<Player> players = DatabaseManager.PlayerDb.GetPlayersByYear(m_yearSelected);

			foreach (Player playerData in players)
			{
				AddStoreItem(playerData);
			}
		}
		else if (m_storeState == eStoreState.Bats)
		{
			List<IEquipment> bats = DatabaseManager.EquipmentDb.GetBats();

			foreach (IEquipment equipmentData in bats)
			{
				AddStoreItem(equipmentData);
			}
		}
		else if (m_storeState == eStoreState.Cleats)
		{
			List<IEquipment> cleats = DatabaseManager.EquipmentDb.GetCleats();

			foreach (IEquipment equipmentData in cleats)
			{
				AddStoreItem(equipmentData);
			}
		}
		else if (m_storeState == eStoreState.Gloves) 
		{
			List<IEquipment> gloves = DatabaseManager.EquipmentDb.GetGloves();

			foreach (IEquipment equipmentData in gloves)
			{
				AddStoreItem(equipmentData);
			}
		}
		else if (m_storeState == eStoreState.Consumables) 
		{
			List<IConsumable> passives = DatabaseManager.ConsumableDb.GetPassives();
			
			foreach (IConsumable consumableData in passives)
			{
				AddStoreItem(consumableData);
			}
		}

		m_UpdateGridNextFrame = true;
	}

	void AddYearOption(YearOptionData yearOptionData)
	{
		// Locked years are skipped entirely and do not count toward m_storeItemsCount, so
		// YearNumber runs 1, 2, 3 over unlocked years only.
		if (!yearOptionData.IsLocked)
		{
			m_storeItemsCount++;

			GameObject go = Instantiate(m_YearOptionPrefab);
			go.transform.parent = m_StoreItemPanel.transform;
			go.transform.localScale = Vector3.one;

			YearOption yearOption = (YearOption)go.GetComponent(typeof(YearOption));

			yearOption.Year = yearOptionData.Year;
			yearOption.YearNumber = m_storeItemsCount;
			yearOption.Centred = false;
			
			yearOption.Locked = false;

			// Routes a tap on the year option to OnYearOptionClicked on this screen.
			UIButtonMessage btnMsg = go.GetComponent<UIButtonMessage>();
			btnMsg.target = this.gameObject;
			btnMsg.functionName = "OnYearOptionClicked";
			
			// Lets dragging the option scroll the store grid.
			go.GetComponent<UIDragScrollView>().scrollView = m_StoreItemPanel.GetComponent<UIScrollView>();
		}
	}

	/// <summary>
	/// Accepts a player, equipment or consumable as plain object data; ItemNumber is 1-based in add
	/// order.
	/// </summary>
	void AddStoreItem(object storeItemData)
	{
		m_storeItemsCount++;

		GameObject go = Instantiate(m_StoreItemPrefab);
		go.transform.parent = m_StoreItemPanel.transform;
		go.transform.localScale = Vector3.one;
		
		StoreItem storeItem = (StoreItem)go.GetComponent(typeof(StoreItem));
		storeItem.SetButtonMessageTarget(this.gameObject);
		storeItem.Data = storeItemData;
		storeItem.ItemNumber = m_storeItemsCount;
			
		m_storeItems.Add(storeItem);
	}

	/// <summary>
	/// Scans the panel's current children rather than m_storeItems, so it returns year options
	/// never and checked store items in child order.
	/// </summary>
	List<StoreItem> GetCheckedStoreItems()
	{
		return m_StoreItemPanel.GetComponentsInChildren<StoreItem>().Where((item) => 
		{ 
			bool one = true; 
			return item.Checked == one; 
		}).ToList();
	}

	void OnYearOptionClicked(GameObject clicked)
	{ 
		GameObject center = m_StoreItemPanel.GetComponent<UICenterOnChild>().centeredObject;

		// Only the centered option responds; another option plays the error sound. A centered but
		// locked or not-yet-Centred option is ignored silently.
		if (clicked == center)
		{
			YearOption yearOption = center.GetComponent<YearOption>();

			if (!yearOption.Locked)
			{
				if (yearOption.Centred)
				{
					m_yearSelected = yearOption.Year;
					SetStoreState(eStoreState.Players);
					AudioController.Play("UI_Button_Down");
					AudioController.Play("UI_Transition");
				}
			}
		}
		else
		{
			AudioController.Play("UI_Error");
		}	
	}

	void OnPurchaseClicked()
	{
		// Totals are indexed by the item's CostType as an int: slot 0 is checked against Coins and
		// slot 1 against SeltaLor. For example, items costing 100 in type 0 and 50 in type 1 give
		// {100, 50}, which needs at least 100 coins and 50 SeltaLor.
		int[] chosenItemCosts = new int[2];
		int[] userBalance = new int[]{DatabaseManager.ActiveUser.Coins, DatabaseManager.ActiveUser.SeltaLor};
		List<StoreItem> checkedStoreItems = GetCheckedStoreItems();
		
		for (int i = 0; i < checkedStoreItems.Count; i++)
		{
			chosenItemCosts[(int)checkedStoreItems[i].CostType] += checkedStoreItems[i].Cost;
		}
		
		if (chosenItemCosts[0] <= userBalance[0] && chosenItemCosts[1] <= userBalance[1])
		{
			for (int i = 0; i < checkedStoreItems.Count; i++)
			{
				// Each bought item is unchecked and locked. Players and consumables have their own
				// purchase calls, and the remaining states (bats, cleats, gloves) buy equipment by
				// type.
				checkedStoreItems[i].ToggleChecked(false);
				checkedStoreItems[i].SetLocked(true);
				AudioController.Play("UI_CashRegister");

				if (m_storeState == eStoreState.Players)
				{
					DatabaseManager.ActiveUser.PurchasePlayer(checkedStoreItems[i].ID);
				}
				else if (m_storeState == eStoreState.Consumables)
				{
					DatabaseManager.ActiveUser.PurchaseConsumable(checkedStoreItems[i].ID);
				}
				else 
				{
					DatabaseManager.ActiveUser.PurchaseEquipment(checkedStoreItems[i].ID, checkedStoreItems[i].EquipmentType);	
				}
			}

			// Saved once after all purchases; the tracker update is sent only when online.
			DatabaseManager.UserDb.SaveList();
			
			if (DerbyNetwork.Instance.HasInternetConnection())
			{
				DerbyNetwork.Instance.UpdateUserTrackerHandler +=  DerbyNetwork.Instance.HandleUpdateUserTracker;
				DerbyNetwork.Instance.UpdateUserTrackerData();
			}

			PlayParticleEmittersOnPurchase();
		}
		else
		{
			AudioController.Play("UI_Error");
		}
		
		// Runs on success and failure alike, so the balances shown and the disabled button reflect
		// the result.
		RefreshCoinsAndSeltaLor();
		m_ButtonPurchase.SetState(MenuButtonType.eButtonState.Disabled);
	}
	
	void PlayParticleEmittersOnPurchase() 
	{
		ParticleEmitter[] emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
		
		foreach(var emitter in emitters) 
		{
			// Plays the cash effect for non-consumable purchases and the coins effect for
			// consumables; every other emitter is stopped.
			if (emitter.name == "CashPurchaseEffect" && m_storeState != eStoreState.Consumables) 
			{
				emitter.Emit();
			}
			else if (emitter.name == "CoinsPurchaseEffect" && m_storeState == eStoreState.Consumables) 
			{
				emitter.Emit();
			}
			else 
			{
				emitter.emit = false;
			}
		}
	}
	
	void OnBackClicked()
	{
		// StoreBack is a one-shot pref naming the screen to return to, defaulting to MainMenu.
		string nextScreen = PlayerPrefs.GetString("StoreBack", "MainMenu");
		
		PlayerPrefs.DeleteKey("StoreBack");
		ScreenManager.ShowScreen(nextScreen, true);
	}

	void OnStoreItemClicked(GameObject go)
	{
		// Only the item centered in its own grid can be toggled; others play the error sound.
		if (go == go.transform.parent.GetComponent<UICenterOnChild>().centeredObject)
		{
			// When the current state's single-select flag is set, the previously checked item is
			// unchecked before another one is toggled.
			if (m_restrictModeToSingleItemSelected[(int)m_storeState] && m_checkedItem != null && m_checkedItem != go.GetComponent<StoreItem>()) m_checkedItem.ToggleChecked(false);

			m_checkedItem = go.GetComponent<StoreItem>();
			m_checkedItem.ToggleChecked(null);
			AudioController.Play("UI_Click");
			
			// Re-totals every checked item per cost type, then enables purchase only if at least
			// one is checked and both totals fit the balances.
			int[] chosenItemCosts = new int[2];

			foreach (StoreItem storeItem in m_StoreItemPanel.transform.GetComponentsInChildren<StoreItem>())
			{
				if (storeItem.Checked)
				{
					chosenItemCosts[(int)storeItem.CostType] += storeItem.Cost;
				}
			}
			
			bool enoughMoney = true;
			if (chosenItemCosts[0] > DatabaseManager.ActiveUser.Coins || chosenItemCosts[1] > DatabaseManager.ActiveUser.SeltaLor)
			{
				enoughMoney = false;
			}

			if (GetCheckedStoreItems().Count > 0 && enoughMoney)
			{
				m_ButtonPurchase.SetState(MenuButtonType.eButtonState.Enabled);
			}
			else
			{
				m_ButtonPurchase.SetState(MenuButtonType.eButtonState.Disabled);
			}

			// The shortage popup appears only in Players mode and only when this click left the
			// item checked.
			if (m_storeState == eStoreState.Players && m_checkedItem.Checked && !enoughMoney) 
			{
				ShowNotEnoughSeltaLorPopup();
			}
		}
		else
		{
			AudioController.Play("UI_Error");
		}
	}

	void ShowNotEnoughSeltaLorPopup() 
	{
		// Clones the SeltaLor balance button into the popup and sends its click to
		// OnSeltaLorPopupClicked instead of its usual handler.
		GameObject popupSeltaLor = Instantiate(m_SeltaLor.gameObject);
		popupSeltaLor.GetComponentInChildren<UIButtonMessage>().functionName = "OnSeltaLorPopupClicked";
		
		m_popup = PopupFactory.CreateModalPopup(
			"You do not have enough SeltaLor to purchase the selected players.",
			string.Empty,
			new Vector2(200f, 150f),
			PopupButtons.Cancel);
		m_popup.ParentExtras(popupSeltaLor, new Vector3(0f, -28f, -1f));
		
		// Any popup result just closes it.
		m_popup.GetResult((result) =>
        {
			ClosePopup();
        });
	}

	/// <summary>
	/// Closes the shortage popup first, then opens the SeltaLor purchase popup.
	/// </summary>
	void OnSeltaLorPopupClicked()
	{
		ClosePopup();
		OnSeltaLorClicked();
	}

	void ClosePopup()
	{
		m_popup.Close();
	}

	void OnCoinsClicked()
	{
		// Sets the PopupState pref and a close callback on the shared PopupDraggableContent screen
		// before showing it.
		PlayerPrefs.SetString("PopupState", "Coins");
		PopupDraggableContent popup = ScreenManager.GetLoadedScreen("PopupDraggableContent") as PopupDraggableContent;
		// Closing the coins popup refreshes both balances; the SeltaLor popup refreshes only
		// SeltaLor.
		popup.OnPopupClosedCallback = CoinsPopupClosed;
		ScreenManager.ShowScreenPersistent("PopupDraggableContent");
	}

	void OnSeltaLorClicked()
	{
		PlayerPrefs.SetString("PopupState", "SeltaLor");
		PopupDraggableContent popup = ScreenManager.GetLoadedScreen("PopupDraggableContent") as PopupDraggableContent;
		popup.OnPopupClosedCallback = SeltaLorPopupClosed;
		ScreenManager.ShowScreenPersistent("PopupDraggableContent");
	}

	void CoinsPopupClosed() 
	{
		RefreshCoinsAndSeltaLor();
	}

	void SeltaLorPopupClosed() 
	{
		RefreshSeltaLor();
	}

	/// <summary>
	/// The Players tab opens year select first; the player list is reached by clicking a year.
	/// </summary>
	void OnPlayersClicked()
	{
		SetStoreState(eStoreState.YearSelect);
	}

	void OnConsumablesClicked()
	{
		SetStoreState(eStoreState.Consumables);
	}

	void OnBatsClicked()
	{
		SetStoreState(eStoreState.Bats);
	}

	void OnCleatsClicked()
	{
		SetStoreState(eStoreState.Cleats);
	}

	void OnGlovesClicked()
	{
		SetStoreState(eStoreState.Gloves);
	}

	void SetButtonSelected(MenuButtonType button)
	{
		if (m_selectedButton != null)
		{
			m_selectedButton.SetState(MenuButtonType.eButtonState.Deselected);
		}

		m_selectedButton = button;

		// The Players tab gets SoftSelected in both YearSelect and Players states; other tabs get
		// Selected.
		if (m_selectedButton == m_buttonPlayers)
		{
			button.SetState(MenuButtonType.eButtonState.SoftSelected);
		}
		else
		{
			button.SetState(MenuButtonType.eButtonState.Selected);
		}
	}

}
