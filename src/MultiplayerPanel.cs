/*
 * Lets the player swipe between a "your turn" panel and a "their turn" panel, playing a swipe
 * sound on each change. Start must run first: it sets up the drag panel and transition targets,
 * and snaps to the your-turn panel. Every swipe reports the resulting state through
 * SwipeStateChange.
 */
using System;
using UnityEngine;

public partial class MultiplayerPanel : MonoBehaviour
{
	private UIDraggablePanelWithSwipes dragPanel;

	private TransitionTargets transitions;

	public static LeaderboardMode LeaderboardMode;

	private SwipeState state;

	public event Action<SwipeState> SwipeStateChange;

	public void Start()
	{
		state = SwipeState.YourTurn;
		dragPanel = GetComponent<UIDraggablePanelWithSwipes>();
		dragPanel.ResetPosition();
		dragPanel.onSwipe = OnSwipe;
		transitions = GetComponent<TransitionTargets>();
		transitions.ForceToTarget("YourTurnPanel");
	}

	public void ForceToPanel(string panelName)
	{
		// Only the transition runs here, so the swipe state keeps its last value and later swipes
		// are judged from it.
		transitions.TransitionToTarget(panelName);
		AudioController.Play("UI_Swipe");
	}

	private void OnSwipe(UIDraggablePanelWithSwipes.SwipeDirection direction)
	{
		// Only a left swipe from YourTurn or a right swipe from TheirTurn changes panels. Any
		// other swipe leaves the state as it is.
		switch (direction)
		{
		case UIDraggablePanelWithSwipes.SwipeDirection.Left:
			switch (state)
			{
			case SwipeState.YourTurn:
				transitions.TransitionToTarget("TheirTurnPanel");
				AudioController.Play("UI_Swipe");
				state = SwipeState.TheirTurn;
				break;
			}
			break;
		case UIDraggablePanelWithSwipes.SwipeDirection.Right:
			switch (state)
			{
			case SwipeState.TheirTurn:
				transitions.TransitionToTarget("YourTurnPanel");
				AudioController.Play("UI_Swipe");
				state = SwipeState.YourTurn;
				break;
			}
			break;
		}
		// Raised after every swipe, including ones that did not change the panel.
		if (this.SwipeStateChange != null)
		{
			this.SwipeStateChange(state);
		}
	}
}
