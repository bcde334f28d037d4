/*
 * Marker overlay that, while Shown, turns to face the target set by LookAt and animates whichever
 * of its two arrows is enabled; HomeRun and LongestHomeRun choose which bar and arrow pair is
 * visible.
 */
using UnityEngine;

public class Overlay : MonoBehaviour
{
	public UISprite m_distanceBar;
	public UISprite m_distanceBarLHR;
	public UISprite m_arrow;
	public UISprite m_arrowLHR;

	private bool shown = false;
	private Vector3 m_arrowStartPos;
	private Vector3 m_tempArrowPos;
	private GameObject m_target;

	public bool Shown
	{
		get { return shown; }
		set { shown = value; }
	}

	private void Start()
	{
		m_arrowStartPos = m_arrow.transform.localPosition;
	}

	public void LookAt(GameObject target)
	{
		m_target = target;
	}
	
	public void HomeRun()
	{
		m_distanceBar.enabled = true;
		m_distanceBarLHR.enabled = false;
		m_arrow.enabled = true;
		m_arrowLHR.enabled = false;
	}
	
	public void LongestHomeRun()
	{
		m_distanceBar.enabled = false;
		m_distanceBarLHR.enabled = true;
		m_arrow.enabled = false;
		m_arrowLHR.enabled = true;
	}

	private void Update()
	{
		if (shown && m_target != null)
		{
			transform.LookAt(m_target.transform);
		}

		// Each enabled arrow moves down 0.5 units per frame and jumps back to -25 once it reaches
		// -75, looping through a 50-unit range at frame rate.
		if (m_arrow.enabled)
		{
			m_tempArrowPos = m_arrow.transform.localPosition;
			m_tempArrowPos.y -= 0.5f;
			if (m_tempArrowPos.y <= -75.0f)
				m_tempArrowPos.y = -25.0f;
			m_arrow.transform.localPosition = m_tempArrowPos;
		}
		
		if (m_arrowLHR.enabled)
		{
			m_tempArrowPos = m_arrowLHR.transform.localPosition;
			m_tempArrowPos.y -= 0.5f;
			if (m_tempArrowPos.y <= -75.0f)
				m_tempArrowPos.y = -25.0f;
			m_arrowLHR.transform.localPosition = m_tempArrowPos;
		}
	}

	/// <summary>
	/// Both arrows return to the start position captured from m_arrow in Start.
	/// </summary>
	private void Reset()
	{
		m_arrow.transform.localPosition = m_arrowStartPos;
		m_arrowLHR.transform.localPosition = m_arrowStartPos;
	}
}
