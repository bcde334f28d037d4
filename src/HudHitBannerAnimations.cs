/*
 * Wipes the HIT or OUT banner open and closed by animating a panel's clip width. The tween-sim
 * object's x scale is tweened, and every update copies it into clipRange.z. The banner opens to
 * 200 units over 0.5 s, holds 2.5 s (polled in Update), then closes to 0 over 0.5 s. Stages chain
 * through the name strings given to the iTween wrappers, and the last one calls Reset, which hides
 * the pieces and collapses the clip. The Hud is dimmed to 0.7 when the banner starts.
 */
using UnityEngine;

//Animates the Hit and Out messages
public class HudHitBannerAnimations : MonoBehaviour
{
    public Hud m_hud = null;
    public GameObject m_tweenSim = null;
    public GameObject m_backingHR = null;
    public GameObject m_backingOut = null;
    public GameObject m_backingOutSprite = null;
    public GameObject m_endPieceLeft = null;
    public GameObject m_endPieceRight = null;

    public float m_endPieceStartX = 0f;
    public float m_endPieceMaxX = 0f;
    public float m_endPieceFinalX = 0f;

    public UIPanel m_panel = null;
    public UISprite m_icon = null;
    public UILabel m_label = null;
    private Vector3 m_iconPosition = new Vector3(55f, 0.5f, 0f);
    private float m_iconPosXHR = 55f;
    
    private float m_elapsedTime = 0.0f;

    private ScaleToTween m_scaleTween = new ScaleToTween();
    private MoveToTween m_moveTween = new MoveToTween();

    private float m_stage4ElapsedTarget = -1.0f;
    /// <summary>
    /// -1 marks no hold running; otherwise the seconds Update waits before starting the close.
    /// </summary>
    private float m_stage2ElapsedTarget = -1.0f;

    /// <summary>
    /// Opening uses entry 0 (0.5 s), the hold entry 3 (2.5 s) and the closing entry 6 (0.5 s).
    /// </summary>
    private float[] m_stageTimings = new float[] { 0.5f, 0.1f, 0.1f, 2.5f, 0.1f, 0.1f, 0.5f };

    /// <summary>
    /// Width the clip opens to; closing also starts from this width.
    /// </summary>
    private float m_clippingAnimMaxScale = 200.0f;
    private float m_clippingMaxScale = 320.0f;


    // Use this for initialization
    void Start ()
    {
        Reset();
	}
	
	// Update is called once per frame
	void Update ()
    {
        m_elapsedTime += Time.deltaTime;

        if (m_stage2ElapsedTarget != -1.0f)
            OnUpdateStage2Out();
    }

    public void Reset()
    {
        // mute the clip range
        Vector4 clippingRange = m_panel.clipRange;
        // A width of 0.00001 clips the banner out of view until the next wipe.
        clippingRange.z = 0.00001f;
        m_panel.clipRange = clippingRange;

        // hide most stuff so its ready the next time it animates
        NGUITools.SetActive( m_endPieceLeft, false );
        NGUITools.SetActive( m_endPieceRight, false );

        NGUITools.SetActive(m_backingHR, false);
        NGUITools.SetActive(m_backingOut, false);
        NGUITools.SetActive(m_label.gameObject, false);
    }

    public void StartTransInOut(string name)
    {
        // The icon is placed by the label's printed width times its x scale: half of that plus 20
        // to the right of the label, so label x 0, width 100, scale 1 gives icon x 70.
        Vector2 size = NGUIText.CalculatePrintedSize(m_label.text);
        float padding = size.x * m_label.transform.localScale.x;
        string iconName = "OutIcon";

        // "HIT" selects the hit icon; any other name gets the out icon.
        if (name == "HIT")
        {
            iconName = "HitIcon";
        }

        m_hud.FadeHud(0.7f);

        // move and assign icon
        m_icon.spriteName = iconName;
        m_iconPosition.x = m_label.transform.localPosition.x + padding / 2 + 20;
        m_icon.transform.localPosition = m_iconPosition;
        m_icon.MakePixelPerfect();

        m_label.gameObject.SetActive(true);

        m_label.text = name;
        m_label.color = new Color(0.322F, 0.322F, 0.322F);

        // animate the tween sim to 'fill out' the banner
        NGUITools.SetActive(m_backingOut, true);

        m_scaleTween.Time = m_stageTimings[0];
        Vector3 finalValue = m_panel.gameObject.transform.localScale;
        finalValue.x = m_clippingAnimMaxScale;
        m_scaleTween.ScaleTo = finalValue;
        m_scaleTween.EaseType = iTween.EaseType.linear;
        m_scaleTween.UpdateFunction = new TweenFunction() { TargetFunctionName = "OnStage1OutUpdate", TargetObject = gameObject };
        m_scaleTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "OnStartStage2Out", TargetObject = gameObject };
        // The sim starts at a near-zero x scale so the clip opens from nothing.
        m_tweenSim.transform.localScale = new Vector3(0.00001f, 1.0f, 1.0f);
        m_scaleTween.Run(m_tweenSim);
    }

    void OnStage1OutUpdate()
    {
        // update the clipping scale
        Vector4 clippingRange = m_panel.clipRange;
        // clipRange.z is the panel's clip width, so the visible area follows the sim's scale on
        // every tween update.
        clippingRange.z = m_tweenSim.transform.localScale.x;
        m_panel.clipRange = clippingRange;
    }

    void OnStartStage2Out()
    {
        AnimCompletePixelPerfect();
        // Arms the 2.5 s hold and restarts the timer so the hold counts from now.
        m_stage2ElapsedTarget = m_stageTimings[3];
        m_elapsedTime = 0.0f;
    }

    void OnUpdateStage2Out()
    {
        if( m_elapsedTime > m_stage2ElapsedTarget)
        {
            m_stage2ElapsedTarget = -1.0f;
            OnStartStage3Out();
        }
    }

    void OnStartStage3Out()
    {
        m_scaleTween.Time = m_stageTimings[6];
        Vector3 finalValue = m_panel.gameObject.transform.localScale;
        finalValue.x = 0;
        m_scaleTween.ScaleTo = finalValue;
        m_scaleTween.EaseType = iTween.EaseType.linear;
        m_scaleTween.UpdateFunction = new TweenFunction() { TargetFunctionName = "OnStage3OutUpdate", TargetObject = gameObject };
        m_scaleTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "OnStage3OutComplete", TargetObject = gameObject };
        
        Vector4 clippingRange = m_panel.clipRange;
        // The clip is snapped to the full open width before the close tween shrinks the sim's
        // scale to 0.
        clippingRange.z = m_clippingAnimMaxScale;
        m_panel.clipRange = clippingRange;

        m_scaleTween.Run(m_tweenSim);
    }

    void OnStage3OutUpdate()
    {
        // update the clipping scale
        Vector4 clippingRange = m_panel.clipRange;
        clippingRange.z = m_tweenSim.transform.localScale.x;
        m_panel.clipRange = clippingRange;
    }

    void OnStage3OutComplete()
    {
        Reset();
    }

    void AnimCompletePixelPerfect()
    {
        NGUITools.MakePixelPerfect(gameObject.transform);

        // Rounds the clip centre y and height to whole pixels after the hierarchy is made pixel
        // perfect.
        Vector4 clippingRange = m_panel.clipRange;
        clippingRange.y = Mathf.Round(clippingRange.y);
        clippingRange.w = Mathf.Round(clippingRange.w);
        m_panel.clipRange = clippingRange;
    }
}
