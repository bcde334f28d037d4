using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class UiTests
{
	private static readonly List<string> log = new List<string>();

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
		new GameObject("ScreenManager").AddComponent<ScreenManager>().defaultScreen = "A";
		foreach (string name in new[] { "A", "B", "NavBar", "LeftDropDown" }) new GameObject(name).AddComponent<RecordingScreen>();
	}

	[Fact]
	public void ShowScreenTransitionsTheCurrentOutAndTheNamedInKeepingThePrevious()
	{
		SceneManager.RegisterScene("UiTestScreens", Screens);
		SceneManager.Build("UiTestScreens", LoadSceneMode.Single);
		PlayerLoop.RunFor(0.2f);
		Assert.Equal("A", ScreenManager.GetCurrentScreenName());
		Assert.False(ScreenManager.GetLoadedScreen("B").gameObject.activeSelf);

		log.Clear();
		ScreenManager.ShowScreen("B", false);
		PlayerLoop.RunFrame();
		Assert.Equal(new[] { "A:Out", "B:In", "B:OnShow", "A:OutComplete", "A:OnHide", "B:InComplete" }, log);
		Assert.Equal("B", ScreenManager.GetCurrentScreenName());
		Assert.Equal("A", ScreenManager.GetPreviousScreenName());
		Assert.False(ScreenManager.GetLoadedScreen("A").gameObject.activeSelf);

		log.Clear();
		ScreenManager.ShowScreen("A", true);
		Assert.Equal(new[] { "B:Out" }, log);
		PlayerLoop.RunFrame();
		PlayerLoop.RunFrame();
		Assert.Equal(new[] { "B:Out", "B:OutComplete", "B:OnHide", "A:In", "A:OnShow", "A:InComplete" }, log);
		Assert.Equal("B", ScreenManager.GetPreviousScreenName());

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
		ok.GetResult(result => { results.Add(result); ok.Close(); });
		Assert.True(PopupFactory.IsModalPopupActive);
		Assert.Contains(Buttons.Look(), l => l == "ModalPopup/Text: Saved.");
		Assert.True(Buttons.Press(ok, "OnOKClicked"));
		PlayerLoop.RunFrame();

		ModalPopup quit = PopupFactory.CreateModalPopup("Quit {0}?", "Confirm", new Vector2(200, 200), PopupButtons.YesNo, "game");
		Assert.Equal("Quit game?", quit.Text);
		Assert.False(Buttons.Press(quit, "OnOKClicked"));
		Assert.True(Buttons.Press(quit, "OnNoClicked"));
		quit.GetResult(result => results.Add(result));
		Assert.Equal(new[] { PopupResult.OK, PopupResult.No }, results);
		quit.Close();
		PlayerLoop.RunFrame();
		Assert.False(PopupFactory.IsModalPopupActive);
	}
}
