// The screens of a game, as their scene objects hold them: the Hud, pause menu and control tutorials (in Master),
// the derby board and arcade summary (gameplay group), and the derby's and game's results (front end).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Master: a game's statistics, and its Hud, pause menu and tutorials wired; the front end: the results;
	/// the gameplay group: the derby's board and the arcade summary.</summary>
	static partial void BuildGameScreens(string scene)
	{
		// Each scene builder passes its own name, and only the matching branch runs; any other
		// name builds nothing. In Master the Hud, PauseMenu, ModalTutorials and ScreenManager are
		// found with FindObjectOfType, so they must already be in the scene before this call.
		if (scene == "Master")
		{
			new GameObject("StatsTracker").AddComponent<StatsTracker>();
			new GameObject("SettingsManager").AddComponent<SettingsManager>();
			// The fade gets its own Panel child holding a UIPanel, and its content container is
			// the object Child gives for "Panel/Content".
			FadeToBlack fade = new GameObject("FadeToBlack").AddComponent<FadeToBlack>();
			fade.m_panel = Child(fade.gameObject, "Panel").AddComponent<UIPanel>();
			Set(fade, "m_contentContainer", Child(fade.gameObject, "Panel/Content"));
			// The loading content is read from the ScreenManager's LoadingScreenObject, which must
			// carry a LoadingScreenContent component.
			WireLoadingContent(Object.FindObjectOfType<ScreenManager>().LoadingScreenObject.GetComponent<LoadingScreenContent>());
			WireHud(Object.FindObjectOfType<Hud>());
			WirePauseMenu(Object.FindObjectOfType<PauseMenu>());
			WireModalTutorials(Object.FindObjectOfType<ModalTutorials>());
		}
		else if (scene == "FrontEndScreenGroup")
		{
			WirePregameUI(Object.FindObjectOfType<PregameUI>());
			// The boosts' skip button is wired to OnSkipButtonClick on the ItemSelect itself.
			ItemSelect boosts = Object.FindObjectOfType<ItemSelect>();
			Wire(Field<UIButton>(boosts, "skipContinueButton"), boosts, "OnSkipButtonClick");
			BuildDerbyResults();
			BuildResultScreen();
		}
		else if (scene == "GameplayScreenGroup")
		{
			BuildRoundResults();
			BuildPostGameArcade();
		}
	}

	/// <summary>
	/// Fills the Hud with its panel, labels, pause button, score bar and versus panels. It then
	/// adds the home-run overlay and the batting lesson, and last registers the onboarding prefab's
	/// builder.
	/// </summary>
	private static void WireHud(Hud hud)
	{
		Set(hud, "m_panel", hud.gameObject.AddComponent<UIPanel>());
		Set(hud, "m_clockLabel", Label(hud.gameObject, "Clock", ""));
		Set(hud, "m_homeRunsLabel", Label(hud.gameObject, "HomeRuns", ""));
		Set(hud, "m_outsLabel", Label(hud.gameObject, "Outs", ""));
		Set(hud, "m_resultLabel", Label(hud.gameObject, "Result", ""));
		// Points start at "0" and the total at "0 PTS"; m_totalPoints is assigned directly, the
		// rest through Set.
		Set(hud, "m_pointsLabel", Label(hud.gameObject, "Points", "0"));
		hud.m_totalPoints = Label(hud.gameObject, "TotalPoints", "0 PTS");
		Set(hud, "m_versusPanel", Child(hud.gameObject, "Versus"));
		Set(hud, "m_versusLabel", Label(hud.gameObject, "Versus/Label", ""));
		Set(hud, "m_pauseButton", Button(hud, "PauseButton", "OnPauseClicked", "PAUSE"));
		// The Versus object is hidden once its label exists.
		Child(hud.gameObject, "Versus").SetActive(false);
		// Set hands back the value it stores, so the score bar can be used at once; its outputs
		// stay in array order, index 0 the player and index 1 the opponent.
		MPPlayerScoreBar scoreBar = Set(hud, "m_scoreBar", Part<MPPlayerScoreBar>(hud.gameObject, "ScoreBar"));
		Set(scoreBar, "playerScores", new[] { Part<MPPlayerScoreOutput>(scoreBar.gameObject, "Player"), Part<MPPlayerScoreOutput>(scoreBar.gameObject, "Opponent") });
		// The multiplayer versus panel gets a sprite and starts hidden.
		MPVersusPanel versus = Set(hud, "m_mpVersusPanel", Part<MPVersusPanel>(hud.gameObject, "VersusPanel"));
		versus.gameObject.AddComponent<UISprite>();
		versus.gameObject.SetActive(false);

		// The overlay gets three widget objects, five containers and nine labels, then starts
		// hidden.
		HomeRunHud homeRun = Child(hud.gameObject, "HomeRunHud").AddComponent<HomeRunHud>();
		foreach (string widget in new[] { "HomeRunHudBacking", "m_superNova", "NewRecord" })
			Set(homeRun, widget, Child(homeRun.gameObject, widget).AddComponent<UIWidget>().gameObject);
		foreach (string container in new[] { "DistanceContainer", "HRContainer", "StreakBanner", "LaunchAngleBanner", "BonusBallBanner" })
			Set(homeRun, container, Child(homeRun.gameObject, container));
		// Each label's child is named after its field without "m_": "m_distanceFt" gives
		// "distanceFt".
		foreach (string label in new[] { "m_distancePoints", "m_distanceFt", "m_hrStreakPoints", "m_hrMultiplier", "m_bonusBallLabel", "m_bonusBallReward", "m_launchAngle", "m_exitVelocity", "m_newRecord" })
			Set(homeRun, label, Label(homeRun.gameObject, label.Substring(2), ""));
		Set(hud, "m_homeRunHud", homeRun);
		homeRun.gameObject.SetActive(false);

		// The lesson gets a message label and three icons, each named after its field without "m_"
		// ("m_pressIcon" gives "pressIcon") and each hidden through the GameObject that Set hands
		// back.
		BattingTutorialHud lesson = Child(hud.gameObject, "BattingTutorial").AddComponent<BattingTutorialHud>();
		Set(lesson, "m_message", Label(lesson.gameObject, "Message", ""));
		foreach (string icon in new[] { "m_pressIcon", "m_arrowIcon", "m_releaseIcon" })
			Set(lesson, icon, Child(lesson.gameObject, icon.Substring(2))).SetActive(false);
		hud.battingTutorialHud = lesson;
		// The method itself is registered under the name "OnboardingManager", not an object built
		// now.
		Resources.Register("OnboardingManager", OnboardingManagerPrefab);
	}

	// The onboarding's manager as its prefab in Resources: kept under an inactive holder, only its copies wake.
	private static Object OnboardingManagerPrefab()
	{
		// The holder is made inactive before the manager is added under it.
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		OnboardingManager manager = Child(holder, "OnboardingManager").AddComponent<OnboardingManager>();
		Set(manager, "m_contentContainer", Child(manager.gameObject, "Content"));
		Set(manager, "m_label", Label(manager.gameObject, "Content/Label", ""));
		Set(manager, "m_labelIntro", Label(manager.gameObject, "Content/LabelIntro", ""));
		// Resources gets the manager's GameObject, not the component.
		return manager.gameObject;
	}

	// The loading screen's content: a panel around it, its hint labels, its wheel and its batter picture.
	private static void WireLoadingContent(LoadingScreenContent content)
	{
		GameObject panel = new GameObject("LoadingPanel");
		panel.AddComponent<UIPanel>();
		// Passing false to SetParent keeps the content's local position, rotation and scale under
		// the new panel.
		content.transform.SetParent(panel.transform, false);
		content.m_hintTitle = Label(content.gameObject, "HintTitle", "");
		content.m_hintLabel = Label(content.gameObject, "Hint", "");
		content.m_loadingWheel = Child(content.gameObject, "Wheel").AddComponent<LoadingWheel>();
		content.m_loadingWheel.m_loadingText = Label(content.m_loadingWheel.gameObject, "Text", "LOADING");
		// Each of the three arrays holds one entry, and index 0 of all three describes the one
		// batter picture: its texture name, not square, x position 0.
		content.m_textureNames = new[] { "LoadingBatter" };
		content.m_squareTexture = new[] { false };
		content.m_textureXPos = new[] { 0f };
	}

	private static void WirePauseMenu(PauseMenu pause)
	{
		// The buttons and the quality label sit under Panel, and the dropdown under Panel/Options.
		pause.m_Panel = Child(pause.gameObject, "Panel");
		pause.m_backingPanel = Child(pause.gameObject, "Backing");
		Button(pause, "Panel/ResumeButton", "OnResumeClicked", "RESUME");
		// Only the quit button is kept in a field; resume is just wired to its handler.
		Set(pause, "quitButton", Button(pause, "Panel/QuitButton", "OnQuitClicked", "QUIT"));
		pause.qualityLevelLabel = Label(pause.m_Panel, "Quality", "");
		Set(pause, "m_panelOptions", Child(pause.m_Panel, "Options").AddComponent<DropDownOptions>());
	}

	private static void WireModalTutorials(ModalTutorials tutorials)
	{
		GameObject controls = Set(tutorials, "m_controlsTutorial", Child(tutorials.gameObject, "Controls"));
		Button(tutorials, "Controls/OneTouchButton", "OnOneTouchClicked", "ONE TOUCH");
		Button(tutorials, "Controls/TwoTouchButton", "OnTwoTouchClicked", "TWO TOUCH");
		GameObject mode = Set(tutorials, "m_modeTutorial", Child(tutorials.gameObject, "Mode"));
		Set(tutorials, "m_tutorialTextHeader", Label(mode, "Header", ""));
		Set(tutorials, "m_tutorialTextLabel", Label(mode, "Text", ""));
		// m_clicky holds the continue button's GameObject, not its UIButton.
		Set(tutorials, "m_clicky", Button(tutorials, "Mode/ContinueButton", "OnContinueClicked", "CONTINUE").gameObject);
	}

	// The pregame screen's stadium list and preview as its scene holds them (the entry they clone under the screen's
	// inactive Prefabs), and on the store's player, item and preview states the buttons the pregame's steps press.
	private static void WirePregameUI(PregameUI pregame)
	{
		// The stadium state is built as a part of the pregame object and stored on the pregame
		// through Set.
		StadiumSelectState stadiums = Set(pregame, "stadiumSelectState", PregameState<StadiumSelectState>(pregame, "StadiumSelectState"));
		// AddMissingComponent adds a UIGrid only when the scroll parent has none.
		Field<UIScrollView>(stadiums, "stadiumEntryScrollParent").gameObject.AddMissingComponent<UIGrid>();
		// The stadium entry is built under the pregame's Prefabs holder, and its click is routed
		// to the entry itself.
		StadiumEntry entry = Part<StadiumEntry>(Prefabs(pregame), "StadiumEntry");
		Wire(entry, entry, "StadiumEntryClick");
		// The entry's ColorSettings get one named colour, "Green".
		Colors(entry, ("Green", new Color(0.2f, 0.8f, 0.2f)));
		UISprite logo = Field<UISprite>(entry, "asgLogo");
		// The logo sprite's atlas is a UIAtlas added on the logo's own object.
		logo.atlas = logo.gameObject.AddComponent<UIAtlas>();
		Field<ButtonFlash>(entry, "whiteFlash").gameObject.AddComponent<UISprite>();
		// The select state holds the entry's GameObject as the one it clones.
		Set(stadiums, "stadiumEntryPrefab", entry.gameObject);

		StadiumPreviewState preview = Set(pregame, "stadiumPreviewState", PregameState<StadiumPreviewState>(pregame, "StadiumPreviewState"));
		// The objective rows go into the list in the order Easy, Medium, Hard.
		Set(preview, "objectiveRows", new List<StadiumObjectiveRow> { Part<StadiumObjectiveRow>(preview.gameObject, "Easy"),
			Part<StadiumObjectiveRow>(preview.gameObject, "Medium"), Part<StadiumObjectiveRow>(preview.gameObject, "Hard") });
		Wire(Field<UIButton>(preview, "playButton"), preview, "OnPlayButtonClick");
		Wire(Field<UIButton>(preview, "buyButton"), preview, "HandleActionButtonClick");

		// The player, item and preview states are read from the pregame's fields, not built here.
		PlayerSelectState players = Field<PlayerSelectState>(pregame, "playerSelectState");
		WireBottomBar(players, Field<PlayerSelectBottomBar>(players, "bottomBar"));
		// The item card is the ItemSelectCard on the object stored as itemPreviewPrefab, and a
		// click on it calls ClickItem on the card.
		ItemSelectCard itemCard = Field<GameObject>(Field<ItemSelectState>(pregame, "itemSelectState"), "itemPreviewPrefab").GetComponent<ItemSelectCard>();
		Wire(itemCard, itemCard, "ClickItem");
		Button(Field<ItemPreviewState>(pregame, "itemPreviewState"), "EquipButton", "EquipClick", "EQUIP");
		Button(pregame, "BackButton", "OnBackButtonClick", "BACK");
	}

	/// <summary>Player select's bar: its gear cards (each opens item select at its type) and boost buttons, behind their disablers.</summary>
	private static void WireBottomBar(PlayerSelectState players, PlayerSelectBottomBar bar)
	{
		// Each pair gives a name and an equipment type; "Bat" reads the fields "currentBatCard"
		// and "batDisabler".
		foreach (var gear in new[] { ("Bat", ObjectPersistence.EquipmentStore.eEquipmentType.Bat), ("Glove", ObjectPersistence.EquipmentStore.eEquipmentType.Glove), ("Cleat", ObjectPersistence.EquipmentStore.eEquipmentType.Cleat) })
		{
			PlayerSelectEquipmentCard card = Field<PlayerSelectEquipmentCard>(bar, "current" + gear.Item1 + "Card");
			Set(card, "defaultEquipmentType", gear.Item2);
			Set(card, "positiveColor", Color.green);
			Set(card, "negativeColor", Color.red);
			// A sprite is added to the flash object only when it has none.
			Field<ButtonFlash>(card, "whiteFlash").gameObject.AddMissingComponent<UISprite>();
			Wire(card, card, "ClickEquipment");
			// The disabler holds the card's own UIButton.
			Set(Field<PlayerSelectButtonDisabler>(bar, gear.Item1.ToLower() + "Disabler"), "button", card.GetComponent<UIButton>());
		}
		// Active consumables open from the sprite field's object, passive ones from a
		// PassiveButton child, and each disabler gets that object's UIButton.
		UISprite active = Field<UISprite>(bar, "activeCardSprite");
		Wire(active, players, "ShowActiveConsumables");
		Set(Field<PlayerSelectButtonDisabler>(bar, "activeDisabler"), "button", active.GetComponent<UIButton>());
		GameObject passive = Child(bar.gameObject, "PassiveButton");
		Wire(passive.transform, players, "ShowPassiveConsumables");
		Set(Field<PlayerSelectButtonDisabler>(bar, "passiveDisabler"), "button", passive.GetComponent<UIButton>());
	}

	/// <summary>The named colours an element's ColorSettings holds.</summary>
	private static void Colors(Component owner, params (string, Color)[] colors)
	{
		// AddMissingComponent reuses an existing ColorSettings, but its list is replaced whole, so
		// a second call keeps only its own colours. For one pair ("Green", colour), the list holds
		// one entry.
		Set(owner.gameObject.AddMissingComponent<ColorSettings>(), "colors", new List<ColorSettings.NamedColor>(
			System.Array.ConvertAll(colors, c => new ColorSettings.NamedColor { name = c.Item1, color = c.Item2 })));
	}

	/// <summary>
	/// Each pregame state is a named part of the pregame object with a PregameUITransition, added
	/// only if missing.
	/// </summary>
	private static T PregameState<T>(PregameUI pregame, string name) where T : PregameUIState
	{
		T state = Part<T>(pregame.gameObject, name);
		state.gameObject.AddMissingComponent<PregameUITransition>();
		return state;
	}

	/// <summary>
	/// Builds the derby's bracket board: a next button, title, backing, three payout labels and
	/// three rounds of player items, with two hidden trophies.
	/// </summary>
	private static RoundResults BuildRoundResults()
	{
		RoundResults board = new GameObject("RoundResults").AddComponent<RoundResults>();
		// The button gets no text from Button; its collider and "Label" child are added here.
		UIButton next = Button(board, "NextButton", "OnNextClicked", null);
		next.gameObject.AddComponent<BoxCollider>();
		Set(board, "m_button", next);
		Set(board, "m_nextButtonLabel", Label(next.gameObject, "Label", ""));
		Set(board, "m_panelLabel", Label(board.gameObject, "Title", ""));
		GameObject backing = Child(board.gameObject, "Backing");
		backing.AddComponent<BoxCollider>();
		Set(board, "m_backingTransform", backing.transform);
		// Payout labels are Payouts/Place1 to Payouts/Place3, stored in m_payoutLabel1 to
		// m_payoutLabel3.
		for (int i = 1; i <= 3; i++)
			Set(board, "m_payoutLabel" + i, Label(board.gameObject, "Payouts/Place" + i, ""));
		// Round r takes sizes[r - 1] players: round 1 makes Round1/Player1 to Player8, round 2
		// makes four and round 3 makes two, 14 items in all, each list stored in m_Round1Players
		// and so on.
		int[] sizes = { 8, 4, 2 };
		for (int round = 1; round <= 3; round++)
		{
			var items = new List<RoundResultsPlayerItem>();
			for (int i = 0; i < sizes[round - 1]; i++)
				items.Add(RoundItem(Child(board.gameObject, "Round" + round + "/Player" + (i + 1))));
			Set(board, "m_Round" + round + "Players", items);
		}
		foreach (string trophy in new[] { "trophyTop", "trophyBottom" })
		{
			UISprite sprite = Child(board.gameObject, trophy).AddComponent<UISprite>();
			sprite.gameObject.SetActive(false);
			Set(board, trophy, sprite);
		}
		return board;
	}

	/// <summary>
	/// A bracket slot: a score output with its labels, frame and picture, then the item that points
	/// at some of the same children. It finds them again with transform.Find, so these names must
	/// match the Label and Child names above; the "Longest" label serves as both longestHrLabel and
	/// m_homeRunDistanceLabel.
	/// </summary>
	private static RoundResultsPlayerItem RoundItem(GameObject go)
	{
		go.AddComponent<UISprite>();
		MPPlayerScoreOutput output = go.AddComponent<MPPlayerScoreOutput>();
		Set(output, "playerNameLabel", Label(go, "Name", ""));
		Set(output, "hrTotalLabel", Label(go, "HomeRuns", ""));
		Set(output, "distanceTotalLabel", Label(go, "Distance", ""));
		Set(output, "longestHrLabel", Label(go, "Longest", ""));
		Set(output, "frame", Child(go, "Frame").AddComponent<UISprite>());
		Set(output, "frameBg", Child(go, "FrameBg").AddComponent<UISprite>());
		Set(output, "playertexture", Child(go, "Picture").AddComponent<UITexture>());
		RoundResultsPlayerItem item = go.AddComponent<RoundResultsPlayerItem>();
		Set(item, "infoOutput", output);
		Set(item, "m_playerNameLabel", go.transform.Find("Name").GetComponent<UILabel>());
		Set(item, "m_playerNameBacking", go.transform.Find("FrameBg").GetComponent<UISprite>());
		Set(item, "m_homeRunsLabel", go.transform.Find("HomeRuns").GetComponent<UILabel>());
		Set(item, "m_homeRunDistanceLabel", go.transform.Find("Longest").GetComponent<UILabel>());
		return item;
	}

	private static PostGameArcade BuildPostGameArcade()
	{
		// The arcade summary: five stat labels and a Next button.
		PostGameArcade summary = new GameObject("PostGameArcade").AddComponent<PostGameArcade>();
		summary.m_homeRunsLabel = Label(summary.gameObject, "HomeRuns", "");
		summary.m_bestHomeRunStreakLabel = Label(summary.gameObject, "BestStreak", "");
		summary.m_gameDurationLabel = Label(summary.gameObject, "Duration", "");
		summary.m_scoreLabel = Label(summary.gameObject, "Score", "");
		summary.m_bestScoreLabel = Label(summary.gameObject, "BestScore", "");
		Button(summary, "NextButton", "OnNextClicked", "NEXT");
		return summary;
	}

	private static DerbyResults BuildDerbyResults()
	{
		// Builds the derby results as a scroll view, centred on a child, holding one panel. The
		// panel has the place row, three stat rows, the distance row, the bonus-balls row and two
		// earnings labels.
		DerbyResults results = new GameObject("DerbyResults").AddComponent<DerbyResults>();
		GameObject scroll = Child(results.gameObject, "Scroll");
		Set(results, "m_scrollView", scroll.AddComponent<UIScrollView>());
		scroll.AddComponent<UICenterOnChild>();
		DerbyResultsPanel panel = Child(scroll, "Panel").AddComponent<DerbyResultsPanel>();
		// The place row is kept apart from the three stat rows, which go into m_resultRows in the
		// order home runs, streak, longest.
		Set(panel, "m_placeRow", ResultRow(panel, "Place", StatsTracker.eStatType.Placed));
		Set(panel, "m_resultRows", new[] { ResultRow(panel, "HomeRuns", StatsTracker.eStatType.HRTotal),
			ResultRow(panel, "Streak", StatsTracker.eStatType.HRStreak), ResultRow(panel, "Longest", StatsTracker.eStatType.LongestHR) });
		DistanceRow distance = Child(panel.gameObject, "Distance").AddComponent<DistanceRow>();
		// The labels are named "distanceLabel", "levelLabel" and "levelUpRewardLabel".
		foreach (string label in new[] { "m_distanceLabel", "m_levelLabel", "m_levelUpRewardLabel" })
			Set(distance, label, Label(distance.gameObject, label.Substring(2), ""));
		Set(panel, "m_distanceRow", distance);
		ResultsRowBonusBalls bonus = Child(panel.gameObject, "BonusBalls").AddComponent<ResultsRowBonusBalls>();
		Set(bonus, "m_resultsPanelObject", panel.gameObject);
		Set(bonus, "m_coinsContainer", Child(bonus.gameObject, "Coins"));
		Set(bonus, "m_seltalorContainer", Child(bonus.gameObject, "Bucks"));
		foreach (string label in new[] { "m_hitsGoldLabel", "m_hitsMLBuckLabel", "m_rewardCoinsLabel", "m_rewardSeltaLorLabel" })
			Set(bonus, label, Label(bonus.gameObject, label.Substring(2), ""));
		// The bonus row's animation time is 0.5, the same value each stat row gets as its delay.
		Set(bonus, "m_animationTime", 0.5f);
		Set(panel, "m_bonusBallsRow", bonus);
		Set(panel, "m_earningsCoinsLabel", Label(panel.gameObject, "Earnings/Coins", ""));
		Set(panel, "m_earningsBucksLabel", Label(panel.gameObject, "Earnings/Bucks", ""));
		Set(results, "m_resultsPanel", panel);
		return results;
	}

	/// <summary>
	/// Each row points back at its panel's object, gets its stat type and has its labels and reward
	/// sprites as named children.
	/// </summary>
	private static ResultsRow ResultRow(Component panel, string name, StatsTracker.eStatType stat)
	{
		ResultsRow row = Child(panel.gameObject, name).AddComponent<ResultsRow>();
		Set(row, "m_resultsPanelObject", panel.gameObject);
		// The title is the name in capitals: "HomeRuns" gives "HOMERUNS".
		Set(row, "m_titleLabel", Label(row.gameObject, "Title", name.ToUpper()));
		Set(row, "m_currentResultLabel", Label(row.gameObject, "Result", ""));
		Set(row, "m_resultRewardLabel", Label(row.gameObject, "Reward", ""));
		Set(row, "m_bestResultLabel", Label(row.gameObject, "Best", ""));
		Set(row, "m_newBestResultTag", Child(row.gameObject, "NewBest"));
		Set(row, "m_placeRewardBacking", Child(row.gameObject, "RewardBacking").AddComponent<UISprite>());
		Set(row, "m_placeRewardIcon", Child(row.gameObject, "RewardIcon").AddComponent<UISprite>());
		Set(row, "m_statType", stat);
		Set(row, "m_animationDelay", 0.5f);
		return row;
	}

	private static ResultScreen BuildResultScreen()
	{
		// Builds the results screen: the reward panel with its blocks, labels and sprites, the
		// results panel, the objectives panel, then the continue, double and season-pass views.
		ResultScreen results = new GameObject("ResultScreen").AddComponent<ResultScreen>();
		ResultScreenRewardPanel rewards = Child(results.gameObject, "Rewards").AddComponent<ResultScreenRewardPanel>();
		foreach (string block in new[] { "hrBlock", "distanceBlock", "victoryBlock" })
		{
			// Each block is a widget with a ResultScreenRow whose rewardBlock is that block's
			// "Reward" child.
			GameObject go = Set(rewards, block, Child(rewards.gameObject, block));
			go.AddComponent<UIWidget>();
			Set(go.AddComponent<ResultScreenRow>(), "rewardBlock", Child(go, "Reward"));
		}
		// These labels' child names are the field names themselves.
		foreach (string label in new[] { "hrTotalLabel", "hrStreakLabel", "totalDistanceLabel", "longestHRLabel", "hrRewardLabel", "distanceRewardLabel", "rewardAmount", "victoryTextLabel" })
			Set(rewards, label, Label(rewards.gameObject, label, ""));
		foreach (string sprite in new[] { "buckImage", "coinImage", "victoryAmountImage" })
			Set(rewards, sprite, Child(rewards.gameObject, sprite).AddComponent<UISprite>());
		Set(rewards, "objectiveNotification", Child(rewards.gameObject, "Objective").AddComponent<HudObjectiveNotification>());
		Set(results, "rewardsPanel", rewards);
		Set(results, "resultsPanel", Child(results.gameObject, "Results").AddComponent<ResultScreenResultPanel>());
		ObjectiveResultsPanel objectives = Set(results, "objectivesPanel", Child(results.gameObject, "Objectives").AddComponent<ObjectiveResultsPanel>());
		foreach (string row in new[] { "Easy", "Medium", "Hard" })
		{
			// A stadium objective's row and, off to its side, the row that slides in when it is met (each the other's next).
			ObjectiveResultsRow current = Set(objectives, "m_" + row.ToLower() + "Row", Bare<ObjectiveResultsRow>(objectives.gameObject, row));
			// For "Easy" the fields are m_easyRow and m_nextEasyRow, and the objects are "Easy"
			// and "NextEasy".
			ObjectiveResultsRow next = Set(objectives, "m_next" + row + "Row", Bare<ObjectiveResultsRow>(objectives.gameObject, "Next" + row));
			Set(current, "m_nextRow", next);
			Set(next, "m_nextRow", current);
			// Both rows are filled with 0 and the next row is hidden.
			Fill(current, 0);
			Fill(next, 0);
			next.gameObject.SetActive(false);
		}
		// The screen keeps the continue button's GameObject.
		Set(results, "continueButton", Button(results, "ContinueButton", "OnContinueButtonClick", "CONTINUE").gameObject);
		// Both double buttons get a UIWidget, but only doubleRewardsButton is wired, reading its
		// object back through Field and routing clicks to OnDoubleRewardsClick.
		foreach (string button in new[] { "doubleRewardsButton", "doubleCoinsButton" })
			Set(results, button, Child(results.gameObject, button)).AddComponent<UIWidget>();
		Wire(Field<GameObject>(results, "doubleRewardsButton").transform, results, "OnDoubleRewardsClick");
		// Each season-pass view is a SeasonPassTicketView with a UIWidget on the same object.
		foreach (string view in new[] { "premiumPlusIsActiveIcon", "premiumPlusIncentive" })
			Set(results, view, Child(results.gameObject, view).AddComponent<SeasonPassTicketView>()).gameObject.AddComponent<UIWidget>();
		return results;
	}
}
