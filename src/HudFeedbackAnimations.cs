/*
 * Shows the fail message in timed stages driven by iTween callbacks and Update. The background
 * drops, the tween-sim object is scaled, the message holds for three seconds, and then the
 * background rises back. Finished then resets everything and runs the caller's callback. Stage
 * methods are chained through the name strings given to the tweens, so renaming one breaks the
 * sequence.
 */
using UnityEngine;

//Animates the fail message
public class HudFeedbackAnimations : MonoBehaviour 
{
    public GameObject m_tweenSim = null;
    public GameObject m_background = null;
    public UILabel m_label = null;
    private Vector3 m_bgStartPos;
    private Vector4 m_labelPanelClippingStart;
    private float m_elapsedTime = 0;
    /// <summary>
    /// -1 means no hold is running; any other value is the hold length in seconds that Update
    /// compares against m_elapsedTime.
    /// </summary>
    private float m_stage3ElapsedTarget = -1;


    private MoveToTween m_moveTween = new MoveToTween();
    private ScaleToTween m_scaleTween = new ScaleToTween();

    private float m_startY = 0;
    private float m_endY = -30;
    private float m_textWidth = 1.3f;
    private float m_labelStartX = -0.75f;

    /// <summary>
    /// Seconds per stage before scaling by m_timeFactor: the drop, scale and hold read entries 0 to
    /// 2, and the rise reads entry 4.
    /// </summary>
    private float[] m_stageTimings = new float[] { 0.2f, 0.2f, 3.0f, 0.2f, 0.2f };

    private System.Action completeCallback;

    /// <summary>
    /// Multiplies every stage time, so 2.0 turns the 0.2 s drop into 0.4 s and the 3 s hold into 6
    /// s; Reset returns it to 1.
    /// </summary>
    private float m_timeFactor = 1.0f;


	
	void Start ()
    {
        Reset();
	}

    void Update()
    {
        m_elapsedTime += Time.deltaTime;

        // The three-second hold is timed here by polling rather than by a tween.
        if (m_stage3ElapsedTarget != -1)
            OnUpdateStage3();
    }


    /// <summary>
    /// Stops this object's tweens, returns the background to m_bgStartPos and hides it and the
    /// label; after a full run m_bgStartPos.y is 0 because the rise stage wrote m_startY into it.
    /// </summary>
    public void Reset()
    {
        iTween.Stop(gameObject);
        m_background.transform.localPosition = m_bgStartPos;
        m_background.SetActive(false);
        m_label.gameObject.SetActive(false);

        Vector3 pos = m_label.gameObject.transform.localPosition;
        pos.x = m_labelStartX;
        m_label.gameObject.transform.localPosition = pos;

        Vector3 scale = Vector3.zero;
        scale.x = 0.00001f;

        AnimCompletePixelPerfect();
        m_timeFactor = 1.0f;
    }

    /// <summary>
    /// Stores the callback and the time factor, fixes the width target at 180, then drops the
    /// background to y -30 over 0.2 s times the factor, with stage 2 chained on completion.
    /// </summary>
    public void StartTransIn( System.Action callback = null, float timeFactor = 1.0f )
    {
        completeCallback = callback;
        Vector2 size = NGUIText.CalculatePrintedSize(m_label.text);
        m_textWidth = 180;
        m_timeFactor = timeFactor;

        // animate the vertical coming down over the screen
        m_moveTween.Time = m_stageTimings[0] * m_timeFactor;
        m_bgStartPos.y = m_endY;
        m_moveTween.Position = m_bgStartPos;
        m_moveTween.EaseType = iTween.EaseType.linear;
        m_moveTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "OnStage2Start", TargetObject = gameObject };

        m_background.SetActive(true);
        m_label.gameObject.SetActive(true);

        m_moveTween.Run(m_background);
    }


    void OnStage2Start()
    {
        // animate it width out to the width of the box
        m_tweenSim.transform.localScale = new Vector3(0.00001f, 1.0f, 1.0f);

        m_scaleTween.Time = m_stageTimings[1] * m_timeFactor;
        m_scaleTween.ScaleTo = new Vector3(m_textWidth, 0.0f, 0.0f);
        m_scaleTween.EaseType = iTween.EaseType.linear;
        m_scaleTween.UpdateFunction = new TweenFunction() { TargetFunctionName = "OnStage2Update", TargetObject = gameObject };
        m_scaleTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "OnStartStage3", TargetObject = gameObject };
        m_scaleTween.Run(m_tweenSim);
    }

    void OnStage2Update()
    {
    }

    void OnStartStage3()
    {
        // Snaps the sim to its final width before the hold, then arms the hold: the target becomes
        // 3 s times the factor and the timer restarts at 0.
        m_tweenSim.transform.localScale = new Vector3( m_textWidth, 0.001f, 0.001f );
        AnimCompletePixelPerfect();

        m_stage3ElapsedTarget = m_stageTimings[2] * m_timeFactor;
        m_elapsedTime = 0;
    }

    void OnUpdateStage3()
    {
        if( m_elapsedTime > m_stage3ElapsedTarget)
        {
            // Resetting the target to -1 first stops Update from starting stage 4 a second time.
            m_stage3ElapsedTarget = -1;
            OnStage4Start();
        }
    }

    void OnStage4Start()
    {
        // Rises back to y 0 over 0.2 s times the factor, with Finished chained on completion.
        m_moveTween.Time = m_stageTimings[4] * m_timeFactor;
        m_bgStartPos.y = m_startY;
        m_moveTween.Position = m_bgStartPos;
        m_moveTween.EaseType = iTween.EaseType.linear;
        m_moveTween.UpdateFunction = null;
        m_moveTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "Finished", TargetObject = gameObject };
        m_moveTween.Run(m_background);
    }

    public void Finished()
    {
        // Reset runs before the callback, so the callback finds the message already hidden; the
        // stored callback is cleared afterwards.
        Reset();
        if (completeCallback != null)
        {
            completeCallback();
        }
        completeCallback = null;
    }

    void AnimCompletePixelPerfect()
    {
        NGUITools.MakePixelPerfect(gameObject.transform);
    }
}
