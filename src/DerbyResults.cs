/*
 * Drives the derby post-race results screen. On show it resets the results panel rows and looks up
 * the reward for the player's finishing place, which picks the place row's currency. It then
 * starts a coroutine that waits, centres the scroll view on the panel and lets the panel tally
 * earnings. When the tally ends, earnings are awarded and m_animationsFinished is set. That flag
 * decides whether a navigation button leaves the screen or only speeds up the animation by raising
 * Time.timeScale. Leaving goes to the main menu, to player select after a ticket check in single
 * player, or through a server connect and login flow in multiplayer that ends on the game list or
 * the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYVERA.Network;

public class DerbyResults : ScreenBase
{

    [SerializeField]
    private DerbyResultsPanel m_resultsPanel;

    [SerializeField]
    private UIScrollView m_scrollView;

    /// <summary>
    /// Cleared on TransitionIn and set only in FinishedResultTally; until it is true, both
    /// navigation buttons only speed up the tally instead of leaving.
    /// </summary>
    private bool m_animationsFinished;

	public DerbyResultsPanel GetResultsPanel()
    {
        return m_resultsPanel;
    }

    public override void TransitionIn()
    {
        m_animationsFinished = false;

        CurrencyBar.Show();
        // Called with false on entry and with true on each path that leaves the screen from
        // OnBackClicked or OnForwardClicked.
        CurrencyBar.Instance.DisableButtonsForResults(false);

        // Menu music starts only if it is not already looping and the music category is at full
        // volume; the enter sound plays only together with it.
        if (!AudioController.IsPlaying("MainMenu_Loop") && AudioController.GetCategoryVolume("USER_MUSIC") == 1.0f)
        {
            AudioController.PlayMusic("MainMenu_Loop");

            AudioController.Play("UI_EnterFE");
        }

        // Once the onboarding key exists, only an EXIT button wired to OnBackClicked is shown, in
        // the forward slot; otherwise multiplayer shows a single ADVANCE button and single player
        // shows both EXIT and PLAY AGAIN.
        if (PlayerPrefs.HasKey("OnboardingComplete"))
        {
            NavBar.Show(null, string.Empty, string.Empty, OnBackClicked, NavBar.DefaultForwardSpriteName, "EXIT");
        }
        else if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
        {
            NavBar.Show(null, string.Empty, string.Empty, OnForwardClicked, NavBar.DefaultForwardSpriteName, "ADVANCE");
        }
        else
        {
            NavBar.Show(OnBackClicked, NavBar.DefaultBackSpriteName, "EXIT", OnForwardClicked, NavBar.DefaultForwardSpriteName, "PLAY AGAIN");
        }

        PlayerModelOverlay.Show(PlayerModelOverlay.Position.LeftCloseup);

        base.TransitionIn();
    }

    protected override void OnShow()
    {
        m_resultsPanel.ResetInfo();

        // Each result row is cleared and set to zero coins before the tally starts.
        for (int i = 0; i < m_resultsPanel.GetResultRows().Length; ++i)
        {
            m_resultsPanel.GetResultRows()[i].ResetInfo();
            m_resultsPanel.GetResultRows()[i].Init(0, Currency.Type.Coins);
        }

        m_resultsPanel.GetPlaceRow().ResetInfo();
        m_resultsPanel.GetDistanceRow().ResetInfo();


		// Get place
		int place = Mathf.RoundToInt(StatsTracker.Instance.GetStat(StatsTracker.eStatType.Placed));

		// Get reward amount and currency for the place
		ObjectPersistence.TunableReward reward = null;

        // The Placed stat is rounded to an int and compared with each reward's Value; Find returns
        // the first match or null, so place 2 selects the first reward whose Value is 2.
        if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
        {
            reward = DatabaseManager.TunableDB.TunableData.DerbyMP.Rewards.Find(delegate(ObjectPersistence.TunableReward tunableReward)
            {
                return tunableReward.Value == place;
            });
        }
        else
        {
            reward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find(delegate(ObjectPersistence.TunableReward tunableReward)
            {
                return tunableReward.Value == place;
            });
        }

        // A missing reward falls back to coins and a SeltaLor reward switches the place row to
        // that currency; any other reward type leaves the place row reset but with no Init call.
        if (reward == null || reward.Type == DerbyReward.eType.Coins)
        {
            m_resultsPanel.GetPlaceRow().Init(0, Currency.Type.Coins);
        }
        else if (reward.Type == DerbyReward.eType.SeltaLor)
        {
            m_resultsPanel.GetPlaceRow().Init(0, Currency.Type.SeltaLor);
        }

        // The tally runs as a coroutine, so the analytics event below is logged before the tally
        // finishes.
        StartCoroutine(StartResultsRoutine());

        if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
        {
            FlurryEvents.LogEvent(FlurryEvents.PostMatchResultsDerbyMP, false);
        }
        else
        {
            FlurryEvents.LogEvent(FlurryEvents.PostMatchResultsDerby, false);
        }
    }

    private IEnumerator StartResultsRoutine()
    {
		// Scrolling stays off through the delay and the tally and is turned back on in
		// FinishedResultTally.
		m_scrollView.GetComponent<UIScrollView>().enabled = false;

        yield return new WaitForSeconds(1.2f);

        // After the 1.2 second wait, the view is centred on the results panel before counting
        // starts.
        m_scrollView.GetComponent<UICenterOnChild>().CenterOn(m_resultsPanel.transform, false);

        // FinishedResultTally is passed to the panel as its completion callback; yielding on the
        // nested coroutine keeps this routine alive until the tally ends.
        yield return StartCoroutine(m_resultsPanel.StartResultTally(FinishedResultTally));
    }

    private void FinishedResultTally()
    {
        // Earnings are awarded before the flag is set, so the player cannot leave before the award
        // call has run.
        m_resultsPanel.AwardEarnings();

        // Turn on flag so player can exit
        m_animationsFinished = true;

        // Stop the bar fill sound effect
        AudioController.Stop("UI_BarFill");

        // Undoes any speed-up requested during the tally, because Time.timeScale affects the whole
        // game.
        ResetTimeScale();

        m_scrollView.GetComponent<UIScrollView>().enabled = true;

        // Check for new achievements after all winnings have been given out
        AchievementsManager.Instance.CheckNewAchievements(null);
    }

    public override void TransitionOut()
    {
        // Restores normal speed even if the screen leaves while still sped up.
        ResetTimeScale();
        base.TransitionOut();
    }

    private void ResetTimeScale()
    {
        PlayerModelOverlay.SetAnimationSpeed(1.0f);
        Time.timeScale = 1.0f;
    }

    private void SpeedUpTimeScale()
    {
        // With the value 5, timeScale becomes 5 and the overlay animation speed becomes 1 / 5 =
        // 0.2.
        PlayerModelOverlay.SetAnimationSpeed(1.0f / SpeedUpTimeScaleValue);
        Time.timeScale = SpeedUpTimeScaleValue;
    }

    public void OnBackClicked()
    {
        // Before the tally ends, a click only speeds things up; repeated clicks keep the same
        // fixed speed.
        if(m_animationsFinished)
        {
            ResetTimeScale();
            ScreenManager.ShowScreen("MainMenu", false);

            CurrencyBar.Instance.DisableButtonsForResults(true);
        }
        else
        {
            SpeedUpTimeScale();
        }
    }


    public void OnForwardClicked()
    {
        if (m_animationsFinished)
        {
            ResetTimeScale();

            // Multiplayer goes through the server connection flow, while single player checks for
            // one ticket and continues only through the success callback.
            if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
            {
                CheckConnection();
            }
            else
            {
                DatabaseManager.ActiveUser.CheckTickets(1, TicketCheckSucceeded, TicketCheckFailed);
            }

            CurrencyBar.Instance.DisableButtonsForResults(true);
        }
        else
        {
            SpeedUpTimeScale();
        }
    }

    void TicketCheckFailed()
    {
    }

    /// <summary>
    /// Sets Authentic mode and single player before going to player select.
    /// </summary>
    void TicketCheckSucceeded()
    {
        GameMode.SetGameMode(eGameMode.Authentic);
        GameMode.SetPlayMode(ePlayMode.SinglePlayer);
        PregameUI.GoToPlayerSelect();
    }

    /// <summary>
    /// Closes the label popups after a 0.1 second delay; started from the connect callback.
    /// </summary>
    private IEnumerator ClosePopup()
    {
        yield return new WaitForSeconds(0.1f);

        PopupFactory.CloseAllLabelPopups();
    }

    private void CheckConnection()
    {
        // When not logged in, a connecting popup is shown with the network timeout, and its
        // callback unsubscribes the connect handler; the handler is subscribed before Connect is
        // called.
        if (!DerbyNetwork.Instance.IsLoggedIn())
        {
            PopupFactory.CreateLabelPopup("Connecting to server...", DerbyNetwork.TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError(10001), (string str) =>
            {
                DerbyNetwork.Instance.SmartFoxConnectedAction -= this.SmartFoxConnectedAction;
            }, false);
            DerbyNetwork.Instance.SmartFoxConnectedAction += this.SmartFoxConnectedAction;
            DerbyNetwork.Instance.Connect(false);
        }
        else if (DerbyNetwork.Instance.IsLoggedIn())
        {
            OnLoginResult(LoginResult.Success);
        }
        else if (DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.RequestLogin(OnLoginResult, false);
        }
        else
        {
            PopupFactory.CloseAllLabelPopups();

            ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10008), new Vector2(200, 200), PopupButtons.OK);
            popup.GetResult((PopupResult close) =>
            {
                popup.Close();
            });
        }
    }

    private void SmartFoxConnectedAction(bool result)
    {
        StartCoroutine(ClosePopup());
        // Unsubscribes itself so it runs once per connect attempt.
        DerbyNetwork.Instance.SmartFoxConnectedAction -= this.SmartFoxConnectedAction;

        // Login is requested only if the connect succeeded and internet is available; otherwise
        // error 10008 is shown.
        if (result && DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.RequestLogin(OnLoginResult, false);
        }
        else
        {
            ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10008), new Vector2(200, 200), PopupButtons.OK);
            popup.GetResult((PopupResult close) =>
            {
                popup.Close();
            });
        }
    }

    private void OnLoginResult(LoginResult result)
    {
        PopupFactory.CloseAllLabelPopups();

        // The login result is acted on only after the user tracker data returns; a flagged account
        // turns the result into Failure and shows error 30004.
        DerbyNetwork.Instance.GetUserTrackerData((UserTrackerResponse response) =>
        {
            bool hackDetected = false;

            // Handle HackDetected
            if (response.Status == UserTrackerResponse.eStatus.Success)
            {
                UserTracker userTrackerData = response.UserTrackerData;
                hackDetected = userTrackerData.hackDetected;

                if (hackDetected)
                {
                    result = LoginResult.Failure;

                    ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(30004), PopupButtons.OK);
                    popup.GetResult((PopupResult popupResult) =>
                    {
                        popup.Close();
                    });
                }
            }

            // Success opens the multiplayer game list and Cancel returns to the main menu. Failure
            // also returns to the main menu, after error 10000 unless the flagged-account popup
            // was already shown.
            switch (result)
            {
                case LoginResult.Success:

                    ScreenManager.ShowScreen("MPGameList", false);

                    break;
                case LoginResult.Cancel:

                    ScreenManager.ShowScreen("MainMenu", false);

                    break;
                case LoginResult.Failure:

                    if (!hackDetected)
                    {
                        ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10000), new Vector2(200, 200), PopupButtons.OK);
                        popup.GetResult((PopupResult popupResult) =>
                        {
                            popup.Close();
                        });
                    }
                    ScreenManager.ShowScreen("MainMenu", false);
                    break;
            }
        });
    }

    /// <summary>
    /// Factor applied to Time.timeScale while the tally is sped up.
    /// </summary>
    private static readonly float SpeedUpTimeScaleValue = 5.0f;
}
