/*
 * Popup that shows a card pack's contents and unlock state, and lets the player start the unlock
 * timer, shorten it with rewarded videos or pay to open the pack now. ShowPack fills the labels
 * from the pack config found through CardPackManager. It then compares the reward with
 * RewardManager's active timer to choose which buttons appear. While the popup is active, Update
 * redraws the video button each frame so the cooldown counts down. Actions that change the reward
 * save the user database and then call ShowPack again to redraw.
 */
using System;
using ObjectPersistence;
using UnityEngine;

public class PackUnlockPopup : MonoBehaviour
{
    [SerializeField]
    private CardPack cardPack = null;
    [SerializeField]
    private UILabel packTitleLabel = null;

    [Header("Start Unlock")]
    [SerializeField]
    private GameObject startUnlockButton = null;
    [SerializeField]
    private CircleClock startUnlockClock = null;

    [Header("Unlock Now")]
    [SerializeField]
    private GameObject unlockNowButton = null;
    [SerializeField]
    private UILabel unlockNowAmountLabel = null;

    [Header("In Progress")]
    [SerializeField]
    private UIButton inProgressButton = null;
    [SerializeField]
    private CircleClock inProgressClock = null;
    [SerializeField]
    private UILabel videoAdButtonText = null;
    [SerializeField]
    private GameObject anotherInProgressLabel = null;

    [Header("Card Counts")]
    [SerializeField]
    private GameObject cardTotalsWidget = null;
    [SerializeField]
    private GameObject coinTotalWidget = null;
    [SerializeField]
    private UITable cardTotalsTable = null;
    [SerializeField]
    private UILabel totalCardLabel = null;
    [SerializeField]
    private UILabel totalCoinLabel = null;
    [SerializeField]
    private GameObject totalRareIcon = null;
    [SerializeField]
    private UILabel totalRareLabel = null;
    [SerializeField]
    private GameObject totalEpicIcon = null;
    [SerializeField]
    private UILabel totalEpicLabel = null;
    [SerializeField]
    private GameObject totalLegendaryIcon = null;
    [SerializeField]
    private UILabel totalLegendaryLabel = null;

    /// <summary>
    /// Both are set by ShowPack and read by the click handlers and Update. They keep the last shown
    /// pack after Hide.
    /// </summary>
    private PackData displayedPackData;
    private PackReward displayedPackReward;

    /// <summary>
    /// Cached rewarded-video availability, refreshed only in ShowInProgress and cleared when a
    /// video click finds no ad. UpdateTimeReductionButton reads it every frame.
    /// </summary>
    private bool adsAvailable = false;

    public void ShowPack(PackReward packReward)
    {
        displayedPackData = CardPackManager.Instance.GetPackConfigByType(packReward.packType, packReward.packName);
        displayedPackReward = packReward;

        cardPack.SetPackData(displayedPackData);
        packTitleLabel.text = displayedPackData.PackName;
        totalCardLabel.text = string.Format(X_FORMAT, displayedPackData.totalNumber);
        totalCoinLabel.text = displayedPackData.CoinRange();
        // Hides the coin row when the coin range text is exactly "0".
        NGUITools.SetActive(coinTotalWidget, totalCoinLabel.text != "0");

        var totalRareCount = displayedPackData.GuaranteedCount(ShardData.RarityType.Rare);
        var totalEpicCount = displayedPackData.GuaranteedCount(ShardData.RarityType.Epic);
        var totalLegendaryCount = displayedPackData.GuaranteedCount(ShardData.RarityType.Legend);

        // The totals row appears only when at least one guaranteed rarity count is positive. For
        // example, rare 2, epic 0 and legendary 0 shows only the rare icon, labelled "x2".
        if (totalRareCount > 0 || totalEpicCount > 0 || totalLegendaryCount > 0)
        {
            NGUITools.SetActive(cardTotalsWidget, true);
            NGUITools.SetActive(totalRareIcon.gameObject, totalRareCount > 0);
            NGUITools.SetActive(totalEpicIcon.gameObject, totalEpicCount > 0);
            NGUITools.SetActive(totalLegendaryIcon.gameObject, totalLegendaryCount > 0);

            totalRareLabel.text = string.Format(X_FORMAT, totalRareCount);
            totalEpicLabel.text = string.Format(X_FORMAT, totalEpicCount);
            totalLegendaryLabel.text = string.Format(X_FORMAT, totalLegendaryCount);

            // Re-lays out the table after the icons' visibility has changed.
            cardTotalsTable.Reposition();
        }
        else
        {
            NGUITools.SetActive(cardTotalsWidget, false);
        }

        // ActiveTimer gives the reward currently on the timer, or null when none is. This selects
        // one of the three button states below.
        PackReward activePackTimer = RewardManager.Instance.ActiveTimer();

        // All state controls are hidden first, so each branch only has to enable its own.
        NGUITools.SetActive(startUnlockButton, false);
        NGUITools.SetActive(unlockNowButton, false);
        NGUITools.SetActive(inProgressButton.gameObject, false);
        NGUITools.SetActive(anotherInProgressLabel.gameObject, false);

        if (activePackTimer == null)
        {
            //Pack has not been unlocked
            ShowStartUnlock(packReward);           
        }
        else if (activePackTimer == packReward)
        {
            //Pack is currently being unlocked
            ShowInProgress(packReward);
            // Both the running pack and a waiting pack offer pay-to-open. Only the no-timer state
            // offers Start Unlock.
            ShowUnlockNowButton(packReward);
        }
        else if (activePackTimer != packReward)
        {
            //Pack is not currently being unlocked but another is
            ShowAnotherInProgress();
            ShowUnlockNowButton(packReward);
        }

        NGUITools.SetActive(gameObject, true);
    }

    /// <summary>
    /// Saves the user database and syncs the tracker data if connected to the internet
    /// </summary>
    private void SaveUserData()
    {
        // Saves locally first; the tracker sync is skipped when there is no internet connection.
        DatabaseManager.UserDb.SaveList();
        if (DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.UpdateUserTrackerData();
        }
    }

    private void ShowStartUnlock(PackReward packReward)
    {
        NGUITools.SetActive(startUnlockButton, true);
        startUnlockClock.SetTimeRemaining(packReward.unlockLength);
    }

    private void ShowUnlockNowButton(PackReward packReward)
    {
        NGUITools.SetActive(unlockNowButton, true);
        unlockNowAmountLabel.text = packReward.CostToUnlock.ToString();
    }

    private void ShowInProgress(PackReward packReward)
    {
        NGUITools.SetActive(inProgressButton.gameObject, true);
        // The clock receives both the full unlock length and the remaining time.
        inProgressClock.SetTimeRemaining(packReward.unlockLength, packReward.RemainingTime);
        adsAvailable = AdManager.IsRewardedVideoAvailable(string.Empty);
        UpdateTimeReductionButton();
    }

    /// <summary>
    /// Sets the video button's text and enabled state from the reward's reduction counter and
    /// cooldown. Once timeReductionCount reaches MaxVideoTimeReductions, the button is disabled
    /// until VideoReductionWaitTime has passed since lastTimeReduction. For example, a 60-minute
    /// wait with the last reduction 20 minutes ago shows 40 minutes under "Next Video:".
    /// </summary>
    private void UpdateTimeReductionButton()
    {
        var enabled = true;
        if (displayedPackReward.timeReductionCount >= CardPackManager.Instance.MaxVideoTimeReductions)
        {
            // A lastTimeReduction earlier than now minus the wait time means the cooldown is over.
            // This writes the reset counter into the reward itself, not just the display.
            if (displayedPackReward.lastTimeReduction.CompareTo(TimeUtil.Now().Subtract(CardPackManager.Instance.VideoReductionWaitTime)) < 0)
            {
                displayedPackReward.timeReductionCount = 0;
                videoAdButtonText.text = string.Format("-{0}m", CardPackManager.Instance.VideoReductionTime);
            }
            else
            {
                var timeLeft = displayedPackReward.lastTimeReduction.Add(CardPackManager.Instance.VideoReductionWaitTime).Subtract(TimeUtil.Now());
                videoAdButtonText.text = "Next Video:\n" + CircleClock.FormatTime(timeLeft);
                enabled = false;
            }
        }
        else
        {
            videoAdButtonText.text = string.Format("-{0}m", CardPackManager.Instance.VideoReductionTime);
        }
        
        // Missing ads take priority and replace whatever text the cooldown branch chose.
        if (!adsAvailable)
        {
            videoAdButtonText.text = "Video Unavailable";
            enabled = false;
        }

        inProgressButton.isEnabled = enabled;
    }

    private void ShowAnotherInProgress()
    {
        NGUITools.SetActive(anotherInProgressLabel.gameObject, true);
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Runs each frame while the popup is active and a pack has been shown, keeping the cooldown
    /// text current.
    /// </summary>
    private void Update()
    {
        if (displayedPackReward != null)
        {
            UpdateTimeReductionButton();
        }
    }

    public void OnVideoAdClick()
    {
        // Runs after the video closes. On success the unlock time is cut by VideoReductionTime and
        // saved. The popup then closes if no time remains, or redraws through ShowPack.
        Action<bool> videoClosedCallback = (success) =>
        {
            if (success)
            {
                displayedPackReward.ReduceUnlockTime(CardPackManager.Instance.VideoReductionTime);
                SaveUserData();
                if (displayedPackReward.RemainingTime.TotalMilliseconds <= 0)
                {
                    Hide();
                }
                else
                {
                    ShowPack(displayedPackReward);
                }
            }
            else
            {
                AdManager.DisplayNoAdsAvailablePopup();
            }
        };

        if (AdManager.IsRewardedVideoAvailable(string.Empty))
        {
            AdManager.ShowRewardVideo(videoClosedCallback, AdManager.Placements.PACK_TIMER_REDUCTION);
        }
        else
        {
            AdManager.DisplayNoAdsAvailablePopup();
            // Clearing the flag makes the next Update show "Video Unavailable" and disable the
            // button, until ShowInProgress checks availability again.
            adsAvailable = false;
        }
    }

    /// <summary>
    /// ShowPack runs again so the buttons reflect RewardManager's active timer after the unlock
    /// starts.
    /// </summary>
    public void ClickStartUnlock()
    {
        displayedPackReward.StartUnlock();
        SaveUserData();
        ShowPack(displayedPackReward);
    }

    public void ClickUnlockNow()
    {
        // The confirmation text includes the pack name and the unlock cost; the pack is opened
        // only if the player answers Yes.
        string message = string.Format("Open this {0} immediately for {1} SeltaLor!", displayedPackData.PackName, displayedPackReward.CostToUnlock);
        ModalPopup pop = PopupFactory.CreateModalPopup(message, "Open Pack?", PopupButtons.YesNo, new object[0]);

        // The modal is closed for either answer. On Yes, this popup hides before TryOpenPack is
        // called.
        pop.GetResult((result) =>
        {
            if (result == PopupResult.Yes)
            {
                Hide();
                RewardManager.Instance.TryOpenPack(displayedPackReward);
            }
            pop.Close();
        });
    }

    #region Constants
    /// <summary>
    /// Shared count format: 3 becomes "x3".
    /// </summary>
    private static readonly string X_FORMAT = "x{0}";
    #endregion
}
