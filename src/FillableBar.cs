/*
 * Sizes a fill sprite to a percentage of a clip region's width, with optional red-to-green
 * coloring that flashes at low values. Start reads the maximum width from the UIPanel's base clip
 * region, and in the editor Update rereads it and reapplies the clamped m_fillToPercent every
 * frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FillableBar : MonoBehaviour
{
	private void Start()
	{
		// -1 marks a missing clip region; SetFillByPercent returns early in that case anyway.
		this.m_fillMaxWidth = ((!(this.m_clipRegion == null)) ? this.m_clipRegion.baseClipRegion.z : -1f);
	}

	private void Update()
	{
		if (Application.isEditor)
		{
			this.Start();
			this.m_fillToPercent = Mathf.Clamp(this.m_fillToPercent, 0, 100);
			this.SetFillByPercent(this.m_fillToPercent);
		}
	}

	public void SetFillByPercent(int fillPercent)
	{
		if (this.m_fill == null || this.m_clipRegion == null)
		{
			return;
		}
		this.m_fillToPercent = fillPercent;
		// The width is first clamped to 0..max width (40 percent of 200 gives 80), then remapped
		// onto a range from MIN_WIDTH to max width plus twice MIN_WIDTH.
		int width = (int)Mathf.Clamp((float)fillPercent / 100f * this.m_fillMaxWidth, 0f, this.m_fillMaxWidth);
		width = (int)Utilities.Remap((float)width, 0f, this.m_fillMaxWidth, this.MIN_WIDTH, this.m_fillMaxWidth + this.MIN_WIDTH * 2f);
		if (this.m_healthColoring && !Application.isEditor)
		{
			Color color = new Color(0f, 0f, 0f, 1f);
			// Below 50, red stays full and green rises; from 50 up, green stays full and red
			// falls, so 75 gives red 0.5.
			if (fillPercent < 50)
			{
				color.r = 1f;
				color.g = Mathf.Lerp(-0.11f, 1f, (float)fillPercent / 50f);
			}
			else
			{
				color.g = 1f;
				color.r = Mathf.Lerp(1f, 0f, ((float)fillPercent - 50f) / 50f);
			}
			if ((float)fillPercent <= FillableBar.m_flashingThreshold)
			{
				// The flash period scales with the value as fillPercent / 16, so 8 percent pulses
				// over 0.5 seconds; the ping-pong tween starts only once per flashing spell.
				this.m_colorChangeTween.Time = 1f / (FillableBar.m_flashingThreshold / (float)fillPercent);
				if (!this.m_isFlashing)
				{
					this.m_isFlashing = true;
					color.a = 0f;
					color.r = 1f;
					this.m_colorChangeTween.Color = color;
					this.m_colorChangeTween.LoopType = iTween.LoopType.pingPong;
					this.m_colorChangeTween.Run(this.m_fill);
				}
			}
			else
			{
				this.m_isFlashing = false;
				this.m_colorChangeTween.Color = color;
				this.m_colorChangeTween.Time = 0.1f;
				this.m_colorChangeTween.LoopType = iTween.LoopType.none;
				this.m_colorChangeTween.Run(this.m_fill);
			}
		}
		this.m_fill.GetComponent<UISprite>().width = width;
	}

	/// <summary>
	/// Integer division truncates, so 2 of 3 gives 66 percent.
	/// </summary>
	public void SetFillByValue(int cur, int max)
	{
		this.SetFillByPercent(cur * 100 / max);
	}

	public void SetFillByValue(int cur, int min, int max)
	{
		this.SetFillByPercent((cur - min) * 100 / (max - min));
	}

	public void SetLabel(string text)
	{
		this.m_label.text = text;
	}

	[SerializeField]
	private GameObject m_fill;

	[SerializeField]
	private UIPanel m_clipRegion;

	[SerializeField]
	private UILabel m_label;

	[SerializeField]
	private bool m_healthColoring;

	public int m_fillToPercent;

	private float m_fillMaxWidth;

	private bool m_isFlashing;

	private const float m_flashingThreshold = 16f;

	private int m_previousFillPercent;

	private readonly float MIN_WIDTH = 30f;

	private static readonly float m_animationTiming = 0.5f;

	private ColorToTween m_colorChangeTween = new ColorToTween();
}
