/*
 * Turns horizontal drags into swipe events: drag x adds up from each press, and when its size
 * reaches swipeDistance onSwipe fires and the count restarts.
 */
using System;
using UnityEngine;

public class UIDraggablePanelWithSwipes : MonoBehaviour
{
	public enum SwipeDirection
	{
		Left,
		Right
	}

	public float swipeDistance = 50f;
	public Action<SwipeDirection> onSwipe;

	private float dragged;

	public void ResetPosition()
	{
		dragged = 0f;
		UIScrollView scroll = GetComponent<UIScrollView>();
		if (scroll != null)
			scroll.ResetPosition();
	}

	private void OnPress(bool pressed)
	{
		if (pressed)
			dragged = 0f;
	}

	private void OnDrag(Vector2 delta)
	{
		dragged += delta.x;
		// With swipeDistance 50, drags of -20 and then -35 reach -55, which fires Left and resets;
		// one long drag can fire several swipes.
		if (Mathf.Abs(dragged) < swipeDistance)
			return;
		SwipeDirection direction = dragged < 0f ? SwipeDirection.Left : SwipeDirection.Right;
		dragged = 0f;
		if (onSwipe != null)
			onSwipe(direction);
	}
}
