/*
 * Drives the season pass screen and two leaderboard row helpers. On show, or after the pass popup
 * reports a purchase, RefreshPassScreen loads the active season and the user's progress for it
 * into two fields that every later step reads. It then fills the title block, switches the premium
 * widgets and rebuilds the milestone path, whose fill bar is sized only after the grid has laid
 * out its children. A first-visit tutorial chains localized onboarding popups once the screen
 * finishes transitioning in, and records completion in PlayerPrefs. LiveLeaderboardRow shows one
 * derby player's place and home runs, dims rows without a score, and slides between positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeasonPassScreen : ScreenBase {
    [Header("Title Block")]
    [SerializeField] private UILabel seasonTitle;
    [SerializeField] private UILabel topProgressLabel;
    [SerializeField] private UILabel nextMilestoneNumber;
    [SerializeField] private UIProgressBar topProgressBar;
    [SerializeField] private CircleClock resetClock;

    [Header("Paths")]
    [SerializeField] private UIScrollView scrollBlock;
    [SerializeField] private UIGrid milestoneGrid;
    [SerializeField] private UIProgressBar pathProgressBar;

    [Header("Prefabs")]
    [SerializeField] private GameObject rewardPrefab;
    [SerializeField] private GameObject milestonePrefab;

    [Header("Premium")]
    [SerializeField] private GameObject premiumCheck;
    [SerializeField] private GameObject premiumCross;
    [SerializeField] private GameObject spLabel;
    [SerializeField] private GameObject sppIcon;
    [SerializeField] private GameObject activatePassButton;
    [SerializeField] private GameObject upgradePassButton;
    [SerializeField] private SeasonPassPopup passPopup;

    /// <summary>
    /// Both fields are set by RefreshPassScreen and read by every drawing method, so none of those
    /// methods may run before a refresh succeeds.
    /// </summary>
    private ObjectPersistence.Season activeSeason;
    private ObjectPersistence.SeasonProgress seasonProgress;

    /// <summary>
    /// Transforms of the milestone views made by the last rebuild, in reward path order, so index m
    /// matches rewardPath[m] and the earned milestone indexes.
    /// </summary>
    private List<Transform> milestonePositions = new List<Transform>();

    /* BUTTON BEHAVIOR */
    public void ClickInfoButton() {
        string infoTitle = "Season Pass Points";
        string infoText = "Every home run hit in any Multiplayer game gives you one Season Point.";
        ModalPopup infoPopup = PopupFactory.CreateModalPopup(infoText, infoTitle, PopupButtons.OK);
        // Any button result just closes the popup.
        infoPopup.GetResult((result) => {
            infoPopup.Close();
        });
    }

    public void ShowPremiumPassPopup() {
        // Store products are fetched before the pass popup opens. On failure a localized error
        // popup is shown instead and the pass popup stays closed.
        DatabaseManager.IAPManager.GetIAPs((success) => {
            if(!success) {
                ModalPopup errorPopup = PopupFactory.CreateModalPopup(Localization.instance.Get("$Store_IapUnavailable"), Localization.instance.Get("$Store_IapUnavailableTitle"),
                    PopupButtons.OK);
                errorPopup.GetResult((x) => {
                    errorPopup.Close();
                });
                return;
            }
            passPopup.ShowPopup();
        }, true, true);
    }

    /// <summary>
    /// Sets one of three exclusive states. Premium plus is tested first, so it wins when both
    /// purchase flags are set. Plus hides the upgrade and activate buttons, premium offers the
    /// upgrade, and having neither shows the cross with the activate button.
    /// </summary>
    private void SetupPremiumButtons() {
        if(seasonProgress.premiumPlusPurchased) {
            premiumCheck.SetActive(true);
            premiumCross.SetActive(false);

            spLabel.SetActive(false);
            upgradePassButton.SetActive(false);

            sppIcon.SetActive(true);
            activatePassButton.SetActive(false);
        }
        else if(seasonProgress.premiumPurchased) {
            premiumCheck.SetActive(true);
            premiumCross.SetActive(false);

            spLabel.SetActive(true);
            upgradePassButton.SetActive(true);

            sppIcon.SetActive(false);
            activatePassButton.SetActive(false);
        }
        else {
            premiumCheck.SetActive(false);

            spLabel.SetActive(false);
            upgradePassButton.SetActive(false);

            premiumCross.SetActive(true);

            sppIcon.SetActive(true);
            activatePassButton.SetActive(true);
        }
    }

    private void RefreshTopProgressBar() {
        seasonTitle.text = activeSeason.name;

        // MilestoneProgress is built fresh from the season and the stored progress, so the bar and
        // labels reflect the latest fields.
        ObjectPersistence.MilestoneProgress milestoneProgress = new ObjectPersistence.MilestoneProgress(activeSeason, seasonProgress);

        topProgressBar.value = milestoneProgress.CurrentMilestonePercentComplete();
        nextMilestoneNumber.text = milestoneProgress.nextMilestoneLevel.ToString();
        // Shows the points earned toward the current milestone over the points it needs, for
        // example "3/10".
        topProgressLabel.text = string.Format("{0}/{1}", milestoneProgress.CurrentMilestoneProgress(), milestoneProgress.CurrentMilestonePointsNeeded());

        // The clock gets the season's whole span and the time left until its end date.
        resetClock.SetTimeRemaining(TimeUtil.TotalTime(activeSeason.startDate, activeSeason.endDate), TimeUtil.TimeRemaining(activeSeason.endDate));
    }

    /// <summary>
    /// Replaces all milestone views and leaves the sizing of the path bar to the grid's reposition
    /// callback, because milestone positions are only final after layout.
    /// </summary>
    private void RebuildScrollBlock() {
        scrollBlock.ResetPosition();

        foreach(var t in milestonePositions) {
            // DestroyImmediate is used because Destroy waits until the end of the frame, and the
            // grid repositioned below would still count the old children.
            DestroyImmediate(t.gameObject);
        }

        milestonePositions = new List<Transform>();

        GameObject lastGo = null;

        for(int m = 0; m < activeSeason.rewardPath.Count; m++) {
            var mileData = activeSeason.rewardPath[m];
            // Progress is looked up by the same index as the reward path entry.
            var mileProg = seasonProgress.GetMileStoneByIndex(m);

            GameObject go = NGUITools.AddChild(milestoneGrid.gameObject, milestonePrefab);
            MilestoneView milestone = go.GetComponent<MilestoneView>();
            milestone.SetMilestoneData(activeSeason, mileData, mileProg);

            milestonePositions.Add(go.transform);
            lastGo = go;
        }

        // The bar stays empty until the reposition callback computes its real value.
        pathProgressBar.value = 0f;

        milestoneGrid.onReposition = () => {
            // Cleared first so the callback runs once per rebuild and not on later repositions.
            milestoneGrid.onReposition = null;

            Transform pt = pathProgressBar.transform;

            // Needs at least two milestones, since the first two positions give the spacing.
            float pixelPosStart = pt.InverseTransformPoint(milestonePositions[0].position).x;
            float pixelPosLast = pt.InverseTransformPoint(milestonePositions[1].position).x;

            float pixelOffset = pixelPosLast - pixelPosStart;

            List<float> milestonePositionsLocalX = new List<float>();

            for(int m = 0; m < milestonePositions.Count; m++) {
                Transform t = milestonePositions[m];
                Vector3 inverse = pt.InverseTransformPoint(t.position);
                // Each milestone x, taken in the bar's local space, is shifted left by one
                // spacing. Example: milestones at 100, 250 and 400 give an offset of 150 and
                // shifted values of -50, 100 and 250.
                milestonePositionsLocalX.Add(inverse.x - pixelOffset);
            }

            // The bar width runs from the bar's own local x to the last shifted milestone.
            float pixelWidth = milestonePositionsLocalX[milestonePositionsLocalX.Count - 1] - pathProgressBar.transform.localPosition.x;

            float pixelPosInPathBar = pathProgressBar.transform.localPosition.x;
            float pixelPosNextPathBar = milestonePositionsLocalX[0];

            ObjectPersistence.SeasonEarnedMilestone lastEarned = seasonProgress.LastEarnedMilestone();

            // With no earned milestone, the fill runs from the bar start to the first shifted
            // milestone. Otherwise it runs from the last earned milestone to the next one, or
            // stays on the final milestone when that one is earned.
            if(lastEarned != null) {
                pixelPosInPathBar = milestonePositionsLocalX[lastEarned.milestoneIndex];
                if(lastEarned.milestoneIndex < milestonePositionsLocalX.Count - 1) {
                    pixelPosNextPathBar = milestonePositionsLocalX[lastEarned.milestoneIndex + 1];
                }
                else {
                    pixelPosNextPathBar = milestonePositionsLocalX[milestonePositionsLocalX.Count - 1];
                }
            }
            ObjectPersistence.MilestoneProgress nextMileProg = new ObjectPersistence.MilestoneProgress(activeSeason, seasonProgress);

            // Mathf.Lerp clamps the percent to 0..1. With ends at 100 and 250 and 0.4 complete,
            // the fill point is 160.
            float theMagicNumber = Mathf.Lerp(pixelPosInPathBar, pixelPosNextPathBar, nextMileProg.CurrentMilestonePercentComplete());

            pathProgressBar.GetComponent<UIWidget>().width = (int)pixelWidth;
            // Turns the fill point into the bar's 0..1 value against the width set just above.
            // With the bar at x 0 and a width of 250, a point of 160 gives 0.64.
            float pathsPosition = (theMagicNumber - pathProgressBar.transform.localPosition.x) / pixelWidth;
            pathProgressBar.value = pathsPosition;

            // The scroll view is centered only when the last earned milestone is past index 1.
            // Both branches rebuild the panel's draw calls after a 0.25 second delay.
            if(lastEarned != null && lastEarned.milestoneIndex > 1) {
                CoroutineUtil.FireAfterDelay(() => {
                    scrollBlock.panel.RebuildAllDrawCalls();
                    CenterOn(milestonePositions[lastEarned.milestoneIndex]);
                }, 0.25f);
            }
            else {
                CoroutineUtil.FireAfterDelay(() => {
                    scrollBlock.panel.RebuildAllDrawCalls();
                }, 0.25f);
            }
        };

        // Reposition fires the callback above, so the callback must be assigned before this call.
        milestoneGrid.Reposition();

        // After layout, the scroll block's x is set to 0 and the view is reset, so the path starts
        // at its left edge.
        Vector3 pos = scrollBlock.transform.localPosition;
        pos.x = 0f;
        scrollBlock.transform.localPosition = pos;

        scrollBlock.ResetPosition();
    }

    /// <summary>
    /// The center component is enabled only for this one move. Its finish callback unhooks itself
    /// and disables the component again.
    /// </summary>
    void CenterOn(Transform t) {
        UICenterOnChild uic = milestoneGrid.GetComponent<UICenterOnChild>();
        uic.enabled = true;
        uic.onFinished = () => {
            uic.onFinished = null;
            uic.enabled = false;
        };
        uic.CenterOn(t, false);
    }

    private void ShowErrorMessage() {
        // Closing the popup sends the user back through OnBack to the main menu.
        ModalPopup error = PopupFactory.CreateModalErrorPopup("There is an error reading the current season. Please return to the main menu.", PopupButtons.OK);
        error.GetResult((result) => {
            error.Close();
            OnBack();
        });
    }

    #region TUTORIAL
    private bool ShouldShowSeasonTutorial() {
        // Any stored value other than 1, including the missing-key default of 0, means the
        // tutorial still shows.
        return PlayerPrefs.GetInt("SeasonTutorialComplete", 0) != 1;
    }

    private void ShowSeasonTutorial() {
        // With no messages this returns before completion is saved, so the check runs again on the
        // next visit.
        if(SeasonPassManager.TutorialMessages == null || SeasonPassManager.TutorialMessages.Count == 0) {
            return;
        }

        Queue<string[]> messageQueue = new Queue<string[]>();

        foreach(string[] m in SeasonPassManager.TutorialMessages) {
            // Only the first two entries of each message array are localized and used, and they
            // are passed to the onboarding popup in that order.
            var message = new string[] {
                Localization.instance.Get(m[0]),
                Localization.instance.Get(m[1])
            };
            messageQueue.Enqueue(message);
        }

        string[] currentMessage = null;
        // Declared as null first so the lambda can refer to itself. Each popup gets it as its
        // completion callback and opens the next message, and an empty queue ends the chain by
        // saving completion.
        System.Action messageCompleteDelegate = null;

        messageCompleteDelegate = () => {
            if(messageQueue.Count > 0) {
                currentMessage = messageQueue.Dequeue();
                PopupFactory.CreateOnboardingPopup(currentMessage[0], currentMessage[1], messageCompleteDelegate);
            }
            else {
                SeasonTutorialComplete();
            }
        };

        messageCompleteDelegate();
    }

    private void SeasonTutorialComplete() {
        PlayerPrefs.SetInt("SeasonTutorialComplete", 1);
    }
    #endregion

    public override void OnAwake() {
        base.OnAwake();
        // Redraws the whole screen after a pass purchase, so the premium buttons and the path
        // reflect the new state.
        passPopup.OnPassPurchased += RefreshPassScreen;
    }

    private void RefreshPassScreen() {
        activeSeason = SeasonPassManager.GetActiveSeason();

        // A missing season stops the refresh before any drawing and shows the error popup, which
        // leads back to the main menu.
        if(activeSeason == null) {
            ShowErrorMessage();
            return;
        }

        seasonProgress = DatabaseManager.ActiveUser.GetProgressForSeason(activeSeason);

        // All three steps read the fields set above, so they must come after them.
        RefreshTopProgressBar();
        SetupPremiumButtons();
        RebuildScrollBlock();
    }

    protected override void OnShow() {
        base.OnShow();

        PlayerModelOverlay.Hide();

        // The pass popup starts hidden each time the screen is shown.
        passPopup.gameObject.SetActive(false);

        RefreshPassScreen();
        
    }

    protected override void OnHide() {
        base.OnHide();
    }

    public override void TransitionInComplete() {
        base.TransitionInComplete();
        // The tutorial waits until the transition in has finished rather than starting in OnShow.
        if(ShouldShowSeasonTutorial()) {
            ShowSeasonTutorial();
        }
    }

    public override void TransitionOutComplete() {
        base.TransitionOutComplete();
    }

    public override void OnBack() {
        ScreenManager.ShowScreen("MainMenu", false);
    }
}

/// <summary>
/// Serializable so its layout object, rows, position array and background height can be set in the
/// inspector.
/// </summary>
[System.Serializable]
public class LiveLeaderboardRound
{
    public GameObject m_layout;
    public List<LiveLeaderboardRow> m_rows;
    public Vector3[] m_positions;
    public int m_bgHeight;
}

/// <summary>
/// One row of the live derby leaderboard. Init binds a player and a display name, Refresh redraws
/// the place and home runs, and MoveTo repositions the row.
/// </summary>
public class LiveLeaderboardRow : MonoBehaviour
{
    [SerializeField]
    private UILabel m_position;

    [SerializeField]
    private UILabel m_username;
    [SerializeField]
    private UILabel m_homeRunsLabel;
    [SerializeField]
    private GameObject m_userPlayerIndicator;

    /// <summary>
    /// The player given to Init; both Refresh overloads read its home runs.
    /// </summary>
    private DerbyRound.PlayerInRound m_playerInRound;

    /// <summary>
    /// A single tween instance reused by every MoveTo call.
    /// </summary>
    private MoveToTween m_moveTween = new MoveToTween();

    public DerbyRound.PlayerInRound Player
    {
        get
        {
            return m_playerInRound;
        }
    }

    public void Init(DerbyRound.PlayerInRound player)
    {
        m_playerInRound = player;
        m_username.text = player.m_player.Name;
        // Only the selected player's row shows the indicator and gets its name replaced. It uses
        // the Facebook name when logged in there and that name is set, otherwise the account
        // nickname when logged in to that account; failing both, the player name stays.
        if (player.m_player == DatabaseManager.SelectedPlayer)
        {
            m_userPlayerIndicator.SetActive(true);
            if (DerbyNetwork.Instance.IsLoggedInToFacebook())
            {
                if (DerbyNetwork.Instance.FacebookName != null)
                    m_username.text = DerbyNetwork.Instance.FacebookName;
            }
            else if (DerbyNetwork.Instance.IsLoggedInToCyveraAccount())
            {
                m_username.text = DerbyNetwork.Instance.User.CyveraNickname;
            }
        }
        else
        {
            m_userPlayerIndicator.SetActive(false);
        }
    }

    public void Refresh(int currentPositionIdx)
    {
        // A home run count of -1 means no score: the label shows "-" and the row is drawn at half
        // alpha.
        m_homeRunsLabel.text = m_playerInRound.m_homeRuns == -1 ? "-" : string.Format("{0} HRs", m_playerInRound.m_homeRuns);
        // The place is shown 1-based, so index 0 shows "1".
        m_position.text = (currentPositionIdx + 1).ToString();
        float alpha = 1;
        if (m_playerInRound.m_homeRuns == -1)
            alpha = 0.5f;
        m_position.alpha = alpha;
        m_username.alpha = alpha;
        m_homeRunsLabel.alpha = alpha;
    }

    public void Refresh(List<DerbyRound> tiebreakerRounds, int currentPositionIdx)
    {
        Refresh(currentPositionIdx);
        if (tiebreakerRounds != null)
        {
            // Keeps only the tiebreaker rounds that include this row's player.
            List<DerbyRound> rounds = tiebreakerRounds.FindAll(x => x.m_players.Find(y => y.m_player == m_playerInRound.m_player) != null);
            if (rounds.Count > 0)
            {
                // The total stays -1 unless at least one round has a score, and rounds scored -1
                // are skipped. Example: main 5 with tiebreakers of 2 and -1 shows "5 (2) HRs"; if
                // every round is -1 it shows "5 (-) HRs".
                int combinedHomeRuns = -1;
                foreach (DerbyRound round in rounds)
                {
                    int homeRuns = round.m_players.Find(x => x.m_player == m_playerInRound.m_player).m_homeRuns;
                    if (homeRuns == -1)
                        continue;
                    if (combinedHomeRuns == -1)
                        combinedHomeRuns = 0;
                    combinedHomeRuns += homeRuns;
                }
                m_homeRunsLabel.text = string.Format("{0} ({1}) HRs", m_playerInRound.m_homeRuns, combinedHomeRuns == -1 ? "-" : combinedHomeRuns.ToString());
            }
        }
    }

    public void MoveTo(Vector3 newPos, float time)
    {
        // A time of zero moves the row at once. Otherwise it runs a linear tween over the given
        // time with no completion callback.
        if (time == 0)
        {
            gameObject.transform.localPosition = newPos;
        }
        else
        {
            m_moveTween.Time = time;
            m_moveTween.Position = newPos;
            m_moveTween.EaseType = iTween.EaseType.linear;
            m_moveTween.CompleteFunction = null;
            m_moveTween.Run(this.gameObject);
        }
    }
}
