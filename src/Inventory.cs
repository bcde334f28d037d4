/*
 * Holds the tutorial and crossboard progress enums, string parsers for them, and the inventory
 * screen's serialized per-state blocker lists and screen mode. Both parsers fall back to their
 * Start member. For null or empty text they do so silently, and for text that Enum.Parse rejects
 * they log an error first.
 */
using System;
using CYVERA.Analytics;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public static class TutorialStateExtensions
{
    /// <summary>
    /// Only Start and StartReturningUser return true; NotStarted and every later stage return
    /// false.
    /// </summary>
    public static bool IsStartState(this Inventory.TutorialState tutorialState)
    {
        if (tutorialState == Inventory.TutorialState.Start ||
            tutorialState == Inventory.TutorialState.StartReturningUser)
        {
            return true;
        }
        return false;
    }
}
public class Inventory : ScreenBase
{
    public static Inventory.TutorialState ParseTutorialState(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric text, so "3" gives
                // Pack, and a number outside the enum comes back as an undefined value rather than
                // falling back.
                return (Inventory.TutorialState) Enum.Parse(typeof(Inventory.TutorialState), value);
            }
            catch
            {
                Debug.LogError("Error parsing tutorial state.");
            }
        }

        return TutorialState.Start;
    }

    public static CrossboardState ParseCrossboardState(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                return (Inventory.CrossboardState)Enum.Parse(typeof(Inventory.CrossboardState), value);
            }
            catch
            {
                Debug.LogError("Error parsing crossboard state.");
            }
        }

        return CrossboardState.Start;
    }

    public enum TutorialState
    {
        NotStarted,
        Start,
        StartReturningUser,
        Pack,
        PlayerSelectable,
        BatSelectable,
        BoostSelectable,
        BattingTutorial,
        FirstGame,
        Account,
        Complete,
    }

    public enum CrossboardState
    {
        Start,
        Pack,
        PlayerUpgrade,
        Multiplayer,
        Complete
    }

    public enum InventoryScreenState
    {
        Normal,
        CreatingGame,
        PlayerLocked
    }

    /// <summary>
    /// Pairs one tutorial state with the GameObjects assigned to it in the inspector; the array
    /// starts empty rather than null.
    /// </summary>
    [Serializable]
    private class TutorialStateBlocker
    {
        public TutorialState State;
        public GameObject[] Blockers = new GameObject[0];
    }

    [SerializeField]
    TutorialStateBlocker[] tutorialBlockers = new TutorialStateBlocker[0];

    [SerializeField] private GameObject blocker;

    /// <summary>
    /// Begins at Start, the same value the parsers fall back to.
    /// </summary>
    private TutorialState currentTutorialBlockerState = TutorialState.Start;
    
    private bool isHiding;

    private bool waitingForServerResponse;

    private InventoryScreenState screenState;

    public InventoryScreenState ScreenState
    {
        get { return screenState; }
        set { screenState = value; }
    }
}
