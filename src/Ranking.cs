/*
 * Tournament ranking screen that shows the time left, the user's rank and the leaderboard for one
 * reward tier at a time. When shown, it reads the current tournament, starts at the user's own
 * tier and requests that tier's rows. The arrow buttons step one tier down or up and fetch again,
 * and the rank button jumps back to the user's tier. Each request shows a loading box and disables
 * both arrows until ShowTierData handles the response.
 */
using ObjectPersistence;
using System;
using UnityEngine;

using CYVERA.Network;

public class Ranking : ScreenBase
{
    [SerializeField] private CircleClock resetClock;
    [SerializeField] private UILabel userRank;
    [SerializeField] private RankingBox rankingBox;
    [SerializeField] private GameObject loadingBox;
    [SerializeField] private UIButton leftButton;
    [SerializeField] private UIButton rightButton;

    /// <summary>
    /// Tier whose rows are requested or shown; the arrows keep it between NotInTier and BigLeague.
    /// </summary>
    private TournamentPlayer.RewardTier currentDisplayedTier;
    private Tournament currentTourney;

    private void BuildScreen()
    {
        currentTourney = TournamentDataManager.Instance.CurrentTournamentData;
        // With no tournament data, nothing is built and no tier request is made.
        if (currentTourney == null)
        {
            return;
        }

        resetClock.SetTimeRemaining(currentTourney.TotalTime,
            TimeSpan.FromSeconds(currentTourney.SecondsRemaining));

        // A rank of zero or less is treated as unranked: the label shows "--" and the starting
        // tier is NotInTier.
        userRank.text = currentTourney.UserRank <= 0 ? "--" : currentTourney.UserRank.ToOrdinal();

        currentDisplayedTier = currentTourney.UserRank <= 0 ? TournamentPlayer.RewardTier.NotInTier : currentTourney.GetRewardTierForRank(currentTourney.UserRank);

        // ShowTierData receives the response and hides the loading box that ShowLoading opens
        // next.
        TournamentDataManager.Instance.GetTierData(currentDisplayedTier, ShowTierData);
        ShowLoading();
    }

    private void ShowTierData(TournamentPlayerResponse response)
    {
        Debug.Log(response.TournamentPlayerData != null ? response.TournamentPlayerData.ToString() : "null");
        HideLoading();

        // The arrows are re-enabled only for a non-empty response, and only toward a tier that
        // exists: left is disabled at NotInTier and right at BigLeague. On a null or empty list,
        // the error is shown and both arrows stay disabled from ShowLoading.
        if (response.TournamentPlayerData != null && response.TournamentPlayerData.Count > 0)
        {
            Debug.Log(currentDisplayedTier.ToString());
            leftButton.isEnabled = currentDisplayedTier > TournamentPlayer.RewardTier.NotInTier;
            rightButton.isEnabled = currentDisplayedTier < TournamentPlayer.RewardTier.BigLeague;

            rankingBox.BuildTier(TournamentDataManager.Instance.CurrentTournamentData,response.TournamentPlayerData, currentDisplayedTier);
        }
        else
        {
            rankingBox.ShowError();
        }
    }

    private void GetCurrentTournamentTier()
    {
        TournamentDataManager.Instance.GetTierData(currentDisplayedTier, ShowTierData);
        // Unlike BuildScreen, the old rows are cleared while the new tier loads.
        rankingBox.ClearTableRows();

        ShowLoading();
    }

    public void OnLeftArrowClick()
    {
        // For example, at NotInTier a left press does nothing and sends no request.
        if (currentDisplayedTier > TournamentPlayer.RewardTier.NotInTier)
        {
            currentDisplayedTier--;
            GetCurrentTournamentTier();
        }
    }

    public void OnRightArrowClick()
    {
        if (currentDisplayedTier < TournamentPlayer.RewardTier.BigLeague)
        {
            currentDisplayedTier++;

            GetCurrentTournamentTier();
        }

    }

    public void OnUserRankClick()
    {
        // Uses the same unranked rule as BuildScreen to return to the user's own tier.
        currentDisplayedTier = currentTourney.UserRank <= 0 ? TournamentPlayer.RewardTier.NotInTier : currentTourney.GetRewardTierForRank(currentTourney.UserRank);

        GetCurrentTournamentTier();
    }

    private void ShowLoading()
    {
        NGUITools.SetActive(loadingBox, true);
        // The arrows stay disabled during a request so the tier cannot change again before the
        // response arrives.
        leftButton.isEnabled = false;
        rightButton.isEnabled = false;

    }

    private void HideLoading()
    {
        NGUITools.SetActive(loadingBox, false);
    }

    //--------------------------------------------------------------------------------------------------------
    // Mono Methods
    public override void OnAwake()
    {
        base.OnAwake();

    }

    protected override void OnShow()
    {
        base.OnShow();
        BuildScreen();

        CYVERA.Analytics.AnalyticsManager.TrackState(CYVERA.Analytics.StateNames.TournamentTier, null);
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

    public void OnBackClick()
    {
        ScreenManager.ShowScreen("ModeScreen", false);
    }
}
