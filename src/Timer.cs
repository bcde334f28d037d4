using UnityEngine;

public class Timer : MonoBehaviour
{
    static Timer instance;

    [SerializeField]
    private float m_countDownSeconds;           // The maximum allowed time in seconds

    [SerializeField]
    private bool m_stopClock = false;
    [SerializeField]
    private bool m_endArcade = false;

    private int m_HRCounter = 0;                 // Amount of HR

    private float m_startTime;                  // The start of the timer

    private float m_timeLeft;                   // Time that is left of full time
    private int m_roundedTimeLeft;              // Time that is left, in seconds

    private float m_totalTime = 0;              // How long total time we've played
    private float m_totalArcadeTime = 0;
    private float m_timeBurner = 1f;            // Time that is cut out by each time frame left

    private bool m_timerHasBeenStarted = false; // Boolean Flag for timer start
    private bool m_startTimer = false;          // Boolean Flag for timer start
    private bool m_timeTicking = false;         // Used for checking if we're running out of time
    private bool m_setTotalTime = false;        // Used for checking if we're out of time, and need to set total time
    private bool m_incTimeBurner = false;
    private bool m_freezeTime = false;

    private eGameMode m_gameMode;
    private Hud m_hud;

    public static Timer Instance
    {
        get { return instance; }
    }

    public bool TimerHasBeenStarted
    {
        get { return m_timerHasBeenStarted; }
        set { m_timerHasBeenStarted = value; }
    }

    public bool StartTimer
    {
        get { return m_startTimer; }
        set { m_startTimer = value; }
    }

    public int HRCount
    {
        get { return m_HRCounter; }
        set { m_HRCounter = value; }
    }

    public bool TimeTicking
    {
        get { return m_timeTicking; }
        set { m_timeTicking = value; }
    }

    public bool FreezeTime
    {
        get { return m_freezeTime; }
        set { m_freezeTime = value; }
    }

    public int TotalTime
    {
        get { return Mathf.RoundToInt(m_totalTime); }
    }
    public int TotalTimeArcade
    {
        get { return Mathf.RoundToInt(m_totalArcadeTime); }
    }
    public float TimeLeft
    {
        get { return m_timeLeft; }
    }

    void Start()
    {
        // Instance stays null until Start runs, and the last Timer to start replaces it.
        instance = this;

        m_gameMode = GameMode.GetGameMode();
        if (m_gameMode == eGameMode.Arcade)
        {
            m_timeLeft = m_countDownSeconds;
            m_totalTime = 0f;
            m_totalArcadeTime = 0f;
            // Set here so the Hud shows the full countdown before the timer starts.
            m_roundedTimeLeft = Mathf.CeilToInt(m_timeLeft);
        }
        else
        {
            m_totalTime = 0f;
        }
    }

    void Update()
    {
        if (m_gameMode == eGameMode.Arcade)
        {
            UpdateArcade();
        }
        else
        {
            UpdateAuthentic();
        }
    }

    public void Quit()
    {
        // Zero time with ticking on makes the next arcade update take the out-of-time path.
        m_timeLeft = 0f;
        m_timeTicking = true;

        if (Pitcher.Instance != null)
        {
            Pitcher.Instance.PitcherStartedPitching = false;
        }
        
        m_timerHasBeenStarted = false;
    }

    void UpdateAuthentic()
    {
        // Only increment timer, when we know time is ticking, and we have not
        // gone out of time
        if (m_timeTicking)
        {
            // Start counting time here
            m_totalTime += Time.deltaTime;
        }
    }

    void UpdateArcade()
    {
        if (m_hud == null)
        {
            // The lookup repeats every frame until a Hud exists.
            m_hud = FindObjectOfType(typeof(Hud)) as Hud;
        }

        if (m_hud != null)
        {
            m_hud.SetTimeLeft(m_roundedTimeLeft);
        }

        if (m_startTimer)
        {
            m_startTime = Time.deltaTime;
            m_timerHasBeenStarted = true;
            m_startTimer = false;
            m_timeTicking = true;
        }

        if (m_timeTicking)
        {
            // The flag is on while the HR count is not a multiple of 3, e.g. 4 turns it on and 6
            // turns it off.
            if (m_incTimeBurner == false && m_HRCounter % 3 != 0)
            {
                m_incTimeBurner = true;
            }
            if (m_incTimeBurner == true && m_HRCounter % 3 == 0)
            {
                m_incTimeBurner = false;
            }

            // Freezing or stopping the clock pauses only the countdown; both total times keep
            // growing.
            if (m_freezeTime == false && m_stopClock == false)
            {
                // Dec m_timeLeft by burner
                m_timeLeft -= Time.deltaTime * m_timeBurner;
            }
                        
            // Start counting time here
            m_totalTime += Time.deltaTime;

            // Start counting time here
            m_totalArcadeTime += Time.deltaTime;

            // Rounds up, so 4.1 seconds left shows as 5, and 0 shows only once time has run out.
            m_roundedTimeLeft = Mathf.CeilToInt(m_timeLeft);

            if (m_endArcade == true)
            {
                // One-shot: cuts the remaining time to 4 seconds, then clears the flag.
                m_timeLeft = 4f;
                m_endArcade = false;
            }

            // Check to see when we're out of time!
            if (m_timeLeft / m_countDownSeconds <= 0f)
            {
                // While a pitch animation is running, time is held at zero and the game end waits
                // for a later frame.
                if (Pitcher.Instance.PitchAnimStart == true)
                {
                    m_timeLeft = 0f;
                }
                else
                {
                    // This runs every frame while out of time, but ticking only stops once a Hud
                    // exists, so without a Hud the branch repeats.
                    BallBase.Instance.IsGameActive = false;
                    // We're out of time
                    if (m_hud != null)
                    {
                        //Time is not ticking, because we're out of time.
                        m_timeTicking = false;

                        m_hud.SetTimeLeft(m_roundedTimeLeft);
                        // CountDown field reached zero.
                        m_hud.GameEnded();
                    }
                }
            }
            else if (m_hud != null)
            {
                m_hud.SetTimeLeft(m_roundedTimeLeft);
            }
        }
    }

    public void incrementTimer(float inc)
    {
        // There is no upper clamp, so the time left can exceed m_countDownSeconds.
        m_timeLeft += inc;
    }
}
