// The network area's screens as their scenes hold them: the promo code panel, the ranking (tier box, row prefab), the
// tournament button, the head to head join screen's player panels and the head to head results.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Only the front end scene group gets these screens; any other scene name returns before
	/// anything is found or built.
	/// </summary>
	static partial void BuildNetScreens(string scene)
	{
		if (scene != "FrontEndScreenGroup")
			return;
		// The PromoCode script goes on the same new object that AddScreen gives the
		// ScreenBaseTemplate type, so the promo panel is a screen of its own.
		PromoCode code = AddScreen("PromoCode", "ScreenBaseTemplate").gameObject.AddComponent<PromoCode>();
		GameObject codeField = Child(code.gameObject, "CodeInput");
		codeField.AddComponent<UIInput>();
		// The input object carries both UIInput and PromoCodeInput, and the inputField field holds
		// the PromoCodeInput.
		Set(code, "inputField", codeField.AddComponent<PromoCodeInput>());
		Button(code, "SubmitButton", "OnSubmitClicked", "SUBMIT");
		// These screens must already be in the scene: Linq's Last throws on an empty array, and
		// when there are several, only the last one returned is wired.
		WireRanking(Object.FindObjectsOfType<Ranking>().Last());
		WireTournament(Object.FindObjectsOfType<TournamentScreen>().Last());
		JoinGameScreen join = Object.FindObjectsOfType<JoinGameScreen>().Last();
		// The panel names double as field names and child names, so each panel lands at, for
		// example, JoinGameScreen/localPlayerPanel, with one child label per listed field.
		foreach (string panel in new[] { "localPlayerPanel", "opponentPanel" })
			Labels(Set(join, panel, Child(join.gameObject, panel).AddComponent<MPGamePlayerInfoPanel>()), "playerNumberLabel", "playerNameLabel", "userNameLabel", "userGradeLabel", "userRankLabel", "lookingText");
		Button(join, "CancelButton", "BackToMainMenu", "CANCEL");
		WireHeadToHeadResults(Object.FindObjectsOfType<ResultScreenResultPanel>().Last());
	}

	/// <summary>Each of those label fields gets its own label, named after the field.</summary>
	private static T Labels<T>(T c, params string[] fields) where T : Component
	{
		// Each field gets a label child named after it, with empty text; for example,
		// Labels(ranking, "userRank") sets userRank to the UILabel at Ranking/userRank.
		foreach (string field in fields)
			Set(c, field, Label(c.gameObject, field, ""));
		return c;
	}

	private static void WireRanking(Ranking ranking)
	{
		Labels(ranking, "userRank");
		// Set returns the clock it stored, so Labels can give that clock its own timeLabel child
		// at Ranking/Clock/timeLabel.
		Labels(Set(ranking, "resetClock", Child(ranking.gameObject, "Clock").AddComponent<CircleClock>()), "timeLabel");
		// Button returns the UIButton it wired to OnLeftArrowClick, so one call both makes the
		// button and stores it in leftButton.
		Set(ranking, "leftButton", Button(ranking, "LeftButton", "OnLeftArrowClick", "<"));
		Set(ranking, "rightButton", Button(ranking, "RightButton", "OnRightArrowClick", ">"));
		Button(ranking, "MyRankButton", "OnUserRankClick", "MY RANK");
		Button(ranking, "BackButton", "OnBackClick", "BACK");
		RankingBox box = Labels(Set(ranking, "rankingBox", Child(ranking.gameObject, "Box").AddComponent<RankingBox>()),
			"tierName", "tierNumber", "playerRankingNumbers", "prizeNumLabel", "prizeNameLabel");
		UIScrollView scroller = Set(box, "scroller", Child(box.gameObject, "Scroll").AddComponent<UIScrollView>());
		// The centering helper is added but left disabled.
		scroller.gameObject.AddComponent<UICenterOnChild>().enabled = false;
		Set(box, "tableParent", Child(scroller.gameObject, "Grid").AddComponent<UIGrid>());
		// The row template sits under Box/Prefabs, which Prefabs makes inactive, and rowPrefab
		// stores its GameObject rather than the RankingTableRow.
		RankingTableRow row = Labels(Child(Prefabs(box.gameObject), "Row").AddComponent<RankingTableRow>(), "position", "playerName", "hrTotal", "avgDistance", "totalDistance");
		Set(row, "background", row.gameObject.AddComponent<UISprite>());
		Set(box, "rowPrefab", row.gameObject);
	}

	private static void WireTournament(TournamentScreen screen)
	{
		TournamentButton button = Labels(Set(screen, "tournamentButton", Child(screen.gameObject, "TournamentButton").AddComponent<TournamentButton>()),
			"buttonLabel", "rankText", "tierText", "prizeNumLabel", "lockedLevelLabel");
		Labels(Set(button, "tournamentTimeRemainingclock", Child(button.gameObject, "Clock").AddComponent<CircleClock>()), "timeLabel");
		// With null text, Button makes no Label child; the tournament button's texts come from the
		// labels set above.
		Button(button, "Button", "OnButtonClick", null);
		Button(button, "TierButton", "OnTierClick", "TIERS");
	}

	// The result screen's head to head panel: its animation (each winner's clip ends in AnimComplete), and each side's
	// player info and results.
	private static void WireHeadToHeadResults(ResultScreenResultPanel results)
	{
		// Set returns the trigger, so Clips is handed the object at Animation that carries it.
		Clips(Set(results, "animTrigger", Child(results.gameObject, "Animation").AddComponent<MessageAnimationTrigger>()).gameObject)
			.Add("IsLocalPlayerWinner", "AnimComplete", 1f).Add("IsOpponentWinner", "AnimComplete", 1f);
		// Each side name builds two field names, such as localPlayerPanel and localPlayerResults,
		// and each field's object is a child of the same name.
		foreach (string side in new[] { "localPlayer", "opponentPlayer" })
		{
			// These panels get five labels: they have no lookingText, unlike the join screen's
			// panels.
			Labels(Set(results, side + "Panel", Child(results.gameObject, side + "Panel").AddComponent<MPGamePlayerInfoPanel>()), "playerNumberLabel", "playerNameLabel", "userNameLabel", "userGradeLabel", "userRankLabel");
			HeadToHeadPlayerResultPanel panel = Labels(Set(results, side + "Results", Child(results.gameObject, side + "Results").AddComponent<HeadToHeadPlayerResultPanel>()), "hrTotalAmtLabel", "distTotalAmtLabel", "longestHrAmtLabel");
			// winnerLabel and forfeitLabel hold the labels' GameObjects, not the UILabels.
			Set(panel, "winnerLabel", Label(panel.gameObject, "Winner", "WINNER").gameObject);
			Set(panel, "forfeitLabel", Label(panel.gameObject, "Forfeit", "FORFEIT").gameObject);
		}
	}
}
