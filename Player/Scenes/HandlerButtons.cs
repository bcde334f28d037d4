// The buttons the screens' and popups' prefabs hold for the first commit's handlers that the other builders leave
// unwired, each on the part the code names for it, else on a button of its own labelled from the code. Not a scene:
// each scene's builder calls it as it ends (the pack open popup's template as it is made).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	private static void WireHandlers(string scene)
	{
		if (scene == "Master")
		{
			PauseMenu pause = Newest<PauseMenu>();
			Button(pause, "Panel/QualityDown", "OnPauseMenuQualityLevelDecrease", "-");
			Button(pause, "Panel/QualityUp", "OnPauseMenuQualityLevelIncrease", "+");
			DropDownOptions options = Field<DropDownOptions>(pause, "m_panelOptions");
			foreach (string name in new[] { "Controls", "Music", "SFX" })
			{
				DropDownOption option = Set(options, "m_option" + name, Part<DropDownOption>(options.gameObject, name));
				Set(option, "m_buttonActive", "ON");
				Set(option, "m_buttonInactive", "OFF");
				Field<UILabel>(option, "m_optionStateLabel").text = name.ToUpper();
				option.m_button.AddComponent<UISwitch>();
				Wire(option.m_button.transform, option, "ToggleButtonState");
			}
			Button(Newest<LeftDropDown>(), "Tab", "OnClicked", null);
		}
		else if (scene == "FrontEndScreenGroup")
		{
			HandlerButton(Child(GameObject.Find("Credits"), "BackButton"), Newest<MainMenu>(), "OnOptionsClicked", "BACK");
			PlayerHub hub = Newest<PlayerHub>();
			Wire(Field<Component>(hub, "pantsButton"), hub, "OnPantsButtonClick");
			ItemGrid grid = Newest<ItemSelect>().m_itemGrid;
			Button(grid, "uniformInfoButton", "ShowUniformInfo", "INFO");
			PackDetailPopup odds = Newest<PackDetailPopup>();
			Button(odds, "oddsTable/CloseButton", "CloseOdds", "CLOSE");
			PregameUI pregame = Newest<PregameUI>();
			foreach (string state in new[] { "playerSelectState", "itemSelectState" })
			{
				WatchVideoButton video = Field<WatchVideoButton>(Field<Component>(pregame, state), "watchVideoButton");
				Wire(video, video, "OnButtonClick");
			}
			foreach (StadiumObjectiveRow row in Field<List<StadiumObjectiveRow>>(Field<Component>(pregame, "stadiumPreviewState"), "objectiveRows"))
				HandlerButton(Field<GameObject>(row, "skipButton"), row, "OnSkipClick", "SKIP");
			SeasonPassScreen season = Newest<SeasonPassScreen>();
			Button(Field<SeasonPassPopup>(season, "passPopup"), "ExpireInfo", "OnExpireInfoClick", "?");
			foreach (MilestoneRewardView reward in Field<GameObject>(season, "milestonePrefab").GetComponentsInChildren<MilestoneRewardView>(true))
			{
				Wire(reward, reward, "ShowRewardInfo");
				GameObject info = Set(reward, "rewardInfoObject", Child(reward.gameObject, "RewardInfo"));
				info.AddComponent<UIWidget>();
				Set(reward, "rewardInfoLabel", Label(info, "Label", ""));
			}
			ResultScreen results = Newest<ResultScreen>();
			foreach (string button in new[] { "doubleRewardsButton", "doubleCoinsButton" })
				HandlerButton(Field<GameObject>(results, button), results, "OnDoubleRewardsClick", "DOUBLE");
			PremiumBadges(results);
		}
	}

	/// <summary>The season pass plus badges of a results screen or pack: the incentive to buy it, and the bonus it gave.</summary>
	private static void PremiumBadges(MonoBehaviour owner)
	{
		Wire(Set(owner, "premiumPlusIncentive", Part<SeasonPassTicketView>(owner.gameObject, "premiumPlusIncentive")), owner, "OnPremiumIncentiveClick");
		Wire(Set(owner, "premiumPlusIsActiveIcon", Part<SeasonPassTicketView>(owner.gameObject, "premiumPlusIsActiveIcon")), owner, "OnPremiumBonusClick");
	}

	private static T Newest<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().Last();
	}

	/// <summary>The object made a button wired to another's handler, with its label.</summary>
	private static void HandlerButton(GameObject go, MonoBehaviour handler, string method, string text)
	{
		Wire(go.transform, handler, method);
		Label(go, "Label", text);
	}
}
