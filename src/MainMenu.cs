/*
 * Main menu screen. On awake it publishes itself as Instance and hides the tutorial arrows.
 * Entering it shows the currency bar and bottom nav, hides the nav bar and sets up the season pass
 * button. After the transition, either the normal daily flow or the onboarding step for the
 * current tutorial state runs. The play buttons set the game mode and open PregameUI, and the
 * other buttons open their screens.
 */
using UnityEngine;

public class MainMenu : ScreenBase
{
	/// <summary>
	/// Set in OnAwake; null until this screen has awoken.
	/// </summary>
	private static MainMenu instance;

	public static MainMenu Instance { get { return instance; } }

	public GameObject packArrow;
	public GameObject arcadeArrow;
	public SeasonPassHomeButton seasonPassButton;

	public override void OnAwake()
	{
		instance = this;
		packArrow.SetActive(false);
		arcadeArrow.SetActive(false);
	}

	public override void TransitionIn()
	{
		CurrencyBar.Show();
		NavBar.Hide();
		ScreenManager.ShowScreenPersistent("BottomNav");
		seasonPassButton.SetupButton();
		base.TransitionIn();
	}

	/// <summary>A returning player gets the day's reward, then the interstitials; a new one goes on with the onboarding.</summary>
	public override void TransitionInComplete()
	{
		// The base completion runs before any reward or onboarding step starts.
		base.TransitionInComplete();
		OnboardingFlowManager onboarding = OnboardingFlowManager.Instance;
		// While an OnboardingPopup exists, nothing more starts; tutorial states not listed below
		// also do nothing.
		if (!onboarding.IsInTutorialMode)
			RewardManager.Instance.CheckDailyRewards(() => InterstitialManager.Instance.DisplayInterstitials(null));
		else if (FindObjectOfType(typeof(OnboardingPopup)) != null)
			return;
		else if (onboarding.TutorialState == Inventory.TutorialState.Start || onboarding.TutorialState == Inventory.TutorialState.StartReturningUser)
			onboarding.InitMainMenuOnboard();
		else if (onboarding.TutorialState == Inventory.TutorialState.Pack)
			ShowPackArrow();
		else if (onboarding.TutorialState == Inventory.TutorialState.FirstGame)
			onboarding.ShowArcade();
		else if (onboarding.TutorialState == Inventory.TutorialState.Account)
			onboarding.ShowAccount();
	}

	public void ShowPackArrow() { packArrow.SetActive(true); }

	public void HidePackArrow() { packArrow.SetActive(false); }

	public void ShowArcadeArrow() { arcadeArrow.SetActive(true); }

	public void OnFreePackClicked() { RewardManager.Instance.OpenDripReward(); }

	public void OnPlayClicked() { Play(eGameMode.Authentic); }

	public void OnArcadeClicked() { Play(eGameMode.Arcade); }

	private void Play(eGameMode mode)
	{
		// Relies on the order of TutorialState: any tutorial state before FirstGame repeats the
		// last onboarding message instead of starting a game.
		if (OnboardingFlowManager.Instance.IsInTutorialMode && OnboardingFlowManager.Instance.TutorialState < Inventory.TutorialState.FirstGame)
		{
			OnboardingFlowManager.Instance.FireLastMessage();
			return;
		}
		// Mode and single-player play are set before PregameUI opens.
		GameMode.SetGameMode(mode);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		ScreenManager.ShowScreen("PregameUI", false);
	}

	public void OnSeasonPassClicked() { ScreenManager.ShowScreen("SeasonPassScreen", false); }

	public void OnNewsClicked() { ScreenManager.ShowScreen("NewsFeed", false); }

	public void OnRankingClicked() { ScreenManager.ShowScreen("TournamentScreen", false); }

	public void OnOptionsClicked() { ScreenManager.ShowScreen("Options", false); }

	public void OnAccountClicked() { Account.Show(); }
}
