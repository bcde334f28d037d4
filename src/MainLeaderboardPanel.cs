/*
 * Switches the leaderboard screen between the authentic and arcade panels and records the choice
 * in the static LeaderboardMode, which is shared by every instance and can be read without a panel
 * reference.
 */
using UnityEngine;

public class MainLeaderboardPanel : MonoBehaviour
{

    private TransitionTargets transitions;

    public static LeaderboardMode LeaderboardMode;

    [SerializeField] private MenuButtonType authenticButton;

    [SerializeField] private MenuButtonType arcadeButton;

    public void Start()
    {
        // Start jumps to the authentic panel with no transition or sound, and resets the shared
        // mode each time a panel starts.
        LeaderboardMode = LeaderboardMode.Authentic;
        transitions = GetComponent<TransitionTargets>();
        transitions.ForceToTarget("AuthenticMultiplayerPanel");

        authenticButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Selected);
        arcadeButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Deselected);
    }

    public void ShowAuthenticLeaderboards()
    {
        LeaderboardMode = LeaderboardMode.Authentic;
        transitions.TransitionToTarget("AuthenticMultiplayerPanel");
        AudioController.Play("UI_Swipe");
        authenticButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Selected);
        arcadeButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Deselected);
    }

    /// <summary>
    /// Mirrors ShowAuthenticLeaderboards: it sets the mode, animates to the arcade panel, plays the
    /// swipe sound and swaps the button highlights.
    /// </summary>
    public void ShowArcadeLeadboards()
    {
        LeaderboardMode = LeaderboardMode.Arcade;
        transitions.TransitionToTarget("ArcadeMultiplayerPanel");
        AudioController.Play("UI_Swipe");
        authenticButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Deselected);
        arcadeButton.SetStateAndLabelColor(MenuButtonType.eButtonState.Selected);
    }
}
