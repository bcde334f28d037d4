/*
 * A scene-wide pitcher that triggers the pitch animation and raises the throw event. It keeps the
 * pitch flags set until PitchComplete clears them.
 */
using UnityEngine;

public class Pitcher : MonoBehaviour
{
	public Animator m_animator;

	[SerializeField] private float m_windupTime = 0.8f;

	private static Pitcher instance;

	public static Pitcher Instance { get { return instance; } }

	public bool PitcherStartedPitching { get; set; }
	public bool PitchAnimStart { get; private set; }
	public bool PitcherPitched { get; private set; }
	public float WindupTime { get { return m_windupTime; } }

	private void Awake()
	{
		// The most recent Pitcher to wake becomes the static instance.
		instance = this;
	}

	public void StartPitch()
	{
		PitchAnimStart = true;
		PitcherPitched = true;
		m_animator.SetTrigger("Pitch");
		// The game event is raised as soon as the trigger is set, without waiting for the
		// animation.
		GameEventManager.OnThrowBall();
	}

	public void PitchComplete()
	{
		PitchAnimStart = false;
		PitcherPitched = false;
	}
}
