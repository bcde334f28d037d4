/*
 * Runs the stats and achievements drop-down screen, which is reached through static Show, Hide and
 * UpdateMultiplayerRating. These go through the instance and GameObject recorded in OnStart. Tab
 * buttons are highlighted one at a time and reset to the first tab on each show. The Stats and
 * Achievements choices swap which child panel is active, while the platform choice opens the
 * network's third-party achievements and closes the drop-down.
 */
using UnityEngine;

public class LeftDropDown : ScreenBase
{
    public Stats m_dropDownStats;
    public Achievements m_dropDownAchievements;

    private static LeftDropDown instance;
    public static LeftDropDown Instance { get { return instance; } }

    [SerializeField] private UIButton m_statsButton;
    [SerializeField] private UIButton m_achievementsButton;
    [SerializeField] private UIButton m_platformAchievementsButton;
    [SerializeField] private UISprite m_platformAchievementsIcon;
    [SerializeField] private UILabel m_platformAchievementslabel;

    private static readonly string GooglePlayBadgeSpriteName = "ic_play_games_badge_green";
    private static readonly string GameCenterBadgeSpriteName = "ic_game_center_icon";

	public enum eStatsMenu
	{
		Stats,
		Achievements,
        PlatformAchievements,
	};

    [HeaderAttribute("Tabs")]
    [SerializeField] private TabButton[] tabButtons;

    /// <summary>
    /// Set in OnStart together with instance; Show and Hide read it, so they need OnStart to have
    /// run first.
    /// </summary>
    public static GameObject self;

	public override void OnAwake ()
	{
		base.OnAwake ();
        m_platformAchievementslabel.text = "GOOGLE PLAY";
        m_platformAchievementsIcon.spriteName = GooglePlayBadgeSpriteName;
	}

	public static void Show( )
	{
        // Acts only while the screen is inactive, so repeated calls do not show it again;
        // achievements are refreshed before the screen manager shows it persistently.
        if (!self.activeSelf)
        {
            instance.m_dropDownAchievements.UpdateAchievementsMenu();        
            ScreenManager.ShowScreenPersistent("LeftDropDown");
        }
	}

	public static void Hide( )
	{
		// The mirror check: hiding an already inactive drop-down does nothing.
		if (self.activeSelf)
        {
            instance.m_dropDownAchievements.UpdateAchievementsMenu();
            instance.TransitionOut();
        }
	}

	public override void OnStart ()
	{
        self = gameObject;
        instance = this;

        foreach (var tabButton in tabButtons)
        {
            // Every tab reports its clicks to HandleTabClicked, which leaves exactly the clicked
            // tab active.
            tabButton.OnTabClicked += HandleTabClicked;
        }
	}

    protected override void OnShow()
    {
        base.OnShow();

        for (var i = 0; i < tabButtons.Length; i++)
        {
            // Index 0 becomes the active tab every time the screen is shown, whatever tab was
            // clicked last.
            tabButtons[i].SetActiveState(i == 0);
        }
    }

    void HandleTabClicked(TabButton clickedTab)
    {
        foreach (var tabButton in tabButtons)
        {
            tabButton.SetActiveState(tabButton == clickedTab);
        }
    }

    public override void TransitionIn()
    {
        m_dropDownStats.UpdateUserStats();
        base.TransitionIn();           
    }

	public void OnClicked( )
	{
        CurrencyBar.Instance.OnStatsClicked();
	}

	public override void TransitionOutComplete()
	{
		base.TransitionOutComplete();
	}

	public override void TransitionOut()
	{
		base.TransitionOut( );
	}

	void SetMenuTabActive( eStatsMenu screen)
	{
        // The chosen tab's button is disabled and the other two are enabled, so the current tab
        // cannot be selected again; for example, Achievements disables only m_achievementsButton.
        m_achievementsButton.isEnabled = (screen != eStatsMenu.Achievements);
        m_platformAchievementsButton.isEnabled = (screen != eStatsMenu.PlatformAchievements);
        m_statsButton.isEnabled = (screen != eStatsMenu.Stats);

        switch(screen)
        {
            case(eStatsMenu.Stats):               
                m_dropDownStats.UpdateUserStats();
                m_dropDownAchievements.gameObject.SetActive(false);
                m_dropDownStats.gameObject.SetActive(true);
                m_dropDownAchievements.UpdateAchievementsMenu();
                CYVERA.Analytics.AnalyticsManager.TrackState(CYVERA.Analytics.StateNames.Stats);
                break;            

            case(eStatsMenu.Achievements):
                // Set before the panel becomes active and before RefreshAchievementData(false)
                // runs.
                m_dropDownAchievements.HasCheckedProgress = true;
                m_dropDownStats.gameObject.SetActive(false);
                m_dropDownAchievements.gameObject.SetActive(true);
                m_dropDownAchievements.RefreshAchievementData(false);
                m_dropDownAchievements.BringToTop();
                CYVERA.Analytics.AnalyticsManager.TrackState(CYVERA.Analytics.StateNames.Achievements);
                break;
            case(eStatsMenu.PlatformAchievements):
                DerbyNetwork.Instance.ShowThirdPartyAchievements();
                CurrencyBar.Instance.HideBacking();
                CurrencyBar.Instance.EnableAllButtons();
                // Hide refreshes achievements and transitions out, closing the drop-down after the
                // platform view opens.
                Hide();
                break;                  
        }
	}    

	public static void UpdateMultiplayerRating()
	{
		// Skips the update when no stats panel is assigned; Instance itself must already be set by
		// OnStart.
		if (Instance.m_dropDownStats != null)
        {
			Instance.m_dropDownStats.UpdateMultiplayerRating();
        }
    }

    public void OnStatsClicked()
    {
        SetMenuTabActive(eStatsMenu.Stats);
    }

    public void OnAchievementsClicked()
    {
        SetMenuTabActive(eStatsMenu.Achievements);
    }

    public void OnPlatformAchievementsClicked()
    {
        DerbyNetwork.Instance.ShowThirdPartyAchievements();
        CurrencyBar.Instance.HideBacking();
        CurrencyBar.Instance.EnableAllButtons();
        Hide();
    }
}
