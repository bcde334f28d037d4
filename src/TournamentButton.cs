/*
 * Drives the tournament entry button through four display states: locked, loading, enter and
 * collect. SetDefaultState picks locked or loading before data is known, and SetTournamentData
 * then picks locked, collect or enter from the user's unlock flag and the tournament status. The
 * isLocked field is true in the locked and loading states. OnButtonClick reads it, along with a
 * tutorial check and the unlock flag, before raising OnCollectClick with the stored reward or
 * OnTourneyEnterClick.
 */
using System;
using System.Text;
using CYVERA.Network;
using ObjectPersistence;
using UnityEngine;

public class TournamentButton : MonoBehaviour
{
    #region Fields
    public event Action<TournamentReward> OnCollectClick;
    public event Action OnTourneyEnterClick;

    [SerializeField] UILabel buttonLabel;
    [SerializeField] UILabel rankText;
    [SerializeField] UILabel tierText;
    [SerializeField] GameObject tournamentTimerBlock;
    [SerializeField] GameObject tournamentCompleteBlock;
    [SerializeField] GameObject tournamentLockedBlock;
    [SerializeField] GameObject tournamentLoadingBlock;
    [SerializeField] CardPack cardPack;
    [SerializeField] GameObject prizeNumBox;
    [SerializeField] UILabel prizeNumLabel;
    [SerializeField] UILabel lockedLevelLabel;
    [SerializeField] CircleClock tournamentTimeRemainingclock;

    Tournament tournamentData;
    /// <summary>
    /// Set only when a completed tournament is applied; SetToCollectMode reads it, so it must be
    /// assigned first.
    /// </summary>
    TournamentReward waitingReward;
    /// <summary>
    /// True while locked or still loading; clicks then show a popup instead of raising events.
    /// </summary>
    bool isLocked = true;
    #endregion

    #region Unity Methods
    private bool ShouldUserCollect() {
        // Collect applies only once data is present and its status is Completed.
        return tournamentData != null && tournamentData.Status == Tournament.TournamentStatus.Completed;
    }

    #endregion

    public void SetDefaultState() {
        buttonLabel.text = Localization.instance.Get("$Tournament_Button_Text");
        rankText.text = "---";

        // tierText is optional, so each state null-checks it.
        if (tierText != null)
            tierText.text = "-";

        NGUITools.SetActive(cardPack.gameObject, false);
        NGUITools.SetActive(prizeNumBox, false);
        // Without multiplayer the button stays locked; otherwise it shows loading until
        // SetTournamentData arrives.
        if (!DatabaseManager.ActiveUser.MultiplayerUnlocked) {
            SetLocked();
        } else {
            SetToLoadingMode();
        }
    }

    public void SetTournamentData(Tournament tourneyData) {
        tournamentData = tourneyData;

        //dont know when the user will unlock this somewhere along the way
        if (!DatabaseManager.ActiveUser.MultiplayerUnlocked) {
            SetLocked();
        } else if (ShouldUserCollect()) {
            TournamentPlayer.RewardTier tier = tournamentData.GetRewardTierForRank(tournamentData.UserRank);
            // The reward is looked up from the tournament's start date and the tier earned by the
            // user's rank.
            waitingReward = CardPackManager.Instance.GetTournamentReward(tournamentData.DateStart, tier);
            SetToCollectMode();
        } else {
            waitingReward = null;
            SetToEnterMode();
        }
    }

    private void SetLocked() {
        NGUITools.SetActive(tournamentLockedBlock, true);
        rankText.text = "---";

        if (tierText != null) {
            tierText.text = "-";
        }
        // The localized format string takes the unlock level as its argument.
        lockedLevelLabel.text = string.Format(Localization.instance.Get("$MultiplayerUnlockMessage"),
            DatabaseManager.TunableDB.TunableData.Levels.MultiplayerUnlock);

        NGUITools.SetActive(tournamentCompleteBlock, false);
        NGUITools.SetActive(tournamentTimerBlock, false);
        NGUITools.SetActive(tournamentLoadingBlock, false);
        NGUITools.SetActive(cardPack.gameObject, false);
        NGUITools.SetActive(prizeNumBox, false);

        isLocked = true;
    }

    private void SetToLoadingMode() {
        rankText.text = "---";

        if (tierText != null)
            tierText.text = "-";

        NGUITools.SetActive(tournamentLoadingBlock, true);
        NGUITools.SetActive(tournamentLockedBlock, false);
        NGUITools.SetActive(tournamentCompleteBlock, false);
        NGUITools.SetActive(tournamentTimerBlock, false);
        NGUITools.SetActive(cardPack.gameObject, false);
        NGUITools.SetActive(prizeNumBox, false);

        isLocked = true;
    }

    private void SetToCollectMode() {
        buttonLabel.text = Localization.instance.Get("$Tournament_Button_Collect");
        rankText.text = CircleClock.AddOrdinal(tournamentData.UserRank);

        if (tierText != null) {
            // Every "Tier0" in the tier's enum name is removed, so a name such as Tier03 would
            // show as 3.
            tierText.text = tournamentData.GetRewardTierForRank(tournamentData.UserRank).ToString().Replace("Tier0", string.Empty);
        }
        
        NGUITools.SetActive(tournamentCompleteBlock, true);
        NGUITools.SetActive(tournamentTimerBlock, false);
        NGUITools.SetActive(tournamentLockedBlock, false);
        NGUITools.SetActive(tournamentLoadingBlock, false);
        NGUITools.SetActive(cardPack.gameObject, true);

        cardPack.SetPackData(CardPackManager.Instance.GetTournamentPackReward(waitingReward));
        // The count box appears only for more than one pack: Count 3 shows "x3", while for Count 1
        // the label is set but stays hidden.
        NGUITools.SetActive(prizeNumBox, waitingReward.Count > 1);
        prizeNumLabel.text = string.Format("x{0}", waitingReward.Count);
        isLocked = false;
    }

    private void SetToEnterMode() {
        // A rank of 0 or less shows placeholder rank and tier.
        if (tournamentData.UserRank > 0) {
            rankText.text = CircleClock.AddOrdinal(tournamentData.UserRank);

            if (tierText != null) {
                tierText.text = tournamentData.GetRewardTierForRank(tournamentData.UserRank).ToString().Replace("Tier0", string.Empty);
            }
        } else {
            rankText.text = "---";
            if (tierText != null) {
                tierText.text = "-";
            }
        }
        
        
        buttonLabel.text = Localization.instance.Get("$Tournament_Button_Text");

        NGUITools.SetActive(tournamentCompleteBlock, false);
        NGUITools.SetActive(tournamentTimerBlock, true);
        NGUITools.SetActive(tournamentLockedBlock, false);
        NGUITools.SetActive(tournamentLoadingBlock, false);

        // SecondsRemaining is turned into a TimeSpan to pair with TotalTime on the clock.
        tournamentTimeRemainingclock.SetTimeRemaining(tournamentData.TotalTime,
            TimeSpan.FromSeconds(tournamentData.SecondsRemaining));

        NGUITools.SetActive(cardPack.gameObject, false);
        NGUITools.SetActive(prizeNumBox, false);

        isLocked = false;
    }

    private void ShowLockedPopup() {
        string title = Localization.instance.Get("$MultiplayerUnlockMessageTitle");
        StringBuilder sb = new StringBuilder();
        // Joins the formatted unlock level message and a second localized sentence with one space.
        sb.AppendFormat(Localization.instance.Get("$MultiplayerUnlockMessage"),
            DatabaseManager.TunableDB.TunableData.Levels.MultiplayerUnlock);
        sb.Append(" ");
        sb.Append(Localization.instance.Get("$MultiplayerUnlockMessage2"));
        ShowPopup(sb.ToString(), title);
    }

    /// <summary>
    /// Reached when multiplayer is unlocked but isLocked is still set, i.e. while loading.
    /// </summary>
    private void ShowGenericLocked() {
        string title = "Multiplayer Unavailable";
        string message = "Please check back again soon. If issue persists, please check your network connection.";
        ShowPopup(message, title);
    }

    private void ShowPopup(string text, string title) {
        ModalPopup popup = PopupFactory.CreateModalPopup(text, title, PopupButtons.OK);
        popup.GetResult(success => {
            popup.Close();
        });
    }

    #region UI Button Methods
    /// <summary>
    /// Checks run in order: tutorial gate, unlock flag, loading state, then collect or enter.
    /// </summary>
    public void OnButtonClick() {
        
        
        if(!TutorialCheck())
            return;
        
        if(!DatabaseManager.ActiveUser.MultiplayerUnlocked) {
            ShowLockedPopup();
            return;
        }

        if (isLocked) {
            ShowGenericLocked();
            return;
        }

        if (ShouldUserCollect()) {
            // Without subscribers the click does nothing.
            if (OnCollectClick != null) {
                OnCollectClick(waitingReward);
            }
        } else if (OnTourneyEnterClick != null) {
            OnTourneyEnterClick();
        }
    }

    /// <summary>
    /// During the tutorial, any state numerically below STATE_7 blocks the click and replays the
    /// tutorial's last message; outside the tutorial, or from STATE_7 on, the click goes ahead.
    /// </summary>
    private bool TutorialCheck() {
        //BEGIN ON BOARDING
        if (OnboardingFlowManager.Instance.IsInTutorialMode &&
            (int) OnboardingFlowManager.Instance.TutorialState < (int) OnboardingFlowManager.TutorialFlow.STATE_7)
        {
            OnboardingFlowManager.Instance.FireLastMessage();
            return false;
        }
        //END ON BOARDING
        
        
        return true;
    }
    
    public void OnTierClick() {
        ScreenManager.ShowScreen("Ranking", false);
    }
    #endregion
}
