/*
 * Drives one multiplayer game card in a menu: callers push the round number, name, remaining
 * seconds and button state into its properties and methods, and each setter updates labels or
 * status objects at once. SecondsRemainingInRound picks one of three status displays (not yet
 * started, counting down, completed) by comparing the value with
 * MultiplayerBlackboard.ActualRoundDuration. The player container moves between fixed local
 * offsets for the default and final-round layouts. A click passes the card itself to OnClickEvent
 * listeners.
 */
using System;
using System.Collections.Generic;
using CYVERA.Network;
using UnityEngine;

public class MPGameData : MonoBehaviour {

    private static readonly Vector3 FinalRoundOffset = new Vector3(-5.5f, 0.0f, 0.0f);

    /// <summary>
    /// Local positions for the player container: both final-round layouts sit higher than the
    /// default, with y at -17 and -20 against -25.
    /// </summary>
    private static readonly Vector3 FinalRoundPlayerRevealOffset = new Vector3(0.0f, -17.0f, 0.0f);

    private static readonly Vector3 FinalRoundPlayerOffset = new Vector3(0.0f, -20.0f, 0.0f);

    private static readonly Vector3 DefaultPlayerOffset = new Vector3(0.0f, -25.0f, 0.0f);

    [SerializeField] private UILabel[] roundNumberLabels;

    [SerializeField] private UILabel gameNameLabel;

    [SerializeField] private UIButton button;

    [SerializeField] private UILabel buttonLabel;

    [SerializeField] private GameObject alarmStatusGO;
    [SerializeField] private GameObject timeStatusGO;

    [SerializeField] private UILabel timeBeginsLabel;
    [SerializeField] private UILabel timeEndsLabel;

    [SerializeField] private GameObject completedStatusGO;

    [SerializeField] private GameObject[] playerPositions;

    [SerializeField] private BoxCollider boxCollider;

    [SerializeField] private GameObject PlayerContainer;

    private float secondsRemaining = 0.0f;

    private MenuButtonType.eButtonState buttonState;

    public event Action<MPGameData> OnClickEvent;
   
    public GameRound CurrentGameRound { get; set; }

    public int RevealCount { get; set; }

    public CYVERA.Network.PlayerGame CurrentPlayerGame { get; set; }

    public void ResetPlayerPosition() {
        PlayerContainer.transform.localPosition = DefaultPlayerOffset;
    }

    public void ToggleFinalRoundRevealMode(bool on) {
        if (on) {
            PlayerContainer.transform.localPosition = FinalRoundPlayerRevealOffset;
        }
        else {
            PlayerContainer.transform.localPosition = FinalRoundPlayerOffset;
        }
    }

    /// <summary>
    /// This property can only be set; it shows the label at index value - 1 alone, so round 1
    /// lights the first label, while 0 or a value past the array length hides them all.
    /// </summary>
    public int CurrentRound
    {
        set
        {
            for (int i = 0; i < roundNumberLabels.Length; i++)
            {
                NGUITools.SetActive(roundNumberLabels[i].gameObject, i == value - 1);
            }
        }
    }

    public string GameName
    {
        set { gameNameLabel.text = value.ToUpper(); }
    }

    public float SecondsRemainingInRound
    {
        get { return secondsRemaining; }
        // A value of 0 or less shows the completed status. A value up to the round duration means
        // the round is running, and the label shows the time left. A larger value means the round
        // has not begun, and only the part above the duration is shown. With a duration of 100 and
        // a multiplier of 1, 130 shows 00:30 in timeBeginsLabel and 45 shows 00:45 in
        // timeEndsLabel. Only the TimeSpan minutes and seconds are formatted, so 3700 seconds
        // shows as 01:40.
        set {
            
            secondsRemaining = value;

            if (value <= 0)
            {
                timeStatusGO.SetActive(false);
                alarmStatusGO.SetActive(false);
                completedStatusGO.SetActive(true);
            }
            else if (value <= MultiplayerBlackboard.ActualRoundDuration)
            {
                completedStatusGO.SetActive(false);
                timeStatusGO.SetActive(false);
                alarmStatusGO.SetActive(true);
                // Mathf.Round drops the fraction after scaling by TimeMultiplier, so the label
                // counts whole seconds.
                float fTimeEnds = Mathf.Round(value * MultiplayerBlackboard.TimeMultiplier);
                TimeSpan tsTimeEnds = TimeSpan.FromSeconds(fTimeEnds);
                timeEndsLabel.text = string.Format("{0:00}:{1:00}", tsTimeEnds.Minutes, tsTimeEnds.Seconds);
            }
            else
            {
                completedStatusGO.SetActive(false);
                alarmStatusGO.SetActive(false);
                timeStatusGO.SetActive(true);
                // At this point secondsRemaining already equals value, so this is the wait until
                // the round opens, scaled the same way as the countdown.
                float fTimeBegins = Mathf.Round((secondsRemaining - MultiplayerBlackboard.ActualRoundDuration)*MultiplayerBlackboard.TimeMultiplier);
                TimeSpan timeBegins = TimeSpan.FromSeconds(fTimeBegins);
                timeBeginsLabel.text = string.Format("{0:00}:{1:00}", timeBegins.Minutes, timeBegins.Seconds);
            }
        }
    }

    public string ButtonText
    {
        set { buttonLabel.text = value.ToUpper(); }
    }

    public CYVERA.Network.Game Game { get; set; }

    public PlayerGameRound ResumeData { get; set; }

    public List<PlayerGameRound> PlayerGameRounds { get; set; }

    public List<int> PlayerIDs { get; set; }

    public GameObject[] Players
    {
        get { return playerPositions; }
        set { playerPositions = value; }
    }

    /// <summary>
    /// Disabled greys the button and turns off its collider so clicks cannot reach OnClick; every
    /// other state makes it look active and turns the collider back on.
    /// </summary>
    public void SetButtonState(MenuButtonType.eButtonState state)
    {
        buttonState = state;

        if (buttonState == MenuButtonType.eButtonState.Disabled)
        {
            button.UpdateColor(false, true);
            boxCollider.enabled = false;
        }
        else
        {
            button.UpdateColor(true, true);
            boxCollider.enabled = true;
        }
    }

    public void OnClick()
    {
        // The null check lets a click pass safely when no listener has subscribed.
        if (OnClickEvent != null)
        {
            OnClickEvent(this);
        }
    }

}
