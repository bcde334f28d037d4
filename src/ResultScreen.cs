/*
 * Runs the post-game result screen as a short sequence of panels. OnShow picks the first panel
 * from the game mode: head-to-head shows the match result, arcade shows objectives, and any other
 * mode goes straight to rewards. Each panel raises OnPanelComplete, whose handler sets
 * resultsComplete or rewardsComplete and reveals the continue button. OnContinueButtonClick reads
 * those two flags to move from the first panel to rewards, and from rewards to the main menu. When
 * rewards finish, premium-plus season pass holders get the reward totals credited again
 * automatically; other players may be offered a rewarded video that credits them.
 */
using DG.Tweening;
using ObjectPersistence;
using CYVERA.Analytics;
using UnityEngine;

public class ResultScreen : ScreenBase
{
    /// <summary>
    /// Editor-selected panel that SetupDebugMode shows on its own; None hides all three.
    /// </summary>
    public enum DebugMode
    {
        None,
        Result,
        Reward,
        Objective
    }

    [SerializeField]
    private ResultScreenResultPanel resultsPanel;
    [SerializeField]
    private ResultScreenRewardPanel rewardsPanel;
    [SerializeField]
    private ObjectiveResultsPanel objectivesPanel;
    [SerializeField]
    private GameObject continueButton;

    [Header("Double Rewards Buttons")]
    [SerializeField] private GameObject doubleRewardsButton;
    [SerializeField] private GameObject doubleCoinsButton;
    [SerializeField] SeasonPassTicketView premiumPlusIsActiveIcon = default;
    [SerializeField] SeasonPassTicketView premiumPlusIncentive = default;

    /// <summary>
    /// Progress flags read by OnContinueButtonClick: resultsComplete marks the results or
    /// objectives stage done, and rewardsComplete the rewards stage.
    /// </summary>
    private bool resultsComplete;
    private bool rewardsComplete;   

    [Header("Debug Mode")]
    [SerializeField]
    private DebugMode debugMode = DebugMode.None;

    #region Base Screen Implementation

    public override void OnAwake()
    {
        base.OnAwake();
        // Objectives start hidden; only ShowObjectives, used for arcade games, turns them on.
        NGUITools.SetActive(objectivesPanel.gameObject, false);
        // Subscribed once here, so each panel's completion drives the continue button on every
        // later show.
        resultsPanel.OnPanelComplete += OnResultsComplete;
        rewardsPanel.OnPanelComplete += OnRewardsComplete;
        objectivesPanel.OnPanelComplete += OnObjectivesComplete;
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    private void SetupDebugMode()
    {
        // Each panel is active only when it matches debugMode, and then that panel's
        // ShowDebugSequence runs.
        NGUITools.SetActive(resultsPanel.gameObject, debugMode == DebugMode.Result);
        NGUITools.SetActive(rewardsPanel.gameObject, debugMode == DebugMode.Reward);
        NGUITools.SetActive(objectivesPanel.gameObject, debugMode == DebugMode.Objective);

        if (debugMode == DebugMode.Reward)
        {
            rewardsPanel.ShowDebugSequence();
        }
        else if (debugMode == DebugMode.Result)
        {
            resultsPanel.ShowDebugSequence();
        }
        else if (debugMode == DebugMode.Objective)
        {
            objectivesPanel.ShowDebugSequence();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        
        CurrencyBar.Show();
        // Passed false here and true in OnContinueButtonClick when leaving for the main menu.
        CurrencyBar.Instance.DisableButtonsForResults(false);

        // Double-reward buttons and premium-plus icons are reset on every show so nothing from a
        // previous result lingers; OnRewardsComplete reveals the right one later.
        NGUITools.SetActive(doubleRewardsButton, false);
        NGUITools.SetActive(doubleCoinsButton, false);

        NGUITools.SetActive(premiumPlusIsActiveIcon.gameObject, false);
        NGUITools.SetActive(premiumPlusIncentive.gameObject, false);

        if (GameMode.GetGameMode() == eGameMode.HeadToHead)
        {
            ShowResults();
            TournamentDataManager.Instance.RefreshTournamentData();
        }
        else if (GameMode.GetGameMode() == eGameMode.Arcade)
        {
            ShowObjectives();
        }
        else
        {
            ShowRewards();
        }
        AnalyticsManager.TrackState(StateNames.ResultsScreen);
    }

    public override void TransitionIn()
    {
        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
    }

    public override void TransitionOut()
    {
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();
    }

    private void ShowObjectives()
    {
        // Each Show method hides the continue button until the shown panel fires its completion
        // event.
        NGUITools.SetActive(continueButton, false);
        NGUITools.SetActive(resultsPanel.gameObject, false);
        NGUITools.SetActive(rewardsPanel.gameObject, false);
        NGUITools.SetActive(objectivesPanel.gameObject, true);
        objectivesPanel.ShowObjectives();
    }

    private void ShowResults()
    {
        NGUITools.SetActive(continueButton, false);
        NGUITools.SetActive(resultsPanel.gameObject, true);
        NGUITools.SetActive(rewardsPanel.gameObject, false);
        NGUITools.SetActive(objectivesPanel.gameObject, false);
        resultsPanel.ShowResults(MultiplayerManager.Instance.CompletedGame);
    }

    private void ShowRewards()
    {
        NGUITools.SetActive(continueButton, false);
        NGUITools.SetActive(objectivesPanel.gameObject, false);
        NGUITools.SetActive(resultsPanel.gameObject, false);
        NGUITools.SetActive(rewardsPanel.gameObject, true);
        // Marks the results stage done for modes that skip it, so the flags read the same as after
        // a head-to-head or arcade game.
        resultsComplete = true;
        rewardsPanel.ShowRewards();
    }

    private void OnResultsComplete()
    {
        resultsComplete = true;
        NGUITools.SetActive(continueButton, true);
    }

    private void OnRewardsComplete()
    {
        rewardsComplete = true;

        SeasonProgress premium = DatabaseManager.ActiveUser.GetActiveSeasonProgress();
        // A user with no active season progress is treated like one without premium plus.
        if (premium == null || !premium.premiumPlusPurchased)
        {
            NGUITools.SetActive(continueButton, true);
            ShowDoubleButton();
        }
        else
        {
            // Premium-plus holders skip the ad offer; ShowSeasonPassPlusBonus credits the extra
            // reward itself.
            ShowSeasonPassPlusBonus();
            NGUITools.SetActive(continueButton, true);
        }

        // Runs after both branches, so achievements are checked whether or not the reward is
        // doubled.
        AchievementsManager.Instance.CheckNewAchievements(null);
    }

    private void OnObjectivesComplete()
    {
        resultsComplete = true;
        NGUITools.SetActive(continueButton, true);
    }

    public void OnPremiumIncentiveClick()
    {
        //Insert text for pass upgrade popup
        string contentText = Localization.instance.Get("$SeasonPass_RewardIncentive");
        string titleText = Localization.instance.Get("$SeasonPass_RewardIncentive_Title");
        ModalPopup popup = PopupFactory.CreateModalPopup(contentText, titleText, PopupButtons.OK);
        popup.GetResult((PopupResult result) =>
        {
            popup.Close();
        });
    }

    public void OnPremiumBonusClick()
    {
        string titleText = Localization.instance.Get("$DoubleRewards_Confirmation_Title");
        string contentText = string.Empty;

        // With 50 coins and 10 bucks both numbers fill the first message; with 0 bucks only the
        // coin total fills the second. This popup only confirms and credits nothing.
        if (rewardsPanel.TotalBuckReward > 0)
        {
            contentText = string.Format(Localization.instance.Get("$DoubleRewards_Confirmation_Message"),
                rewardsPanel.TotalCoinReward, rewardsPanel.TotalBuckReward);
        }
        else
        {
            contentText = string.Format(Localization.instance.Get("$DoubleRewards_Confirmation_MessageNoBucks"),
                rewardsPanel.TotalCoinReward);
        }
        

        ModalPopup popup = PopupFactory.CreateModalPopup(contentText, titleText, PopupButtons.OK);
        popup.GetResult((PopupResult result) =>
        {
            popup.Close();
        });
    }

    private void ShowSeasonPassPlusIncentive()
    {
        premiumPlusIncentive.ShowPlusNotPurchased();
        premiumPlusIncentive.gameObject.SetActive(true);
        // The incentive fades from alpha 0 to 1 over one second, after the double button's
        // scale-in completes.
        UIWidget widget = premiumPlusIncentive.GetComponent<UIWidget>();
        widget.alpha = 0f;
        DOTween.To(() => widget.alpha, (alpha) => widget.alpha = alpha, 1f, 1f);
    }

    private void ShowSeasonPassPlusBonus()
    {
        premiumPlusIsActiveIcon.ShowPlusIsPurchased();

        UIWidget widget = premiumPlusIsActiveIcon.GetComponent<UIWidget>();
        // Alpha is zeroed before activation so the icon does not flash at full opacity for a
        // frame.
        widget.alpha = 0f;
        NGUITools.SetActive(premiumPlusIsActiveIcon.gameObject, true);
        var sequence = DOTween.Sequence();
        // Steps run in order: a 0.25s fade-in, then growth to 1.5x and back over two 0.1s yoyo
        // loops. The callback then shows the message and adds TotalCoinReward and TotalBuckReward
        // to the user's balances.
        sequence.Append(DOTween.To(() => widget.alpha, (alpha) => widget.alpha = alpha, 1f, .25f));
        sequence.Append(premiumPlusIsActiveIcon.transform.DOScale(premiumPlusIsActiveIcon.transform.localScale * 1.5f, 0.1f).SetEase(Ease.InSine).SetLoops(2, LoopType.Yoyo));
        sequence.AppendCallback(() =>
        {
            premiumPlusIsActiveIcon.ShowRewardMessage("Double Rewards!");
            DatabaseManager.ActiveUser.Coins += rewardsPanel.TotalCoinReward;
            DatabaseManager.ActiveUser.SeltaLor += rewardsPanel.TotalBuckReward;
        });
        sequence.Play();
    }

    private void ShowDoubleButton()
    {
        //  show double buttons
        if(AdManager.IsRewardedVideoAvailable(string.Empty))
        {
            if (GameMode.GetGameMode() == eGameMode.HeadToHead)
            {
                AnimateInDoubleButton(doubleCoinsButton);
            }
            else
            {
                AnimateInDoubleButton(doubleRewardsButton);
            }
        }
    }

    private void AnimateInDoubleButton(GameObject button)
    {
        button.GetComponent<UIWidget>().alpha = 0f;
        NGUITools.SetActive(button, true);
        // From() makes the button start at twice its scale and shrink back over 0.25s while
        // TweenAlpha fades it in; the premium-plus incentive appears only after the scale tween
        // completes.
        button.transform.DOScale(Vector3.one * 2, .25f).From().SetEase(Ease.OutBack).OnComplete(() =>
        {
            ShowSeasonPassPlusIncentive();
        });
        TweenAlpha.Begin(button.gameObject, .25f, 1f);
    }

    public void OnDoubleRewardsClick()
    {
        // Totals are captured before the ad so the callback credits the amounts shown at click
        // time.
        int totalCoins = rewardsPanel.TotalCoinReward;
        int totalBucks = rewardsPanel.TotalBuckReward;

        // Both buttons are hidden at once so the offer cannot be started twice.
        NGUITools.SetActive(doubleRewardsButton, false);
        NGUITools.SetActive(doubleCoinsButton, false);

        AdManager.ShowRewardVideo((bool success) =>
        {
            // A failed or unavailable video only shows an error popup, and nothing is credited.
            if (!success)
            {
                string titleText = Localization.instance.Get("$No_Video_Ads_Available_Title");
                string contentText = Localization.instance.Get("$No_Video_Ads_Available");

                ModalPopup popup = PopupFactory.CreateModalPopup(contentText, titleText, PopupButtons.OK);
                popup.GetResult((PopupResult resutl) =>
                {
                    popup.Close();
                });
            }
            else
            {
                string titleText = Localization.instance.Get("$DoubleRewards_Confirmation_Title");
                string contentText = string.Empty;

                if (totalBucks > 0)
                {
                    contentText = string.Format(Localization.instance.Get("$DoubleRewards_Confirmation_Message"),
                        totalCoins, totalBucks);
                }
                else
                {
                    contentText = string.Format(Localization.instance.Get("$DoubleRewards_Confirmation_MessageNoBucks"),
                        totalCoins);
                }

                ModalPopup popup = PopupFactory.CreateModalPopup(contentText, titleText, PopupButtons.OK);
                popup.GetResult((PopupResult result) =>
                {
                    // Coins and bucks are credited only when the confirmation popup returns; the
                    // app-review prompt is then attempted with an empty callback.
                    DatabaseManager.ActiveUser.Coins += totalCoins;
                    DatabaseManager.ActiveUser.SeltaLor += totalBucks;
                    popup.Close();
                    AppReviewManager.TryShowAppReviewPopup(()=>{});
                });
            }
        }, AdManager.Placements.DOUBLE_REWARDS);
        // Tracked as soon as the video is requested, whatever its outcome.
        AnalyticsManager.Track(EventNames.DoubleRewards_Yes);
    }

    public void OnContinueButtonClick()
    {
        // After results or objectives (resultsComplete true, rewardsComplete false), the button
        // advances to rewards. Once rewards are done, or in any other state, it ends the
        // onboarding game step and returns to the main menu.
        if (resultsComplete && !rewardsComplete)
        {
            ShowRewards();
        }
        else
        {
            OnboardingFlowManager.Instance.GameComplete();
            CurrencyBar.Instance.DisableButtonsForResults(true);
            ScreenManager.ShowScreen("MainMenu", false);
        }
    }

    #endregion
}
