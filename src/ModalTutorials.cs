/*
 * Runs a modal tutorial screen that shows either a control-style picker or a localized game-mode
 * explanation. Show stores the requested type on the static instance, which OnStart sets, then
 * asks ScreenManager to display the screen, and OnShow reads that type to choose panels and text.
 * Picking a control style records analytics, updates and saves the user's settings, and then
 * either returns to the Hud or switches the modal to the mode explanation. Continuing marks the
 * tutorial as seen and routes to the Hud or RoundResults. Hud pausing is turned off while the
 * modal is shown and turned back on when it closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModalTutorials : ScreenBase
{
	/// <summary>
	/// HasNext stops at this count: after a reset it returns true twice, then false.
	/// </summary>
	private static readonly int tutorialCount = 2;

	public static GameObject self;

	private static ModalTutorials instance;

	/// <summary>
	/// Chooses what OnShow displays, and is the index of the ShowTutorial flag cleared in
	/// OnContinueClicked.
	/// </summary>
	private ObjectPersistence.UserStore.eTutorialType m_tutorialMode;

	[SerializeField]
	private GameObject m_controlsTutorial;

	[SerializeField]
	private GameObject m_modeTutorial;

	[SerializeField]
	private UILabel m_tutorialTextHeader;

	[SerializeField]
	private UILabel m_tutorialTextLabel;

	[SerializeField]
	private GameObject m_clicky;

	public int tutorialModeShown;

	public static ModalTutorials Instance { get { return instance; } }

	public override void OnStart()
	{
		// The static Show, Hide and Instance members rely on these being set.
		self = gameObject;
		instance = this;
	}

	public static void Show(ObjectPersistence.UserStore.eTutorialType type)
	{
		Debug.Log("Show Modal: " + type.ToString());
		// A Show call while the modal is already visible is ignored, so the displayed type is not
		// replaced.
		if (!self.activeSelf)
		{
			instance.m_tutorialMode = type;
			ScreenManager.ShowScreenPersistent("ModalTutorials");
		}
	}

	public static void Hide()
	{
		if (self.activeSelf)
		{
			ScreenManager.HideScreenPersistent("ModalTutorials");
		}
	}

	protected override void OnShow()
	{
		base.OnShow();
		// Pausing stays off until OnContinueClicked or TransitionOutComplete turns it back on.
		if (ScreenManager.GetLoadedScreen<Hud>("Hud") != null)
		{
			ScreenManager.GetLoadedScreen<Hud>("Hud").CanPause = false;
			ScreenManager.GetLoadedScreen<Hud>("Hud").HideVersusPanel();
		}
		// For any other type, the panels keep their previous state.
		switch (instance.m_tutorialMode)
		{
			case ObjectPersistence.UserStore.eTutorialType.Controls:
				m_controlsTutorial.SetActive(true);
				m_modeTutorial.SetActive(false);
				m_clicky.gameObject.SetActive(false);
				break;
			case ObjectPersistence.UserStore.eTutorialType.HittingArcade:
				m_controlsTutorial.SetActive(false);
				m_modeTutorial.SetActive(true);
				m_tutorialTextHeader.text = Localization.instance.Get("$TutorialArcadeModeTitle");
				m_tutorialTextLabel.text = Localization.instance.Get("$TutorialArcadeMode");
				m_clicky.gameObject.SetActive(true);
				break;
			case ObjectPersistence.UserStore.eTutorialType.HittingAuthentic:
				m_controlsTutorial.SetActive(false);
				m_modeTutorial.SetActive(true);
				m_tutorialTextHeader.text = Localization.instance.Get("$TutorialAuthenticModeTitle");
				m_tutorialTextLabel.text = Localization.instance.Get("$TutorialAuthenticMode");
				m_clicky.gameObject.SetActive(true);
				break;
		}
	}

	public void OnOneTouchClicked()
	{
		SetControls(0);
	}

	public void OnTwoTouchClicked()
	{
		SetControls(1);
	}

	private void SaveUser()
	{
		// In Onboarding the change is kept in memory but not written to the database.
		if (GameMode.GetGameMode() != eGameMode.Onboarding)
		{
			DatabaseManager.UserDb.SaveList();
		}
	}

	private void SetControls(int controlStyle)
	{
		// 0 selects one touch and 1 selects two touch, and the raw number is stored in the
		// Controls setting.
		string value = "1 Touch";
		if (controlStyle == 1)
		{
			value = "2 Touch";
		}
		Dictionary<string, object> eventParams = new Dictionary<string, object>
		{
			{ CYVERA.Analytics.EventNames.Controls_PType, value },
			{ CYVERA.Analytics.EventNames.Controls_PFrom, "Controls Tutorial" }
		};
		CYVERA.Analytics.AnalyticsManager.Track(CYVERA.Analytics.EventNames.Controls, eventParams);
		// The Controls tutorial is marked as seen in every game mode.
		DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.Controls] = false;
		InputMechanicManager.Instance.SetControlStyle((controlStyle != 0) ? InputMechanicManager.ControlStyle.Two_Touch : InputMechanicManager.ControlStyle.One_Touch);
		DatabaseManager.ActiveUser.Settings[(int)Options.eSettings.Controls] = controlStyle;
		SaveUser();
		// In Tutorial mode the modal closes straight to the Hud; otherwise it stays open and shows
		// the explanation for the current mode.
		if (GameMode.GetGameMode() == eGameMode.Tutorial)
		{
			Time.timeScale = 1f;
			Hide();
			ScreenManager.ShowScreen("Hud", false);
		}
		else
		{
			m_controlsTutorial.SetActive(false);
			m_modeTutorial.SetActive(true);
			m_clicky.gameObject.SetActive(true);
			if (GameMode.GetGameMode() == eGameMode.Arcade)
			{
				m_tutorialTextHeader.text = Localization.instance.Get("$TutorialArcadeModeTitle");
				m_tutorialTextLabel.text = Localization.instance.Get("$TutorialArcadeMode");
			}
			else if (GameMode.GetGameMode() == eGameMode.Onboarding)
			{
				m_tutorialTextHeader.text = Localization.instance.Get("$TutorialOnboardingModeTitle");
				m_tutorialTextLabel.text = Localization.instance.Get("$TutorialOnboardingMode");
			}
			else
			{
				m_tutorialTextHeader.text = Localization.instance.Get("$TutorialAuthenticModeTitle");
				m_tutorialTextLabel.text = Localization.instance.Get("$TutorialAuthenticMode");
			}
		}
		// Runs after both branches.
		GameManagerBase.Unpause();
	}

	public void ResetTutorialModePopups()
	{
		tutorialModeShown = 0;
	}

	public static void ResetTutorialMode()
	{
		if (instance != null)
		{
			instance.ResetTutorialModePopups();
		}
	}

	/// <summary>
	/// Each true result uses up one of the tutorialCount popups.
	/// </summary>
	public bool HasNext()
	{
		if (tutorialModeShown < tutorialCount)
		{
			tutorialModeShown++;
			return true;
		}
		return false;
	}

	public void OnContinueClicked()
	{
		DatabaseManager.ActiveUser.ShowTutorial[(int)m_tutorialMode] = false;
		SaveUser();
		string screen = "RoundResults";
		bool singlePlayer = GameMode.GetPlayMode() == ePlayMode.SinglePlayer;
		bool authentic = GameMode.GetGameMode() == eGameMode.Authentic;
		// Only single-player Authentic goes to RoundResults; every other case returns to the Hud.
		if (!singlePlayer)
		{
			screen = "Hud";
		}
		else if (!authentic)
		{
			screen = "Hud";
		}
		if (ScreenManager.GetLoadedScreen<Hud>("Hud") != null)
		{
			ScreenManager.GetLoadedScreen<Hud>("Hud").CanPause = true;
		}
		Hide();
		ScreenManager.ShowScreen(screen, false);
	}

	public override void TransitionOutComplete()
	{
		// In Tutorial mode the Controls modal closes through Hide, and OnContinueClicked never
		// runs there, so pausing is turned back on here.
		if (instance.m_tutorialMode == ObjectPersistence.UserStore.eTutorialType.Controls && ScreenManager.GetLoadedScreen<Hud>("Hud") != null)
		{
			ScreenManager.GetLoadedScreen<Hud>("Hud").CanPause = true;
		}
		GameManagerBase.Unpause();
		base.TransitionOutComplete();
	}
}
