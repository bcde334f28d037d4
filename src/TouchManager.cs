/*
 * Reads mouse or touch input each frame to move a reticule and bat sprite inside a strike zone and
 * to report when the user has triggered a swing. Start shrinks the strike zones, reticule and bat
 * by a percentage and then calls Reset. Update branches on InputMechanicManager's control mode:
 * control A follows the mouse and treats a release after the pitch as the swing, while control B
 * gives one finger to the reticule and a second finger to a tap, tracking each by fingerId.
 * MoveReticule turns the pointer's screen position into a world-space delta and clamps the result
 * to the strike zone's collider bounds. Reset re-arms the swing flags and recentres the reticule,
 * and while paused or untouchable Update only records TouchingWhileWalking.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it stays null until a TouchManager has awoken and then points at the
    /// most recently awoken one.
    /// </summary>
    public static TouchManager Instance { get { return _instance; } }
    /// <summary>
    /// Becomes true once m_firstTouch is cleared, either by a control A release after the pitch or
    /// by SetFakeSwing, and stays true until Reset sets it back.
    /// </summary>
    public bool UserReleased { get { return !m_firstTouch; } }
    public bool UserTapped { get { return m_isTapTouchActive; } }
    /// <summary>
    /// Control A reports a swing through the release, control B through an active tap touch.
    /// </summary>
    public bool UserTriggeredSwing { get { return (UserReleased || UserTapped); } }
    public bool Touching { get { return (m_touching || TouchingWhileWalking); } }

    /// <summary>
    /// Reports a swing through UserReleased without any input, until the next Reset.
    /// </summary>
    public void SetFakeSwing()
    {
        m_firstTouch = false;
    }    
    /// <summary>
    /// True when Reset ran while a press was held; control A treats it as a press, so the touch
    /// carries over the reset.
    /// </summary>
    public bool TouchingWhileReset { get { return m_touchingWhileReset; } }
    public bool ScreenTouchable { get { return m_screenTouchable; } set { m_screenTouchable = value; } }
	public bool GamePaused { get { return m_gamePaused; } set { m_gamePaused = value; } }
	public bool PreGameScreen { get { return m_preGameScreen; } set { m_preGameScreen = value; } }
	public bool TouchingWhileWalking { get { return m_touchingWhileWalking; } set { m_touchingWhileWalking = value;} }
	public bool ReticuleActivated { get { return m_reticuleActivated; } set { m_reticuleActivated = value; } }
	/// <summary>
	/// When on, a press or release counts only if the mouse x or y is below
	/// DeadSpaceScreenLocation. With a location of (800, 600), a press at (900, 700) is ignored and
	/// one at (900, 100) counts.
	/// </summary>
	public bool DeadSpace { get {return m_deadSpace;} set {m_deadSpace = value;}}
	public Vector3 DeadSpaceScreenLocation { get{return m_deadSpaceScreenLocation;} set{m_deadSpaceScreenLocation = value;}}
    public bool IsTouching { get { return m_touching; } }
    /// <summary>
    /// Set by MoveReticule when the world delta exceeds Mathf.Epsilon on either axis, and cleared
    /// by Reset.
    /// </summary>
    public bool UserMovedReticule { get; set; }
    /// <summary>
    /// Screen-space pointer position whose z holds the depth that is passed to ScreenToWorldPoint.
    /// </summary>
    public Vector3 TouchPosition { get { return m_reticulePosition; } }

    private static TouchManager _instance;
	
    [System.Serializable]
	public class Tweakables
    {
        /// <summary>
        /// Percent applied to the scale and local position of the strike zones, reticule and bat in
        /// Start: 100 leaves them unchanged and 80 shrinks them to 80%.
        /// </summary>
        public float m_strikeZoneDecreasePercentage;
        public GameObject m_strikeZone;
        public GameObject m_strikeZone2;
        public GameObject m_reticule;
        public UISprite m_bat;
        public Camera m_NGUICamera;
    }
    public Tweakables tweakables;

    Vector3 m_reticulePosition;
    /// <summary>
    /// World-space movement of the pointer since the previous MoveReticule call.
    /// </summary>
    Vector3 m_deltaPos;
    Vector3 m_oldPos;
    Vector3 m_reticuleVector;
    /// <summary>
    /// Target position kept between frames; an axis that is not reassigned keeps its previous
    /// value.
    /// </summary>
    Vector3 m_reticuleTempVector;
    /// <summary>
    /// Reticule local position captured after scaling, which EnableStrikeZone restores.
    /// </summary>
    Vector3 m_reticuleOriginalVector;
    /// <summary>
    /// Zeroed in Start and never changed in this class, so the reticule depth equals the camera's
    /// distance from z = 0.
    /// </summary>
    Vector3 m_userVect;
    Vector3 m_strikeZoneScale;
    Vector3 m_strikeZoneTempPos;
	Vector3 m_deadSpaceScreenLocation;

    Vector3 _worldPoint = Vector3.zero;

    float m_reticuleTouchPosition;
    float m_swingTime;
    /// <summary>
    /// The fingerId stays fixed while a finger is down, but its index in Input.touches can shift,
    /// so m_reticuleId is looked up again each frame.
    /// </summary>
    int? m_reticuleFingerId;
    int m_reticuleId;
    int m_tapId;
    /// <summary>
    /// Same pairing as for the reticule: the fingerId identifies the tap finger and m_tapId holds
    /// its current index.
    /// </summary>
    int? m_tapFingerId;
    int m_previousTouchCount;

    bool m_touching;
    bool m_isReticuleTouchActive;
    bool m_isTapTouchActive;
    bool m_rightSideReticule;
    bool m_firstTouch;
    bool m_touchingWhileReset;
    /// <summary>
    /// Makes the first MoveReticule after a touch is acquired apply no movement, so the jump from
    /// m_oldPos to the new finger does not teleport the reticule.
    /// </summary>
    bool m_firstUserInput;
    bool m_strikeZoneTimerSet;
    bool m_preGameScreen;
    bool m_screenTouchable;
    bool m_gamePaused;
    bool m_touchingWhileWalking;
    bool m_reticuleActivated;
    /// <summary>
    /// Set once a tap is acquired and cleared only by Reset; while set, control B stops moving the
    /// reticule.
    /// </summary>
    bool m_tapActivated;
	bool m_deadSpace;
	
    Ball ball;
    BallArcade ballArcade;

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        m_strikeZoneScale = tweakables.m_strikeZone.transform.localScale;
        m_strikeZoneScale *= tweakables.m_strikeZoneDecreasePercentage / 100f;
        AdjustStrikeZonePosition(tweakables.m_strikeZone);
        AdjustStrikeZonePosition(tweakables.m_strikeZone2);
        AdjustStrikeZonePosition(tweakables.m_reticule);
        AdjustStrikeZonePosition(tweakables.m_bat.gameObject);
        m_touching = false;
        // Read after AdjustStrikeZonePosition, so it is the already scaled position.
        m_reticuleOriginalVector = tweakables.m_reticule.transform.localPosition;
        m_userVect.Set(0, 0, 0);
        // m_reticulePosition is still zero here, so m_oldPos starts at the world point of screen
        // position zero.
        Reset();
    }

    void Update()
    {
        if (m_screenTouchable && !m_gamePaused)
        {
			if (InputMechanicManager.Instance.IsControlA)
			{
				// A press is a mouse-down this frame, any touch, or a press held across Reset.
				// m_touching then stays set until a counted release. The dead-space test uses the
				// mouse position even for touches.
				if (Input.GetMouseButtonDown(0) || m_touchingWhileReset || Input.touchCount > 0)
				{
					if (m_deadSpace)
					{
						if ((Input.mousePosition.x < m_deadSpaceScreenLocation.x) || 
							(Input.mousePosition.y < m_deadSpaceScreenLocation.y)){
							m_touching = true;
						}
						else
						{
							m_touching = false;
						}
					}
					else
					{
						m_touching = true;
					}
				}
				// Releases only count after the pitch, so an earlier release leaves the reticule
				// following the mouse. Clearing m_firstTouch makes UserReleased true and stops
				// MoveReticule.
				if ((Input.GetMouseButtonUp(0) && (Pitcher.Instance.PitcherPitched)))
				{ 
					if (m_deadSpace)
					{
						if ((Input.mousePosition.x < m_deadSpaceScreenLocation.x) || 
							(Input.mousePosition.y < m_deadSpaceScreenLocation.y)){
							m_touching = false;
							m_firstTouch = false;
							m_touchingWhileReset = false;
						}
					}
					else
					{
						m_touching = false;
						m_firstTouch = false;
						m_touchingWhileReset = false;
					}
				}
				if( Input.GetMouseButtonUp( 0 ) && m_preGameScreen )
				{
					m_preGameScreen = false;
				}
				
				m_reticulePosition = Input.mousePosition;
				// Gives ScreenToWorldPoint a depth so that the point lands on the plane at the
				// camera's distance.
				m_reticulePosition.z = Mathf.Abs( Camera.main.transform.position.z - m_userVect.z );
				if (m_touching && m_firstTouch)
				{
					MoveReticule();
				}
			}
			else	//control is B
			{
				// Control B: m_touching follows touch presence, but a touch inside the dead space
				// leaves it at its previous value.
				if (Input.touchCount > 0)
				{
					if (m_deadSpace)
					{
						if ((Input.mousePosition.x < m_deadSpaceScreenLocation.x) || 
							(Input.mousePosition.y < m_deadSpaceScreenLocation.y)){
							m_touching = true;
						}
					}
					else
					{
						m_touching = true;
					}
				}
				else
				{
					m_touching = false;
				}

				if( Input.GetMouseButtonUp( 0 ) && m_preGameScreen )
				{
					m_preGameScreen = false;
				}

				// The reticule finger is claimed first. A tap is claimed only after the pitch, and
				// outside Arcade mode it also needs the reticule to be active.
				if (m_touching)
				{
					GetReticuleTouch();
					if (GameMode.GetGameMode() == eGameMode.Arcade)
					{
						if (Pitcher.Instance.PitcherPitched)
						{
							GetTapTouch();
						}
					}
					else if (m_reticuleActivated && Pitcher.Instance.PitcherPitched){
						GetTapTouch();
					}				        
				}

				if (m_isReticuleTouchActive)
				{
					UpdateReticuleTouch();
					// UpdateReticuleTouch may have just ended the touch, and when it is still
					// active m_reticuleId is known to be in range for GetTouch.
					if (m_isReticuleTouchActive)
					{
						m_reticulePosition = Input.GetTouch(m_reticuleId).position;
						m_reticulePosition.z = Mathf.Abs( Camera.main.transform.position.z - m_userVect.z );
					}
				}

				if (m_isTapTouchActive && m_reticuleActivated)
				{
					UpdateTapTouch();
				}

				// Once a tap has been made, the reticule stays frozen until Reset.
				if (m_isReticuleTouchActive && !m_tapActivated)
				{
					MoveReticule();
				}
			}
        }
        else
        {
            // While paused or untouchable, only the held state is recorded; it feeds Touching.
            if (Input.GetMouseButton(0) || (Input.touchCount > 0))
            {
                m_touchingWhileWalking = true;
            }
            else
            {
                m_touchingWhileWalking = false;
            }
        }
    }

    /// <summary>
    /// Multiplies the local scale and each component of the local position by the percentage. At
    /// 50, scale (2,2,1) becomes (1,1,0.5) and position (4,-2,0) becomes (2,-1,0). Each call
    /// compounds, so Start calls it once per object.
    /// </summary>
    private void AdjustStrikeZonePosition(GameObject strikeZone)
    {
        float tempF;
        Vector3 tempV;
        tempV = strikeZone.transform.localScale;
        tempV *= tweakables.m_strikeZoneDecreasePercentage / 100f;
        strikeZone.transform.localScale = tempV;
        m_strikeZoneTempPos = strikeZone.transform.localPosition;
        tempF = m_strikeZoneTempPos.x;
        tempF *= tweakables.m_strikeZoneDecreasePercentage / 100f;
        m_strikeZoneTempPos.x = tempF;
        tempF = m_strikeZoneTempPos.y;
        tempF *= tweakables.m_strikeZoneDecreasePercentage / 100f;
        m_strikeZoneTempPos.y = tempF;
        tempF = m_strikeZoneTempPos.z;
        tempF *= tweakables.m_strikeZoneDecreasePercentage / 100f;
        m_strikeZoneTempPos.z = tempF;
        strikeZone.transform.localPosition = m_strikeZoneTempPos;
    }


    /// <summary>
    /// When no reticule touch is active, it claims touch 0 if no tap is held, or touch 1 if a tap
    /// is held and two touches exist. It then re-finds the finger's index by fingerId.
    /// </summary>
    private void GetReticuleTouch()
    {
        if (!m_isReticuleTouchActive)
        {
            if (m_isTapTouchActive && Input.touchCount > 1 )
            {
                m_isReticuleTouchActive = true;
                m_reticuleActivated = true;
                m_reticuleFingerId = Input.GetTouch(1).fingerId;
                m_reticuleId = 1;
                m_firstUserInput = true;
            }
            else if (!m_isTapTouchActive)
            {
                m_isReticuleTouchActive = true;
                m_reticuleActivated = true;
                m_reticuleFingerId = Input.GetTouch(0).fingerId;
                m_reticuleId = 0;
                m_firstUserInput = true;
            }
        }           
        // Lifting another finger shifts the indices. If this finger is gone, the old index remains
        // and UpdateReticuleTouch ends tracking when that index is out of range.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (m_reticuleFingerId == Input.GetTouch(i).fingerId)
            {
                m_reticuleId = i;
            }
        }
    }

    /// <summary>
    /// Ends reticule tracking when its index is beyond the current touch count or its phase is
    /// Ended.
    /// </summary>
    void UpdateReticuleTouch()
    {
        if (m_reticuleId >= Input.touchCount)
        {
            m_isReticuleTouchActive = false;
            return;
        }
        if (Input.GetTouch(m_reticuleId).phase == TouchPhase.Ended)
        {
            m_isReticuleTouchActive = false;
        }
    }

    void UpdateTapTouch()
    {
        if (m_tapId >= Input.touchCount)
        {
            m_isTapTouchActive = false;
            return;
        }
        if (Input.GetTouch(m_tapId).phase == TouchPhase.Ended)
        {
            m_isTapTouchActive = false;
        }
    }

    /// <summary>
    /// Mirrors GetReticuleTouch: touch 0 if no reticule finger is held, otherwise touch 1 when two
    /// touches exist, then the index is re-found by fingerId.
    /// </summary>
    private void GetTapTouch()
    {
        if (!m_isTapTouchActive)
        {
            if (m_isReticuleTouchActive && Input.touchCount > 1)
            {
                m_isTapTouchActive = true;
				m_tapActivated = true;
                m_tapId = 1;
                m_tapFingerId = Input.GetTouch(1).fingerId;
            }
            else if (!m_isReticuleTouchActive)
            {
                m_isTapTouchActive = true;
				m_tapActivated = true;
                m_tapId = 0;
                m_tapFingerId = Input.GetTouch(0).fingerId;
            }
        }
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (m_tapFingerId == Input.GetTouch(i).fingerId)
            {
                m_tapId = i;
            }
        }
    }

    float _reticule;
    float _min;
    float _max;

    /// <summary>
    /// Returns 0 when the reticule's bottom edge meets the zone's bottom edge and 1 when the top
    /// edges meet. With the zone centred at y 1, zone extent 0.5 and reticule extent 0.1, min is
    /// 0.6 and max is 1.4, so a reticule at 1.2 gives 0.75.
    /// </summary>
    public float GetReticuleHeight()
    {
        _reticule = tweakables.m_reticule.transform.position.y;
        _min = (tweakables.m_strikeZone.transform.position.y - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y
                + tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y);
        _max = tweakables.m_strikeZone.transform.position.y + tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y
                - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y;
        return (_reticule - _min) / (_max - _min);
    }

    private void MoveReticule()
    {
        _worldPoint = Camera.main.ScreenToWorldPoint(m_reticulePosition);
        m_deltaPos.x = _worldPoint.x - m_oldPos.x;
        m_deltaPos.y = _worldPoint.y - m_oldPos.y;
        m_oldPos.x = _worldPoint.x;
        m_oldPos.y = _worldPoint.y;

        // Any movement above Mathf.Epsilon on either axis counts as the user moving the reticule.
        if (Mathf.Abs(m_deltaPos.x) > Mathf.Epsilon || Mathf.Abs(m_deltaPos.y) > Mathf.Epsilon)
        {
            UserMovedReticule = true;
        }

        // The first call after acquiring input applies no offset; later calls apply the frame
        // delta.
        if (m_firstUserInput && m_touching)
        {
            m_reticuleVector.x = 0;
            m_reticuleVector.y = 0;
            m_firstUserInput = false;
        }
        else
        {
            m_reticuleVector = m_deltaPos;
        }
        // Each axis applies the offset if the reticule's collider stays inside the zone and
        // otherwise clamps to the nearest edge. With the zone at 0 with extent 2 and the reticule
        // at 1.2 with extent 0.5, a delta of 0.5 gives 2.2 > 2, so x becomes 1.5.
        if ((tweakables.m_reticule.transform.position.x - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.x + m_reticuleVector.x) >=
            (tweakables.m_strikeZone.transform.position.x - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.x))
        {
            if ((tweakables.m_reticule.transform.position.x + tweakables.m_reticule.GetComponent<Collider>().bounds.extents.x + m_reticuleVector.x) <=
                (tweakables.m_strikeZone.transform.position.x + tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.x))
            {
                m_reticuleTempVector.x = tweakables.m_reticule.transform.position.x;
                m_reticuleTempVector.x += m_reticuleVector.x;
            }
            else
            {
                m_reticuleTempVector.x = tweakables.m_strikeZone.transform.position.x + tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.x
                    - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.x;
            }
        }
        else 
        {
            if ((tweakables.m_reticule.transform.position.x - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.x + m_reticuleVector.x) <
                (tweakables.m_strikeZone.transform.position.x - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.x))
            {
                m_reticuleTempVector.x = tweakables.m_strikeZone.transform.position.x - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.x
                    + tweakables.m_reticule.GetComponent<Collider>().bounds.extents.x;
            }
        }


        if ((tweakables.m_reticule.transform.position.y - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y + m_reticuleVector.y) >=
            (tweakables.m_strikeZone.transform.position.y - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y))
        {
            if ((tweakables.m_reticule.transform.position.y + tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y + m_reticuleVector.y) <=
                (tweakables.m_strikeZone.transform.position.y + tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y))
            {
                m_reticuleTempVector.y = tweakables.m_reticule.transform.position.y;
                m_reticuleTempVector.y += m_reticuleVector.y;
            }
            else
            {
                m_reticuleTempVector.y = tweakables.m_strikeZone.transform.position.y + tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y
                   - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y;
            }
        }
        else 
        {
            if ((tweakables.m_reticule.transform.position.y - tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y + m_reticuleVector.y) <
                (tweakables.m_strikeZone.transform.position.y - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y))
            {
                m_reticuleTempVector.y = tweakables.m_strikeZone.transform.position.y - tweakables.m_strikeZone.GetComponent<Collider>().bounds.extents.y
                   + tweakables.m_reticule.GetComponent<Collider>().bounds.extents.y;
            }
        }
        // z of the target is never assigned in this class, so it stays at its default of zero, and
        // the bat copies the reticule exactly.
        tweakables.m_reticule.transform.position = m_reticuleTempVector;
        tweakables.m_bat.transform.position = m_reticuleTempVector;
    }

    /// <summary>
    /// Shows the second strike zone and enables the bat sprite; TurnOffStrikeZone undoes both.
    /// </summary>
    public void TurnOnStrikeZone()
    {
        tweakables.m_strikeZone2.SetActive(true);
        tweakables.m_bat.enabled = true;
    }

    public void TurnOffStrikeZone()
    {
        tweakables.m_strikeZone2.SetActive(false);
        tweakables.m_bat.enabled = false;
    }

    /// <summary>
    /// The first call stamps the time and a later call hides the zone and bat once Time.time has
    /// advanced; Reset re-arms the stamp.
    /// </summary>
    private void DisableStrikeZone()
    {
        if (!m_strikeZoneTimerSet)
        {
            m_swingTime = Time.time;
            m_strikeZoneTimerSet = true;
        }
        if (m_swingTime < Time.time)
        {
            tweakables.m_strikeZone2.SetActive(false);
            tweakables.m_bat.enabled = false;
        }
    }

    private void EnableStrikeZone()
    {
        tweakables.m_strikeZone2.SetActive(true);
        tweakables.m_bat.enabled = true;
        tweakables.m_reticule.transform.localPosition = m_reticuleOriginalVector;
        tweakables.m_bat.transform.localPosition = m_reticuleOriginalVector;
    }

    public void Reset()
    {
        EnableStrikeZone();
        // Rebases the delta origin on the current pointer, so the next MoveReticule measures from
        // here.
        m_oldPos.x = (Camera.main.ScreenToWorldPoint(m_reticulePosition)).x;
        m_oldPos.y = (Camera.main.ScreenToWorldPoint(m_reticulePosition)).y;
        m_reticuleVector.Set(0, 0, 0);
        m_firstTouch = true;
        m_firstUserInput = true;
        m_strikeZoneTimerSet = false;
        m_isReticuleTouchActive = false;
        m_isTapTouchActive = false;
        m_rightSideReticule = false;
        m_preGameScreen = false;
        m_reticuleActivated = false;
        m_tapActivated = false;

        // Carries a held press across the reset so control A keeps treating it as a touch.
        if (m_touching)
        {
            m_touchingWhileReset = true;
        }
        else
        {
            m_touchingWhileReset = false;
        }

        UserMovedReticule = false;
    }

    public void PauseGame()
    {
        m_screenTouchable = false;
        m_gamePaused = true;
    }

    public void UnpauseGame()
    {
        // Clearing m_touching first makes Reset record no press carried across the pause.
        m_touching = false;
        m_screenTouchable = true;
        m_gamePaused = false;
        Reset();
    }
}
