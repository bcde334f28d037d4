/*
 * Cycles five firework objects on staggered random timers: each turns on once its start time
 * passes, turns off a fixed delay later, then draws a new start time. The first left click also
 * ends the game on the HUD, once.
 */
using UnityEngine;

public class Fireworks : MonoBehaviour
{
	public GameObject[] m_fireworks;
	private float[] m_startTime;
	private float[] m_elapsedTime;
	private bool[] m_fireworkActivated;
	public float m_delayBtwFireworks = 5f;
	private bool m_coinsEarnedShowed = false;
	void Start ()
	{
		// m_fireworks needs at least five entries, since Update indexes it by these arrays'
		// length.
		m_startTime = new float[5];
		m_elapsedTime = new float[5];
		m_fireworkActivated = new bool[5];

		for(int i = 0 ; i < m_startTime.Length ; i++){
			// Firework i first starts within 0 to i+1 seconds, so firework 4 may wait up to 5
			// seconds.
			m_startTime[i] = Random.Range(0f,i+1);
			m_elapsedTime[i] = 0;
			m_fireworkActivated[i] = false;
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		for(int i = 0 ; i < m_elapsedTime.Length ; i++){
			m_elapsedTime[i] += Time.deltaTime;
		}
		
		for(int i = 0 ; i < m_startTime.Length; i++){
			// With start 2 and delay 5, the firework turns on at 2 s and off at 7 s.
			if(m_elapsedTime[i] >= m_startTime[i]+m_delayBtwFireworks)
			{//end fireworks and restart
				m_fireworks[i].SetActive(false);
				m_fireworkActivated[i] = false;
				
				m_startTime[i] = Random.Range(0.0f,m_delayBtwFireworks);
				m_elapsedTime[i] = 0;
			}
			else if(m_elapsedTime[i] >= m_startTime[i] && (m_fireworkActivated[i] == false))
			{//time to start this firework
				m_fireworks[i].SetActive(true);
				m_fireworkActivated[i] = true;
			}
		}
		//extra stuff
		if(Input.GetMouseButtonDown(0) && (m_coinsEarnedShowed == false))
		{//skip and show the coins percent
			Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
			hud.GameEnded();
			// Keeps later clicks from calling GameEnded again.
			m_coinsEarnedShowed = true;
		}
	}
}
