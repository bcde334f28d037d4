/*
 * Keeps the pixels of all enabled instances in one shared colour: SetColor stores it and repaints
 * the active list, and OnEnable joins the list and paints, so later instances match.
 */
using System.Collections.Generic;
using UnityEngine;

public class CornerPixelAnimation : MonoBehaviour
{
	static readonly List<CornerPixelAnimation> s_active = new List<CornerPixelAnimation>();
	static Color s_color = Color.white;

	[SerializeField]
	UIWidget[] pixels;

	public static void SetColor(Color color)
	{
		s_color = color;
		foreach (CornerPixelAnimation animation in s_active)
		{
			animation.ApplyColor();
		}
	}

	void OnEnable()
	{
		s_active.Add(this);
		ApplyColor();
	}

	void OnDisable()
	{
		s_active.Remove(this);
	}

	void ApplyColor()
	{
		foreach (UIWidget pixel in pixels)
		{
			pixel.color = s_color;
		}
	}
}
