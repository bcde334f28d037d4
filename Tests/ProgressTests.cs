/*
 * Exercises objectives, daily rewards, achievements and the season pass, mostly by calling their
 * managers directly and partly through the game's screens. The local Launch rebuilds only the
 * database scene and reloads objectives from the content folder's Objectives.xml. Calling it a
 * second time therefore acts as a relaunch that reads back what the first run saved. The
 * constructor resets the shared managers so each test starts with empty objectives. A season
 * pushed through ConfigurationManager is removed afterwards through reflection on the static
 * season list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ObjectPersistence;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests : GameTestBase
{
	// The objectives start each test empty, whatever an earlier test's game moved.
	public ProgressTests()
	{
		GameFlowTests.ResetSingletons();
	}

	/// <summary>
	/// Reads Content/playerdata/&lt;name&gt;.xml next to the test binaries; File.ReadAllText throws
	/// if the file is absent.
	/// </summary>
	private static string Content(string name)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content", "playerdata", name + ".xml"));
	}

	/// <summary>A launch of the databases as the Master scene holds them, the user read back from the data folder.</summary>
	private static new User Launch()
	{
		Clear();
		// The registered scene's builder calls the non-public static Scenes.Database through
		// reflection, so only the database objects are built.
		SceneManager.RegisterScene("ProgressTestsDatabase", () => typeof(Scenes).GetMethod("Database", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
		SceneManager.Build("ProgressTestsDatabase", LoadSceneMode.Single);
		// One frame lets the database objects start before the objectives are refreshed from XML.
		PlayerLoop.RunFrame();
		ObjectivesManager.Instance.RefreshObjectivesFromXML(Content("Objectives"));
		return DatabaseManager.ActiveUser;
	}

	private static UserObjectiveProgress Active(string id)
	{
		// Daily objectives are searched before series ones; First throws when the id is not
		// currently active.
		return ObjectivesManager.Instance.GetActiveDailyObjectives().Concat(ObjectivesManager.Instance.GetActiveSeriesObjectives()).First(o => o.objectiveId == id);
	}

	[Fact]
	public void GamesAdvanceTheObjectivesOfTheirCategoryWhichCompleteAndAreCollectedOnceAndSaved()
	{
		User user = Launch();
		ObjectivesManager objectives = ObjectivesManager.Instance;
		objectives.InitUserObjectives(null);
		var completed = new List<UserObjectiveProgress>();

		// After one arcade game and 3000 points, play_2 stands at 1 and arcade_5000 at 3000, with
		// nothing yet complete.
		objectives.MarkGameplay(eGameMode.Arcade, ref completed);
		objectives.CountArcadePoints(3000, ref completed);
		Assert.Equal(1, Active("daily_play_2").progress);
		Assert.Equal(3000, Active("daily_arcade_5000").progress);
		Assert.Empty(completed);

		// An Authentic game still counts toward play_2, and 2500 more points reach exactly 5000.
		// Both dailies complete in that order, while a derby 4th place leaves top3 open.
		objectives.MarkGameplay(eGameMode.Authentic, ref completed);
		objectives.CountArcadePoints(2500, ref completed);
		objectives.MarkDerbyPlace(4, ref completed);
		Assert.Equal(new[] { "daily_play_2", "daily_arcade_5000" }, completed.Select(o => o.objectiveId));
		Assert.Equal(5000, Active("daily_arcade_5000").progress);
		Assert.Equal(0, Active("daily_hr_10").progress);
		Assert.False(Active("series_derby_top3").complete);

		objectives.MarkDerbyPlace(2, ref completed);
		objectives.MarkMultiplayerVictory(ref completed);
		Assert.True(Active("series_derby_top3").complete);
		Assert.True(Active("series_mp_win").complete);

		// Collecting a daily pays 50 once. A second collect, or a collect of the uncompleted
		// hr_10, returns false.
		int coins = user.Coins;
		UserObjectiveProgress daily = Active("daily_play_2");
		Assert.True(objectives.TryCollectDailyObjective(daily));
		Assert.False(objectives.TryCollectDailyObjective(daily));
		Assert.False(objectives.TryCollectDailyObjective(Active("daily_hr_10")));
		Assert.Equal(coins + 50, user.Coins);

		// Collecting a series objective returns its successor and adds 150 coins, bringing the
		// total to 200 more, plus 20 XP that also shows as series reward progress.
		UserObjectiveProgress next = objectives.TryCollectSeriesObjective(Active("series_derby_top3"));
		Assert.Equal("series_pack_2", next.objectiveId);
		Assert.Equal(coins + 200, user.Coins);
		Assert.Equal(20, objectives.XP);
		Assert.Equal(20, objectives.GetActiveSeriesReward().progress);

		// After the relaunch the coins, the collected flag and the series progress are read back
		// from saved data, and arcade_5000 is still complete but not collected.
		User again = Launch();
		Assert.Equal(coins + 200, again.Coins);
		Assert.True(Active("daily_play_2").collected);
		Assert.True(Active("daily_arcade_5000").complete);
		Assert.False(Active("daily_arcade_5000").collected);
		Assert.Equal(20, ObjectivesManager.Instance.GetActiveSeriesReward().progress);
	}

	[Fact]
	public void TheDaysDailyObjectivesAllCollectedPayTheirTotalRewardOnce()
	{
		User user = Launch();
		ObjectivesManager objectives = ObjectivesManager.Instance;
		objectives.InitUserObjectives(null);
		var completed = new List<UserObjectiveProgress>();
		// Two arcade games, 5000 points and ten 400-ft arcade home runs complete every daily;
		// MarkHomeRunHit replaces completed through out on each call.
		objectives.MarkGameplay(eGameMode.Arcade, ref completed);
		objectives.MarkGameplay(eGameMode.Arcade, ref completed);
		objectives.CountArcadePoints(5000, ref completed);
		for (int i = 0; i < 10; i++)
			objectives.MarkHomeRunHit(new HomeRunData { Distance = 400f, GameMode = eGameMode.Arcade }, out completed);
		foreach (UserObjectiveProgress daily in objectives.GetActiveDailyObjectives())
			Assert.True(objectives.TryCollectDailyObjective(daily));

		int coins = user.Coins, xp = objectives.XP;
		// The all-collected bonus pays 250 coins and 25 XP once, and the second call is refused.
		Assert.True(objectives.TryCollectAllDailyObjectives());
		Assert.False(objectives.TryCollectAllDailyObjectives());
		Assert.Equal(coins + 250, user.Coins);
		Assert.Equal(xp + 25, objectives.XP);
	}

	[Fact]
	public void TheDailyRewardKeepsItsStreakDayAfterDayAndStartsOverAfterAMissedDay()
	{
		User user = Launch();
		List<TunableReward> days = DatabaseManager.TunableDB.TunableData.DailyReward;
		int checkedIn = 0;

		// A check-in yesterday at noon with a streak of 1 continues the streak. OK pays days[1],
		// the second day's amount, and the streak becomes 2.
		user.LastCheckinTime = DateTime.Now.Date.AddDays(-1).AddHours(12);
		user.ConsecutiveDaysCount = 1;
		int coins = user.Coins;
		RewardManager.Instance.CheckDailyRewards(() => checkedIn++);
		DailyRewardPopup popup = UnityEngine.Object.FindObjectOfType<DailyRewardPopup>();
		Assert.True(Buttons.Press(popup, "OnOKClicked"));
		PlayerLoop.RunFrame();
		Assert.Equal(coins + days[1].Amount, user.Coins);
		Assert.Equal(2, user.ConsecutiveDaysCount);
		Assert.Equal(1, checkedIn);

		// A second check the same day shows no popup; the callback still runs and the streak stays
		// at 2.
		RewardManager.Instance.CheckDailyRewards(() => checkedIn++);
		Assert.Equal(2, checkedIn);
		Assert.Equal(2, user.ConsecutiveDaysCount);

		// A last check-in three days ago breaks the streak, so the reward falls back to days[0]
		// and the count to 1.
		user.LastCheckinTime = DateTime.Now.Date.AddDays(-3);
		coins = user.Coins;
		RewardManager.Instance.CheckDailyRewards(() => checkedIn++);
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<DailyRewardPopup>(), "OnOKClicked"));
		PlayerLoop.RunFrame();
		Assert.Equal(coins + days[0].Amount, user.Coins);
		Assert.Equal(1, user.ConsecutiveDaysCount);
	}

	[Fact]
	public void AnAchievementUnlocksWhenItsConditionIsMetIsShownAndSaved()
	{
		Launch();
		AchievementsDB achievements = UnityEngine.Object.FindObjectOfType<AchievementsDB>();
		AchievementsManager.Instance.Init();
		// Two wins then a loss reset the win streak to 0, but the streak achievement keeps its 2
		// steps and stays locked.
		AchievementsManager.Instance.EvaluateMultiplayerGameResultsFE(true);
		AchievementsManager.Instance.EvaluateMultiplayerGameResultsFE(true);
		AchievementsManager.Instance.EvaluateMultiplayerGameResultsFE(false);
		AchievementsManager.Instance.EvaluatePurchaseEquipment(EquipmentStore.eEquipmentType.Bat);
		Assert.Equal(0, achievements.MultiplayerWinStreak);
		Assert.Equal(2f, achievements.GetAchievement("MultiplayerStreak_3").CurrentStep);
		Assert.False(achievements.GetAchievement("MultiplayerStreak_3").Unlocked);
		Assert.True(achievements.GetAchievement("PurchaseBat_1").Unlocked);
		Assert.False(achievements.GetAchievement("PurchaseGlove_1").Unlocked);

		bool checkedAll = false;
		// The unlocked bat achievement is announced in a popup, and the callback runs only after
		// its OK is pressed.
		AchievementsManager.Instance.CheckNewAchievements(() => checkedAll = true);
		ModalPopup popup = UnityEngine.Object.FindObjectOfType<ModalPopup>();
		Assert.Equal("Achievement Unlocked: New Lumber", popup.Title);
		Assert.True(Buttons.Press(popup, "OnOKClicked"));
		Assert.True(checkedAll);

		Launch();
		Assert.True(UnityEngine.Object.FindObjectOfType<AchievementsDB>().GetAchievement("PurchaseBat_1").Unlocked);
	}

	[Fact]
	public void ASeasonMilestoneReachedByPointsGivesItsFreeRewardOnceOnly()
	{
		User user = Launch();
		SeasonPassManager.Init(Content("Seasons"));
		Season season = SeasonPassManager.GetActiveSeason();
		SeasonPathMilestone first = season.GetMilestoneAtIndex(0), second = season.GetMilestoneAtIndex(1);
		int coins = user.Coins;

		// Adding the first milestone's points succeeds once; the same call again returns false.
		Assert.True(user.TryAddSeasonProgress(first.pointsNeeded, 7001));
		Assert.False(user.TryAddSeasonProgress(first.pointsNeeded, 7001));
		// The second milestone is not reached and the premium pass is not owned, so only the first
		// free reward can be collected, and only once.
		Assert.False(user.TryCollectFreeReward(second));
		Assert.False(user.TryCollectPremiumReward(first));
		Assert.True(user.TryCollectFreeReward(first));
		Assert.False(user.TryCollectFreeReward(first));
		Assert.Equal(coins + first.freeReward.coins, user.Coins);
		Assert.Equal(SeasonEarnedMilestone.RewardStatus.Collected, user.GetProgressForSeason(season).GetMileStoneByIndex(0).freeRewardStatus);
	}

	[Fact]
	public void TheSeasonPassBoughtUnpaidIsRefusedAndThePremiumStaysLocked()
	{
		// The full game is launched, since this test buys through the season pass screen.
		GameTestBase.Launch();
		Press<DataUseAgreementPopup>("OnOkayClick");
		Press<SplashScreenContent>("OnAdvanceClicked");
		Press<MainMenu>("OnSeasonPassClicked");
		Press<SeasonPassScreen>("ShowPremiumPassPopup");
		Press<SeasonPassPopup>("ClickPurchasePass");
		PlayerLoop.RunFor(1f);

		Assert.NotNull(Live<ModalPopup>());
		// Reloading from file shows that the refused purchase left premiumPurchased false in the
		// saved data.
		DatabaseManager.UserDb.LoadFromFile(false);
		Assert.False(DatabaseManager.ActiveUser.GetProgressForSeason(SeasonPassManager.GetActiveSeason()).premiumPurchased);
	}

	[Fact]
	public void ASeasonTheServerConfigPushesIsAddedWithItsMilestonesInPointOrder()
	{
		Launch();
		SFSArray path = SFSArray.NewInstance();
		// Milestones are pushed out of order, 300 then 100, each worth twice its points in coins:
		// 600 and 200.
		foreach (int points in new[] { 300, 100 })
		{
			SFSObject reward = SFSObject.NewInstance();
			reward.PutUtfString("rewardType", "Coin");
			reward.PutInt("coins", points * 2);
			SFSObject milestone = SFSObject.NewInstance();
			milestone.PutInt("pointsNeeded", points);
			milestone.PutSFSObject("freeReward", reward);
			milestone.PutSFSObject("premiumReward", reward);
			path.AddSFSObject(milestone);
		}
		SFSObject season = SFSObject.NewInstance();
		season.PutInt("id", 9);
		season.PutUtfString("name", "Fall Classic");
		season.PutSFSArray("rewardPath", path);
		SFSObject config = SFSObject.NewInstance();
		config.PutSFSArray("seasons", SFSArray.NewInstance());
		config.GetSFSArray("seasons").AddSFSObject(season);

		// The config goes through binary and back, so the overrides read an object decoded as a
		// received one would be.
		ConfigurationManager.ApplyConfigOverrides(SFSObject.NewFromBinaryData(config.ToBinary()), false);

		Season pushed = SeasonPassManager.GetSeason(9);
		Assert.Equal("Fall Classic", pushed.name);
		// The pushed path is sorted by points, so the last milestone is the 300-point one paying
		// 600 coins.
		Assert.Equal(new[] { 100, 300 }, pushed.rewardPath.Select(m => m.pointsNeeded));
		Assert.Equal(600, pushed.GetLastMilestone().freeReward.coins);
		// The seasons are the process's: the pushed one goes, or it stands before the content's season in later tests.
		((List<Season>)typeof(SeasonPassManager).GetField("_allSeasons", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Remove(pushed);
	}
}
