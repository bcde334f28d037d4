using UnityEngine;

// The bar at the top of the front end: the player's stats button (opens the left drop-down) and currencies;
// its buttons are disabled while a drop-down or the results are over it.
public class CurrencyBar : MonoBehaviour
{
	private static CurrencyBar instance;

	public static CurrencyBar Instance { get { return instance; } }

	public UILabel coinsLabel;
	public UILabel bucksLabel;
	public UILabel ticketsLabel;
	public GameObject backing;
	public UIButton statsButton;
	public UIButton[] currencyButtons = new UIButton[0];

	public bool SuspendPlayerLevelUpdate { get; set; }

	private void Awake()
	{
		instance = this;
		backing.SetActive(false);
		gameObject.SetActive(false);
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

	public void DisableButtonsForResults(bool disable)
	{
		SetButtons(!disable, !disable);
	}

	public void DisableButtonsForOnboarding(bool disable)
	{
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
