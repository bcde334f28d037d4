/*
 * Drives the game's UI screens through a test loop: each test builds a scene, runs frames and
 * checks which screen is current afterwards. Buttons, Device and the text Buttons.Look returns act
 * as the player would. Launch goes through the real start-up to the main menu, and four tests
 * begin with it. The first test builds its own scene of RecordingScreen objects. These write every
 * transition hook they receive into the shared static log, so the test can compare the exact order
 * of those calls.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class UiTests : GameTestBase
{
	/// <summary>
	/// The list is static because each RecordingScreen is its own component but all of them must
	/// write into one sequence. It is never reset between tests, so each check clears it first.
	/// </summary>
	private static readonly List<string> log = new List<string>();

	/// <summary>A launch as the player makes it: Master and the front end, past the splash to the main menu.</summary>
	private static new void Launch()
	{
		SceneManager.Build("Master", LoadSceneMode.Single);
		// Waits up to 10 s for both the Options screen to be loaded and the database to be ready.
		// The tests that follow open Options and read the user database.
		RunUntil(() => ScreenManager.GetLoadedScreen("Options") != null && DatabaseManager.IsReady(), 10f);
		PlayerLoop.RunFor(1f);
		// Press returns a bool, and the popup test shows it is false for a button that isn't
		// there. The assert therefore fails the launch if the splash could not be advanced.
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<SplashScreenContent>(), "OnAdvanceClicked"));
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "MainMenu", 5f);
	}

	/// <summary>
	/// Logs each hook as "name:event". Only TransitionIn, TransitionOut and TransitionOutComplete
	/// call the base, so only those three keep the base behaviour. OnShow, OnHide and
	/// TransitionInComplete just record.
	/// </summary>
	private class RecordingScreen : ScreenBase
	{
		private string Name { get { return gameObject.name; } }
		public override void TransitionIn() { log.Add(Name + ":In"); base.TransitionIn(); }
		protected override void OnShow() { log.Add(Name + ":OnShow"); }
		public override void TransitionInComplete() { log.Add(Name + ":InComplete"); }
		public override void TransitionOut() { log.Add(Name + ":Out"); base.TransitionOut(); }
		public override void TransitionOutComplete() { log.Add(Name + ":OutComplete"); base.TransitionOutComplete(); }
		protected override void OnHide() { log.Add(Name + ":OnHide"); }
	}

	private static void Screens()
	{
		// This is the scene builder registered below. The default screen "A" is why A is current
		// once the scene settles.
		new GameObject("ScreenManager").AddComponent<ScreenManager>().defaultScreen = "A";
		foreach (string name in new[] { "A", "B", "NavBar", "LeftDropDown" }) new GameObject(name).AddComponent<RecordingScreen>();
	}

	[Fact]
	public void ShowScreenTransitionsTheCurrentOutAndTheNamedInKeepingThePrevious()
	{
		SceneManager.RegisterScene("UiTestScreens", Screens);
		SceneManager.Build("UiTestScreens", LoadSceneMode.Single);
		// Within 0.2 s the default screen has come in, while B, which has not been shown, stays
		// inactive.
		PlayerLoop.RunFor(0.2f);
		Assert.Equal("A", ScreenManager.GetCurrentScreenName());
		Assert.False(ScreenManager.GetLoadedScreen("B").gameObject.activeSelf);

		log.Clear();
		ScreenManager.ShowScreen("B", false);
		PlayerLoop.RunFrame();
		// With false, the whole exchange happens within one frame and overlaps: B comes in and is
		// shown before A's out completes and A is hidden.
		Assert.Equal(new[] { "A:Out", "B:In", "B:OnShow", "A:OutComplete", "A:OnHide", "B:InComplete" }, log);
		Assert.Equal("B", ScreenManager.GetCurrentScreenName());
		Assert.Equal("A", ScreenManager.GetPreviousScreenName());
		Assert.False(ScreenManager.GetLoadedScreen("A").gameObject.activeSelf);

		log.Clear();
		// With true, only B:Out happens at once. A starts coming in only after B has completed
		// going out and been hidden, which takes two frames.
		ScreenManager.ShowScreen("A", true);
		Assert.Equal(new[] { "B:Out" }, log);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		Assert.Equal(new[] { "B:Out", "B:OutComplete", "B:OnHide", "A:In", "A:OnShow", "A:InComplete" }, log);
		Assert.Equal("B", ScreenManager.GetPreviousScreenName());

		// Showing NavBar persistently does not set IsPersistentScreenShowing and LeftDropDown
		// does. Hiding LeftDropDown clears the flag after a frame but leaves NavBar showing and A
		// current.
		ScreenManager.ShowScreenPersistent("NavBar");
		Assert.False(ScreenManager.IsPersistentScreenShowing);
		ScreenManager.ShowScreenPersistent("LeftDropDown");
		Assert.True(ScreenManager.IsPersistentScreenShowing);
		ScreenManager.HideScreenPersistent("LeftDropDown");
		PlayerLoop.RunFrame();
		Assert.False(ScreenManager.IsPersistentScreenShowing);
		Assert.True(ScreenManager.GetLoadedScreen("NavBar").IsShowing);
		Assert.Equal("A", ScreenManager.GetCurrentScreenName());
	}

	[Fact]
	public void PopupButtonsPressedByTheHostReachTheResultCallback()
	{
		var results = new List<PopupResult>();
		ModalPopup ok = PopupFactory.CreateModalPopup("Saved.", "Options", PopupButtons.OKCancel);
		// The callback closes the popup itself. The OK result is recorded first, so results holds
		// OK before the second popup is made.
		ok.GetResult(result => { results.Add(result); ok.Close(); });
		Assert.True(PopupFactory.IsModalPopupActive);
		Assert.Contains(Buttons.Look(), l => l == "ModalPopup/Text: Saved.");
		Assert.True(Buttons.Press(ok, "OnOKClicked"));
		PlayerLoop.RunFrame();

		// The trailing argument fills the format: "Quit {0}?" with "game" gives "Quit game?".
		ModalPopup quit = PopupFactory.CreateModalPopup("Quit {0}?", "Confirm", new Vector2(200, 200), PopupButtons.YesNo, "game");
		Assert.Equal("Quit game?", quit.Text);
		// A YesNo popup has no OK button, so the press reports false and records nothing.
		Assert.False(Buttons.Press(quit, "OnOKClicked"));
		Assert.True(Buttons.Press(quit, "OnNoClicked"));
		// The callback is registered after No was pressed and still receives No, so a pressed
		// result is kept until a callback asks for it.
		quit.GetResult(result => results.Add(result));
		Assert.Equal(new[] { PopupResult.OK, PopupResult.No }, results);
		quit.Close();
		PlayerLoop.RunFrame();
		Assert.False(PopupFactory.IsModalPopupActive);
	}

	[Fact]
	public void OptionsSavesASwitchDraggedOffToTheUserFile()
	{
		Launch();
		Assert.True(Buttons.Press(MainMenu.Instance, "OnOptionsClicked"));
		PlayerLoop.RunFor(0.2f);
		Assert.Contains(Buttons.Look(), l => l == "Options/Music: switch ON");
		// Dragging the music knob by 70 flips the switch to OFF and sets the USER_MUSIC category
		// volume to 0.
		new Device(TextWriter.Null).Run("drag Options/Music/Knob 70");
		Assert.Contains(Buttons.Look(), l => l == "Options/Music: switch OFF");
		Assert.Equal(0f, AudioController.GetCategoryVolume("USER_MUSIC"));

		Assert.True(Buttons.Press(ScreenManager.GetLoadedScreen("Options"), "OnBackClicked"));
		PlayerLoop.RunFor(0.2f);
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
		// Reloading the user database from file proves the setting was written when Back left
		// Options, not merely held in memory.
		Assert.True(DatabaseManager.UserDb.LoadFromFile(true));
		List<int> saved = DatabaseManager.UserDb.GetUser(0).Settings;
		// The saved list is indexed by the eSettings value. Music reads 0 after the drag, and SFX
		// keeps its 1.
		Assert.Equal(0, saved[(int)Options.eSettings.Music]);
		Assert.Equal(1, saved[(int)Options.eSettings.SFX]);
	}

	[Fact]
	public void ThePauseButtonStopsTheGameUnderThePauseMenuAndResumeOrTheBackKeyReturnsToTheHud()
	{
		Launch();
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		GameMode.SetGameMode(eGameMode.Tutorial);
		ScreenManager.ShowScreen("LoadingScreen", false);
		// Calling PreviousTransOutComplete directly lets the loading screen continue without
		// waiting for a transition. The Tutorial game can then take up to 20 s to reach the Hud.
		ScreenManager.GetLoadedScreen<LoadingScreen>("LoadingScreen").PreviousTransOutComplete();
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "Hud", 20f);
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		PauseMenu pause = ScreenManager.GetLoadedScreen<PauseMenu>("PauseMenu");
		PlayerLoop.RunFor(2f);

		Assert.True(Buttons.Press(hud, "OnPauseClicked"));
		PlayerLoop.RunFor(0.5f);
		Assert.Equal("PauseMenu", ScreenManager.GetCurrentScreenName());
		// While paused, timeScale is 0 and Timer.TotalTime stays at the value read here through 3
		// s of frames.
		Assert.Equal(0f, Time.timeScale);
		int clock = Timer.Instance.TotalTime;
		PlayerLoop.RunFor(3f);
		Assert.Equal(clock, Timer.Instance.TotalTime);

		Assert.True(Buttons.Press(pause, "OnResumeClicked"));
		PlayerLoop.RunFor(3f);
		Assert.Equal("Hud", ScreenManager.GetCurrentScreenName());
		Assert.Equal(1f, Time.timeScale);
		// After Resume, timeScale is 1 again and the clock has moved past the value read while
		// paused.
		Assert.True(Timer.Instance.TotalTime > clock);

		Assert.True(Buttons.Press(hud, "OnPauseClicked"));
		PlayerLoop.RunFor(0.5f);
		// The device's back command does the same as Resume: it returns to the Hud with time
		// running.
		new Device(TextWriter.Null).Run("back");
		PlayerLoop.RunFor(1f);
		Assert.Equal("Hud", ScreenManager.GetCurrentScreenName());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheCreditsOpenedFromTheOptionsGoBackToThemByTheirButton()
	{
		Launch();
		var device = new Device(TextWriter.Null);
		// Taps name their target as "Screen.Method" or, as for the credits back button, by an
		// object path.
		device.Run("tap MainMenu.OnOptionsClicked");
		PlayerLoop.RunFor(1f);
		device.Run("tap Options.OnCreditsClicked");
		PlayerLoop.RunFor(1f);
		Assert.Equal("Credits", ScreenManager.GetCurrentScreenName());
		device.Run("tap Credits/BackButton");
		PlayerLoop.RunFor(1f);
		Assert.Equal("Options", ScreenManager.GetCurrentScreenName());
	}

	[Fact]
	public void TheNavBarsExitOnTheDerbyResultsLeadsBackToTheMainMenu()
	{
		Launch();
		// The nav bar is static: one an earlier test left up is put down first.
		GameMode.SetGameMode(eGameMode.Authentic);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		StatsTracker.Instance.Reset();
		// Placed 2 gives the results screen a single-player Authentic result to show.
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.Placed, 2);
		ScreenManager.ShowScreenPersistent("NavBar");
		NavBar.Hide();
		PlayerLoop.RunFrame();
		ScreenManager.ShowScreen("DerbyResults", false);
		PlayerLoop.RunFor(1f);
		// On the results screen the nav bar's back button reads EXIT.
		Assert.Contains(Buttons.Look(), l => l == "NavBar/Back/BackButton/Label: EXIT");
		// EXIT hurries the results' animations until they are done, then leaves.
		for (int i = 0; i < 20 && ScreenManager.GetCurrentScreenName() != "MainMenu"; i++)
		{
			// Up to 20 presses with 1 s between them. The loop stops as soon as MainMenu is
			// current.
			Assert.True(Buttons.Press(NavBar.Instance, "OnBackClicked"));
			PlayerLoop.RunFor(1f);
		}
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
		// Leaving for the main menu also takes the nav bar down.
		Assert.False(NavBar.Instance.IsShowing);
	}
}
