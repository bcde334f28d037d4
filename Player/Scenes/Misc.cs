// The other jobs' objects in the scenes that hold them: the credits screen's text (Resources/Credits.json, read as
// the game's CreditsData), the right drop-down's help panel, the home screen's season pass button and pack slots,
// the stadium's jumbotron.
using Newtonsoft.Json;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The credits screen: its title, a role and its names for each entry, then the legal lines.</summary>
	private static void CreditsScreen(Component credits)
	{
		TextAsset text = Resources.Load<TextAsset>("Credits");
		if (credits == null || text == null) return;
		CreditsData data = JsonConvert.DeserializeObject<CreditsData>(text.text);
		Label(credits.gameObject, "Title", data.Title);
		for (int i = 0; i < data.CreditsDataEntry.Count; i++)
		{
			Label(credits.gameObject, "Entries/Entry" + i + "/Role", data.CreditsDataEntry[i].DataRole);
			Label(credits.gameObject, "Entries/Entry" + i + "/Names", string.Join("\n", data.CreditsDataEntry[i].DataNames));
		}
		for (int i = 0; i < data.LegalEntries.Count; i++)
			Label(credits.gameObject, "Legal/Line" + i, data.LegalEntries[i]);
	}

	/// <summary>The help panel of the right drop-down: tutorial, help tips, data removal, the support and legal links.</summary>
	private static void HelpPanel(GameObject panel)
	{
		DropDownHelp help = Child(panel, "Help").AddComponent<DropDownHelp>();
		Set(help, "m_versionLabel", Label(help.gameObject, "Version", ""));
		Set(help, "m_TutorialButton", Button(help, "TutorialButton", "OnPlayTutorialClicked", "PLAY TUTORIAL"));
		Button(help, "ResetTipsButton", "OnResetTipsClicked", "RESET HELP TIPS");
		Button(help, "SupportButton", "OnSupportClicked", "SUPPORT");
		Button(help, "TermsButton", "OnTermsClicked", "TERMS OF USE");
		Button(help, "MobileTermsButton", "OnMobileTermsClicked", "GAMES EULA");
		Button(help, "PrivacyButton", "OnPrivacyClicked", "PRIVACY POLICY");
		Button(help, "DoNotSellButton", "OnDoNotSellClicked", "DO NOT SELL MY INFO");
		Button(help, "DataRemovalButton", "OnDataRemovalRequestClicked", "FORGET ME");
	}

	/// <summary>The home screen's season pass button: the active season's name, the next level, its progress, a badge for rewards to collect.</summary>
	private static void SeasonPassHomeButton(MainMenu menu, UIButton button)
	{
		SeasonPassHomeButton home = menu.seasonPassButton = button.gameObject.AddComponent<SeasonPassHomeButton>();
		Set(home, "seasonName", Label(button.gameObject, "Season", ""));
		Set(home, "nextLevelLabel", Label(button.gameObject, "NextLevel", ""));
		Set(home, "notification", Label(button.gameObject, "Notification", "!").gameObject);
		Set(home, "progressBar", Child(button.gameObject, "Progress").AddComponent<UIProgressBar>());
	}

	/// <summary>The home screen's four pack slots (a multiplayer win's pack unlocks there on a timer) and the pack's unlock popup.</summary>
	private static void PackSlots(MainMenu menu)
	{
		PackSlotViews views = Part<PackSlotViews>(menu.gameObject, "PackSlots");
		PackSlot[] slots = new PackSlot[4];
		for (int i = 0; i < slots.Length; i++)
			Wire(slots[i] = Part<PackSlot>(views.gameObject, "Slot" + i), slots[i], "OnPackClick");
		Set(views, "slots", slots);
		PackUnlockPopup popup = Field<PackUnlockPopup>(views, "packUnlockPopup");
		Button(popup, "startUnlockButton", "ClickStartUnlock", "START UNLOCK");
		Button(popup, "unlockNowButton", "ClickUnlockNow", "OPEN NOW");
		Wire(Field<UIButton>(popup, "inProgressButton"), popup, "OnVideoAdClick");
		Button(popup, "CloseButton", "Hide", "CLOSE");
		popup.gameObject.SetActive(false);
	}

	/// <summary>The jumbotron in the outfield: its screen and two cameras (the hit camera follows the ball); the authentic ball turns it on and off.</summary>
	private static void Jumbotron(BallBase ball)
	{
		JumboTron jumbotron = new GameObject("JumboTron").AddComponent<JumboTron>();
		jumbotron.transform.position = new Vector3(0f, 30f, 150f);
		jumbotron.jumboTronVideo = Child(jumbotron.gameObject, "Screen").AddComponent<MeshRenderer>();
		jumbotron.jumboTronCamera1 = Child(jumbotron.gameObject, "Camera1").AddComponent<Camera>();
		jumbotron.jumboTronCamera2 = Child(jumbotron.gameObject, "Camera2").AddComponent<Camera>();
		jumbotron.cameraFollowObject = ball.gameObject;
		Set(ball, "m_jumbotron", jumbotron.gameObject);
	}
}
