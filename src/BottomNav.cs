using System.Collections.Generic;
using UnityEngine;

public class BottomNav : ScreenBase
{
	[System.Serializable]
	public class NavButton
	{
		public string screenName;
		public GameObject highlight;
		public GameObject notification;
		public GameObject arrow;
	}

	public NavButton[] buttons = new NavButton[0];

	private static BottomNav instance;
	/// <summary>
	/// Static, so notifications raised before any BottomNav exists are kept. They are cleared per
	/// screen by Open, or all at once by ResetHighlights.
	/// </summary>
	private static readonly HashSet<string> notifications = new HashSet<string>();
	private static string arrowScreen;

	public override void OnAwake()
	{
		instance = this;
	}

	protected override void OnShow()
	{
		RefreshAllButtons();
	}

	/// <summary>
	/// Does nothing until a BottomNav has awoken. The current screen never shows a dot, and Inbox
	/// also lights while unread messages exist.
	/// </summary>
	public static void RefreshAllButtons()
	{
		if (instance == null)
			return;
		string current = ScreenManager.GetCurrentScreenName();
		foreach (NavButton button in instance.buttons)
		{
			if (button.highlight != null)
				button.highlight.SetActive(button.screenName == current);
			if (button.notification != null)
				button.notification.SetActive((notifications.Contains(button.screenName) || (button.screenName == "Inbox" && ObjectPersistence.InboxManager.Instance.HasUnreadMessages())) && button.screenName != current);
			if (button.arrow != null)
				button.arrow.SetActive(button.screenName == arrowScreen);
		}
	}

	public static void RefreshUpgradeNotifications()
	{
		RefreshAllButtons();
	}

	public static void ShowButtonNotification(string screenName)
	{
		notifications.Add(screenName);
		RefreshAllButtons();
	}

	public static void ShowMarketNotification()
	{
		ShowButtonNotification("Store");
	}

	public static void OnboardShowEquipArrow()
	{
		arrowScreen = "PlayerHub";
		RefreshAllButtons();
	}

	public static void ResetHighlights()
	{
		arrowScreen = null;
		notifications.Clear();
		RefreshAllButtons();
	}

	private void Open(string screenName)
	{
		// Opening a screen drops its notification and, if it was the arrow target, the arrow.
		notifications.Remove(screenName);
		if (screenName == arrowScreen)
			arrowScreen = null;
		ScreenManager.ShowScreen(screenName, false);
		RefreshAllButtons();
	}

	public void OnHomeClicked() { Open("MainMenu"); }

	public void OnPlayerHubClicked() { Open("PlayerHub"); }

	public void OnStoreClicked() { Open("Store"); }

	public void OnObjectivesClicked() { Open("Objectives"); }

	public void OnInboxClicked() { Open("Inbox"); }
}
