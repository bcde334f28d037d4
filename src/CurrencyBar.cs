using System.Collections;
using ObjectPersistence;
using UnityEngine;

public class CurrencyBar : MonoBehaviour
{
	private static CurrencyBar instance;

	public static CurrencyBar Instance { get { return instance; } }

	public UILabel coinsLabel;
	public UILabel bucksLabel;
	public UILabel ticketsLabel;
	public GameObject backing;
	public UIButton statsButton;
	public PlayerStats playerStats;
	public UIButton[] currencyButtons = new UIButton[0];

	public bool SuspendPlayerLevelUpdate { get; set; }

	/// <summary>
	/// The bar starts hidden; Show and Hide do nothing until this Awake has set the instance.
	/// </summary>
	private void Awake()
	{
		instance = this;
		backing.SetActive(false);
		gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		StartCoroutine(UpdatePlayerStats());
	}

	/// <summary>
	/// Labels refresh every frame, but only once the database is ready.
	/// </summary>
	private void Update()
	{
		if (!DatabaseManager.IsReady())
			return;
		User user = DatabaseManager.ActiveUser;
		coinsLabel.text = user.Coins.ToString("N0");
		bucksLabel.text = user.SeltaLor.ToString("N0");
		ticketsLabel.text = user.Tickets.ToString();
	}

	/// <summary>Brings the player's name and level up to date (not while a level bar animation is running).</summary>
	public IEnumerator UpdatePlayerStats()
	{
		// Waits one frame at a time until the database is ready, then calls Update once so the
		// labels are filled immediately.
		while (!DatabaseManager.IsReady())
			yield return null;
		if (!SuspendPlayerLevelUpdate)
			playerStats.UpdatePlayerLevel();
		playerStats.UpdatePlayerProfileName();
		Update();
	}

	/// <summary>Adds the distance to the player's level, filling the level bar over that time.</summary>
	public void UpdatePlayerLevelBar(int distance, float animTime)
	{
		playerStats.AnimateLevelBar(distance, animTime);
	}

	/// <summary>Opens the currency store at that currency's page over a backing.</summary>
	public void PurchaseCurrency(Currency.Type type)
	{
		backing.SetActive(true);
		// The stats button stays enabled while the currency buttons are disabled behind the
		// backing.
		SetButtons(true, false);
		CurrencyStore.Show(type == Currency.Type.Coins ? CurrencyStore.Page.Coins : CurrencyStore.Page.SeltaLor);
	}

	/// <summary>The coins and bucks buttons open the currency store at their page, or close it when it is open.</summary>
	public void OnCoinsClicked()
	{
		ToggleCurrencyStore(Currency.Type.Coins);
	}

	public void OnBucksClicked()
	{
		ToggleCurrencyStore(Currency.Type.SeltaLor);
	}

	private void ToggleCurrencyStore(Currency.Type type)
	{
		// A click while the store is showing closes everything rather than switching pages.
		ScreenBase store = ScreenManager.GetLoadedScreen("CurrencyStore");
		if (store != null && store.IsShowing)
			OnBackingClicked();
		else
			PurchaseCurrency(type);
	}

	/// <summary>A touch on the backing closes what is over the screen (the left drop-down, the currency store).</summary>
	public void OnBackingClicked()
	{
		ScreenManager.HideScreenPersistent("LeftDropDown");
		CurrencyStore.Hide();
		HideBacking();
		EnableAllButtons();
	}

	public static void Show()
	{
		if (instance != null)
			instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		if (instance != null)
			instance.gameObject.SetActive(false);
	}

	public void HideBacking()
	{
		backing.SetActive(false);
	}

	public void EnableAllButtons()
	{
		SetButtons(true, true);
	}

	/// <summary>
	/// The parameter enables rather than disables: true turns both the stats and currency buttons
	/// on.
	/// </summary>
	public void DisableButtonsForResults(bool enable)
	{
		SetButtons(enable, enable);
	}

	public void DisableButtonsForOnboarding(bool disable)
	{
		// Stats stays enabled either way; only the currency buttons follow the flag.
		SetButtons(true, !disable);
	}

	private void SetButtons(bool stats, bool currencies)
	{
		statsButton.isEnabled = stats;
		foreach (UIButton button in currencyButtons)
			button.isEnabled = currencies;
	}

	/// <summary>Opens the left drop-down (stats and achievements) over a backing, or closes it.</summary>
	public void OnStatsClicked()
	{
		ScreenBase dropDown = ScreenManager.GetLoadedScreen("LeftDropDown");
		if (dropDown != null && dropDown.IsShowing)
		{
			ScreenManager.HideScreenPersistent("LeftDropDown");
			HideBacking();
			EnableAllButtons();
			return;
		}
		backing.SetActive(true);
		SetButtons(true, false);
		ScreenManager.ShowScreenPersistent("LeftDropDown");
	}
}
