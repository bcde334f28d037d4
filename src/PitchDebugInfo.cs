/*
 * Debug overlay that, each frame while its container is active, copies the current pitch path name
 * and speed, plus the ball's hit power, yaw, pitch angle, foul, out and home-run-collider flags,
 * into labels. At start it disables its whole object when the server location is at or past
 * DOWNLOADIMAGE.
 */
using UnityEngine;

public class PitchDebugInfo : MonoBehaviour
{
	[SerializeField] private GameObject m_container;
	[SerializeField] private UILabel m_pitchName;
	[SerializeField] private UILabel m_pitchSpeed;

	[SerializeField] private UILabel m_hitPwr;
	[SerializeField] private UILabel m_hitYaw;
	[SerializeField] private UILabel m_hitPitch;
	[SerializeField] private UILabel m_isFoul;
	[SerializeField] private UILabel m_isOut;

	[SerializeField] private UILabel m_hitHRCollider;

	private GameObject m_strikeZone;
	
	private void Start()
	{
		// Compares enum values as integers, so every location declared at or after DOWNLOADIMAGE
		// hides the overlay.
		if( (int) DerbyNetwork.Instance.Server.location >= (int) DerbyNetwork.Locations.DOWNLOADIMAGE)
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_strikeZone = GameObject.Find("StrikeZone2");
		}
	}
	
	private void Update()
	{
		if( m_container.activeSelf == false)
			return;
		
		if( GameManagerBase.Instance == null || BallBase.Instance == null)
			return;
		
		m_pitchName.text = GameManagerBase.Instance.GetPath().pathName;
		
		m_pitchSpeed.text = GameManagerBase.Instance.PitchSpeed.ToString();
		
		m_hitPwr.text = BallBase.Instance.Magnitude.ToString();
		m_hitYaw.text = BallBase.Instance.Yaw.ToString();
		m_hitPitch.text = BallBase.Instance.PitchAngle.ToString();
		
		m_isFoul.text = BallBase.Instance.BallIsFoul.ToString();
		m_isOut.text = BallBase.Instance.BallOut.ToString();

		m_hitHRCollider.text = BallBase.Instance.HitHRCollider.ToString();
	}
}
