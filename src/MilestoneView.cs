using UnityEngine;
using ObjectPersistence;

/// <summary>
/// Milestone view.
/// Shows a milestones rewards in the Season Pass path layout.
/// </summary>
public class MilestoneView: MonoBehaviour
{
    //
    // Unity
    //

    [SerializeField] private UILabel levelLabel;
    [SerializeField] private MilestoneRewardView premiumReward;
    [SerializeField] private MilestoneRewardView freeReward;
    [SerializeField] private UISprite diamondGlow;

    //
    // Data
    //

    private Season currentSeason;
    private SeasonPathMilestone currentMilestone;
    private SeasonEarnedMilestone currentEarnedProgress;

    #region SetMilestone Data
    /// <summary>
    /// Sets the milestoneview data. Adds the proper rewards, and the reward status.
    /// </summary>
    /// <param name="season">Season.</param>
    /// <param name="milestone">Milestone.</param>
    /// <param name="progress">Earned progress.</param>
    public void SetMilestoneData( Season season, SeasonPathMilestone milestone, SeasonEarnedMilestone progress )
    {
        currentSeason = season;
        currentMilestone = milestone;
        currentEarnedProgress = progress;

        // The label is 1-based, so the milestone at index 0 shows "1".
        levelLabel.text = ( season.GetIndexOfMilestone( milestone ) + 1 ).ToString();

        // A null milestone gives a null reward and null progress gives Locked, so either view
        // still renders as a locked slot instead of being skipped.
        SeasonReward pReward = ( milestone == null ) ? null : milestone.premiumReward;
        SeasonEarnedMilestone.RewardStatus pStatus =
            ( progress == null ) ? SeasonEarnedMilestone.RewardStatus.Locked : progress.premiumRewardStatus;
        premiumReward.SetReward( pReward, pStatus );

        SeasonReward fReward = ( milestone == null ) ? null : milestone.freeReward;
        SeasonEarnedMilestone.RewardStatus fStatus =
            ( progress == null ) ? SeasonEarnedMilestone.RewardStatus.Locked : progress.freeRewardStatus;
        freeReward.SetReward( fReward, fStatus );

        // The glow depends on RewardStatus order: any free status declared after Locked lights it.
        // Only the free reward drives it, never the premium one.
        diamondGlow.gameObject.SetActive( fStatus > SeasonEarnedMilestone.RewardStatus.Locked );
    }
    #endregion

    #region Collect
    /// <summary>
    /// Click event to trigger when free reward button is pressed.
    /// </summary>
    public void ClickCollectFree()
    {
        // With no earned progress or no milestone there is nothing to collect, so the click does
        // nothing.
        if( currentEarnedProgress == null || currentMilestone == null )
        {
            return;
        }

        bool success = DatabaseManager.ActiveUser.TryCollectFreeReward( currentMilestone );
        if( success )
        {
            Debug.Log( "Success -> rebuild" );
            // This redraws from the stored season, milestone and progress, which are the only
            // sources the labels and statuses are read from.
            SetMilestoneData( currentSeason, currentMilestone, currentEarnedProgress );
        }
    }

    /// <summary>
    /// Click event to trigger when premium reward button is pressed.
    /// </summary>
    public void ClickCollectPremium()
    {
        // Only progress is checked here, and the collect call receives currentMilestone as stored.
        if( currentEarnedProgress == null )
        {
            return;
        }

        bool success = DatabaseManager.ActiveUser.TryCollectPremiumReward( currentMilestone );
        if( success )
        {
            SetMilestoneData( currentSeason, currentMilestone, currentEarnedProgress );
        }
    }
    #endregion
}
