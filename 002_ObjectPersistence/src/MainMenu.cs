using UnityEngine;

// The front end's home screen: play, the season pass, news, rankings, options and the account, with the currency
// bar and the bottom nav beside it, and the onboarding arrows that point at the pack and arcade buttons.
public class MainMenu : ScreenBase
{
	private static MainMenu instance;

	public static MainMenu Instance { get { return instance; } }

	public GameObject packArrow;
	public GameObject arcadeArrow;

	public override void OnAwake()
	{
		instance = this;
		packArrow.SetActive(false);
		arcadeArrow.SetActive(false);
	}

	public override void TransitionIn()
	{
		CurrencyBar.Show();
		ScreenManager.ShowScreenPersistent("BottomNav");
		base.TransitionIn();
	}

	public override void TransitionInComplete()
	{
		base.TransitionInComplete();
		RewardManager.Instance.CheckDailyRewards(null);
	}

	public void ShowPackArrow() { packArrow.SetActive(true); }

	public void HidePackArrow() { packArrow.SetActive(false); }

	public void ShowArcadeArrow() { arcadeArrow.SetActive(true); }

	public void OnPlayClicked() { ScreenManager.ShowScreen("PregameUI", false); }

	public void OnSeasonPassClicked() { ScreenManager.ShowScreen("SeasonPassScreen", false); }

	public void OnNewsClicked() { ScreenManager.ShowScreen("NewsFeed", false); }

	public void OnRankingClicked() { ScreenManager.ShowScreen("Ranking", false); }

	public void OnOptionsClicked() { ScreenManager.ShowScreen("Options", false); }

	public void OnTutorialClicked() { ScreenManager.ShowScreen("TutorialMode", false); }

	public void OnAccountClicked() { Account.Show(); }
}
