/*
 * Node in a directional UI navigation graph. NavigationManager.Instance holds the current focus
 * and one previous focus, so history is one step deep. GainFocus moves the focus here and
 * remembers the old one. LoseFocus on the current node hands focus back to the remembered one.
 */
using UnityEngine;

public class FocusObject : MonoBehaviour
{
	public NavigationManager.eDirection exitDirection = NavigationManager.eDirection.None;
	public FocusObject up;
	public FocusObject right;
	public FocusObject down;
	public FocusObject left;

	public bool HasFocus { get; private set; }

	public void GainFocus()
	{
		NavigationManager nav = NavigationManager.Instance;
		// If this node already has focus the manager is left untouched, but HasFocus is still set.
		// With no manager only the flag changes.
		if (nav != null && nav.focusObject != this)
		{
			if (nav.focusObject != null)
				nav.focusObject.HasFocus = false;
			nav.focusObjectPrevious = nav.focusObject;
			nav.focusObject = this;
		}
		HasFocus = true;
	}

	public void LoseFocus()
	{
		HasFocus = false;
		NavigationManager nav = NavigationManager.Instance;
		if (nav == null || nav.focusObject != this)
			return;
		// Only the focused node restores the previous one, and the history is then cleared. If A
		// has focus, B gains it, then B loses it, A is focused again and the previous focus is
		// null.
		nav.focusObject = nav.focusObjectPrevious;
		nav.focusObjectPrevious = null;
		if (nav.focusObject != null)
			nav.focusObject.HasFocus = true;
	}

	public void NavigateToDirection(NavigationManager.eDirection direction)
	{
		// None, any other direction, or an unset neighbour leaves the focus as it is.
		FocusObject next = direction == NavigationManager.eDirection.Up ? up : direction == NavigationManager.eDirection.Right ? right
			: direction == NavigationManager.eDirection.Down ? down : direction == NavigationManager.eDirection.Left ? left : null;
		if (next != null)
			next.GainFocus();
	}
}
