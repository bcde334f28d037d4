// The season pass screen's insides, as its prefab holds them: the title block, the premium state and buttons, the
// milestone path (a grid the screen fills with copies of the milestone template) and the pass purchase popup.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Only the front end scene group is wired, and an active object named SeasonPassScreen must be
	/// in it, since GameObject.Find looks up active objects by name.
	/// </summary>
	static partial void BuildSeasonPassScreens(string scene)
	{
		if (scene != "FrontEndScreenGroup")
			return;
		SeasonPassScreen screen = GameObject.Find("SeasonPassScreen").GetComponent<SeasonPassScreen>();
		// The info button is wired to its handler but not stored in any field.
		Button(screen, "Info", "ClickInfoButton", "?");
		// Both pass buttons call ShowPremiumPassPopup; the fields keep their GameObjects.
		Set(screen, "activatePassButton", Button(screen, "ActivatePass", "ShowPremiumPassPopup", "ACTIVATE PASS").gameObject);
		Set(screen, "upgradePassButton", Button(screen, "UpgradePass", "ShowPremiumPassPopup", "UPGRADE PASS").gameObject);
		// Each Set stores a bare GameObject, and the text goes on a Label child, for example
		// SeasonPassScreen/PremiumActive/Label.
		Label(Set(screen, "premiumCheck", Child(screen.gameObject, "PremiumActive")), "Label", "PREMIUM PASS ACTIVE");
		Label(Set(screen, "premiumCross", Child(screen.gameObject, "PremiumInactive")), "Label", "NO PREMIUM PASS");
		Label(Set(screen, "spLabel", Child(screen.gameObject, "SeasonPass")), "Label", "SP");
		Label(Set(screen, "sppIcon", Child(screen.gameObject, "SeasonPassPlus")), "Label", "SP+");

		UIScrollView path = Child(screen.gameObject, "Path").AddComponent<UIScrollView>();
		// The Path object carries both the scroll view and a UIPanel.
		path.gameObject.AddComponent<UIPanel>();
		Set(screen, "scrollBlock", path);
		UIGrid grid = Set(screen, "milestoneGrid", Child(path.gameObject, "Milestones").AddComponent<UIGrid>());
		grid.gameObject.AddComponent<UICenterOnChild>().enabled = false;
		// Set returns the progress bar, so the UIWidget goes on the PathBar object it stored.
		Set(screen, "pathProgressBar", Child(path.gameObject, "PathBar").AddComponent<UIProgressBar>()).gameObject.AddComponent<UIWidget>();

		GameObject prefabs = Child(screen.gameObject, "Prefabs");
		// This is the same inactive holder that Prefabs makes, built inline.
		prefabs.SetActive(false);
		Set(screen, "milestonePrefab", MilestoneTemplate(prefabs));

		SeasonPassPopup popup = Child(screen.gameObject, "PassPopup").AddComponent<SeasonPassPopup>();
		Set(popup, "passButton", Button(popup, "Pass", "ClickPurchasePass", "BUY SEASON PASS"));
		Set(popup, "premiumButton", Button(popup, "PassPlus", "ClickPurchasePremium", "BUY SEASON PASS PLUS"));
		Set(popup, "upgradeButton", Button(popup, "Upgrade", "ClickPurchaseUpgrade", "UPGRADE TO PLUS"));
		Button(popup, "Close", "ClosePopup", "CLOSE");
		// Parts runs after the buttons are stored, and it skips fields that already hold a value,
		// so only the popup's still-empty fields get child objects.
		Set(screen, "passPopup", Parts(popup));
		// This runs last, so Parts fills only the screen fields that the steps above left unset.
		Parts(screen);
	}

	// A milestone of the path: its level, and the free and premium rewards, each collected by its button.
	private static GameObject MilestoneTemplate(GameObject prefabs)
	{
		MilestoneView milestone = Child(prefabs, "Milestone").AddComponent<MilestoneView>();
		// For example, free gives the child freeReward, the path freeReward/Collect and the
		// handler ClickCollectFree; premium gives premiumReward and ClickCollectPremium.
		foreach (string reward in new[] { "free", "premium" })
		{
			MilestoneRewardView view = Child(milestone.gameObject, reward + "Reward").AddComponent<MilestoneRewardView>();
			view.gameObject.AddComponent<UIWidget>();
			// The Collect path is resolved from the milestone, so it lands inside the reward view
			// made just above, while the click goes to the MilestoneView.
			Set(view, "collectButton", Button(milestone, reward + "Reward/Collect", reward == "free" ? "ClickCollectFree" : "ClickCollectPremium", "COLLECT").gameObject);
			Label(Set(view, "lockIcon", Child(view.gameObject, "Locked")), "Label", "LOCKED");
			Label(Set(view, "checkmarkIcon", Child(view.gameObject, "Collected")), "Label", "COLLECTED");
			Set(milestone, reward + "Reward", Parts(view));
		}
		// milestonePrefab receives the template's GameObject, which sits under the inactive
		// Prefabs holder.
		return Parts(milestone).gameObject;
	}
}
