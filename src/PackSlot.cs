/*
 * Shows one timed card-pack slot and drives its look from a PackReward's timer. Setup and
 * AddPackReward assign the reward and pick one of four states, which SetPackSlotState turns into
 * widget visibility. Update polls the reward every frame: while the timer runs it redraws the
 * time, clock fill and early-unlock cost whenever the remaining seconds change, and once the timer
 * completes it switches to the unlocked look a single time. The unlockStarted and unlockReady
 * flags record which of those transitions has been shown and are cleared whenever new data is
 * assigned.
 */
using UnityEngine;
using ObjectPersistence;

public class PackSlot : MonoBehaviour
{
    public event System.Action<int> OnSlotClick;
    
    /// <summary>
    /// Set by ShowUnlocking; while false, Update calls ShowUnlocking as soon as it sees a running
    /// timer, which moves a locked slot into the unlocking view.
    /// </summary>
    private bool unlockStarted;
    //  Unlock complete but haven't displayed unlock pop up yet
    private bool unlockReady;

    [Header("Main Button States")]

    [SerializeField] private GameObject emptyState;
    [SerializeField] private GameObject filledState;

    [Header("Sprites")]

    [SerializeField] private CardPack packImage;
    [SerializeField] private CircleClock clock;

    [Header("Game Objects")]

    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject boltIcon;
    [SerializeField] private GameObject buckIcon;
    [SerializeField] private GameObject outerGlow;
    [SerializeField] private GameObject flare;
    [SerializeField] private GameObject whiteFade;

    [Header("Labels")]

    [SerializeField] private UILabel readyToOpenLabel;
    [SerializeField] private UILabel unlockLabel;
    [SerializeField] private UILabel timeLabel;
    [SerializeField] private UILabel earlyUnlockAmountLabel;


    private PackReward packRewardData;

    private enum PackSlotState
    {
        Empty,
        Locked,
        Unlocking,
        Unlocked
    }

    /// <summary>
    /// Remaining seconds last drawn, so Update redraws labels only when the value changes.
    /// </summary>
    private double lastDisplayedTime;

    public void Setup(PackReward reward)
    {
        packRewardData = reward;

        // Restores the dark label colour because ShowLocked turns it gray and the slot may be
        // reused.
        timeLabel.color = new Color32(0, 0, 67, 255);

        // Undoes the 1.3x scale and depth 15 applied by ShowUnlocked, so a reused slot does not
        // stay enlarged.
        packImage.transform.localScale = Vector3.one;
        packImage.SetDepth(4);

        if (reward == null)
        {
            ShowEmpty();
        }
        else
        {
            packImage.SetPackData(CardPackManager.Instance.GetPackConfigByType(reward.packType, reward.packName));

            // Timer not started gives locked, started but unfinished gives unlocking, and anything
            // else (complete) gives unlocked.
            if (!reward.TimerStarted)
            {
                ShowLocked();
            }
            else if (reward.TimerStarted && !reward.TimerComplete)
            {
                ShowUnlocking();
            }
            else
            {
                ShowUnlocked();
            }
        }

        // Cleared after the Show call, so even when ShowUnlocking has just run, the next Update
        // with a running timer calls it again, and a completed timer sets unlockReady on the next
        // Update.
        unlockStarted = false;
        unlockReady = false;
    }

    /// <summary>
    /// Always starts in the locked view regardless of the reward's timer flags; Update moves it on
    /// from there.
    /// </summary>
    public void AddPackReward(PackReward reward)
    {
        packRewardData = reward;
        packImage.SetPackData(CardPackManager.Instance.GetPackConfigByType(reward.packType, reward.packName));
        ShowLocked();
        unlockStarted = false;
        unlockReady = false;
    }

    /// <summary>
    /// Sets the widgets on and off for the pack slot.. 
    /// </summary>
    /// <param name="state"></param>
    private void SetPackSlotState(PackSlotState state)
    {
        #region Set Widget States

        NGUITools.SetActive(emptyState, state == PackSlotState.Empty);
        NGUITools.SetActive(filledState, state != PackSlotState.Empty);

        NGUITools.SetActive(readyToOpenLabel.gameObject, state == PackSlotState.Unlocked);
        NGUITools.SetActive(outerGlow, state == PackSlotState.Unlocked);
        NGUITools.SetActive(flare, state == PackSlotState.Unlocked);
        NGUITools.SetActive(whiteFade, state == PackSlotState.Unlocked);

        // The unlock label is hidden in every state.
        NGUITools.SetActive(unlockLabel.gameObject, false);

        NGUITools.SetActive(lockIcon, state == PackSlotState.Locked);
        NGUITools.SetActive(boltIcon, state == PackSlotState.Unlocking);
        NGUITools.SetActive(clock.gameObject, state == PackSlotState.Unlocking);
        NGUITools.SetActive(buckIcon, state == PackSlotState.Unlocking);
        NGUITools.SetActive(earlyUnlockAmountLabel.gameObject, state == PackSlotState.Unlocking);
        // The time label serves two states: locked shows the full unlock length, unlocking shows
        // the remaining time.
        NGUITools.SetActive(timeLabel.gameObject, state == PackSlotState.Unlocking || state == PackSlotState.Locked);

        #endregion
    }

    private void ShowEmpty()
    {
        SetPackSlotState(PackSlotState.Empty);
    }

    private void ShowLocked()
    {
        SetPackSlotState(PackSlotState.Locked);
        timeLabel.text = CircleClock.FormatTime(packRewardData.unlockLength);
        timeLabel.color = Color.gray;
    }

    private void ShowUnlocking()
    {
        SetPackSlotState(PackSlotState.Unlocking);
        timeLabel.text = CircleClock.FormatTime(packRewardData.RemainingTime);
        earlyUnlockAmountLabel.text = packRewardData.CostToUnlock.ToString();

        // Fill is the fraction of time still left: 30 minutes remaining of a 2-hour unlock gives
        // 1800 / 7200 = 0.25.
        SetClock((float)packRewardData.RemainingTime.TotalSeconds / (float)packRewardData.unlockLength.TotalSeconds);

        unlockStarted = true;
    }

    private void SetClock(float percentageRemaining)
    {
        clock.ShowFill(percentageRemaining);
    }

    private void ShowUnlocked()
    {
        SetPackSlotState(PackSlotState.Unlocked);
        // The ready pack is enlarged and raised to depth 15 so it draws above the slot's other
        // widgets.
        packImage.transform.localScale = Vector3.one * 1.3f;
        packImage.SetDepth(15);
    }

    public void ClearPackRewardData()
    {
        // With no reward, Update returns at once and clicks report -1.
        packRewardData = null;
        ShowEmpty();
        unlockReady = false;
    }

    #region Event Handlers

    public void OnPackClick()
    {
        if (OnSlotClick != null)
        {
            if (packRewardData == null)
            {
                // -1 marks an empty slot; a filled slot reports the reward's own packSlotIndex,
                // not this slot's position.
                OnSlotClick(-1);
            }
            else
            {
                OnSlotClick(packRewardData.packSlotIndex);
            }
        }
    }
    #endregion

    private void Update()
    {
        if (packRewardData == null)
        {
            return;
        }

        if (packRewardData.TimerStarted && !packRewardData.TimerComplete) //If pack in slot and NOT done
        {
            // An exact comparison of seconds, so any change in remaining time triggers one redraw.
            if (packRewardData.RemainingTime.TotalSeconds != lastDisplayedTime)
            {
                lastDisplayedTime = packRewardData.RemainingTime.TotalSeconds;

                timeLabel.text = CircleClock.FormatTime(packRewardData.RemainingTime);
                SetClock((float)packRewardData.RemainingTime.TotalSeconds / (float)packRewardData.unlockLength.TotalSeconds);
                earlyUnlockAmountLabel.text = packRewardData.CostToUnlock.ToString();
            }

            if (!unlockStarted)
            {
                ShowUnlocking();
            }
        }
        else if (packRewardData.TimerComplete && !unlockReady)
        {
            // unlockReady keeps this from running more than once per data assignment.
            ShowUnlocked();
            unlockReady = true;
        }
    }
}
