/*
 * The Account screen returns to the screen it was opened from. Show records that screen in the
 * static lastScreen, and OnBack shows it again.
 */
using UnityEngine;

public class Account : ScreenBase
{
	public static string lastScreen = "MainMenu";

	private static Account instance;

	public static Account Instance { get { return instance; } }

	public override void OnAwake()
	{
		instance = this;
	}

	public static void Show()
	{
		string current = ScreenManager.GetCurrentScreenName();
		// Account, Login, EnterNickname and empty names are not recorded, so reopening Account
		// from its own sub-screens still leads back to the screen before them.
		if (current != "Account" && current != "Login" && current != "EnterNickname" && !string.IsNullOrEmpty(current))
			lastScreen = current;
		ScreenManager.ShowScreen("Account", false);
	}

	public override void OnBack()
	{
		ScreenManager.ShowScreen(lastScreen, true);
	}

	public void OnBackClicked() { OnBack(); }

	public void OnLoginClicked() { ScreenManager.ShowScreen("Login", false); }

	public void OnNicknameClicked() { ScreenManager.ShowScreen("EnterNickname", false); }

	public void OnPromoCodeClicked() { ScreenManager.ShowScreen("PromoCode", false); }
}
