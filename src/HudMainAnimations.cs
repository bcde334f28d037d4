/*
 * Slides the message bar in and out by moving its panel's clip region. A tween-sim object moves
 * between x -640 and 0 over one second, and OnTweenUpdate copies its x into clipRange.x on each
 * update. On completion the hierarchy is made pixel perfect and the clip's y and height are
 * rounded.
 */
using UnityEngine;

//Animates the main Standard/Good/Warning message bar
public class HudMainAnimations : MonoBehaviour
{
    public GameObject m_tweenSim = null;
    public UIPanel m_panel = null;

    private Vector3 m_clippingStart;
    private float m_clippingStartX = -640.0f;
    private float m_clippingFinalX = 0.0f;

    private MoveToTween m_moveTween = new MoveToTween();

    private float m_animTime = 1.0f;

    // Use this for initialization
    void Start ()
    {
        Reset();
    }

    public void Reset()
    {
        // Captures the current clip y once; StartTransIn and StartTransOut later change only x, so
        // the bar keeps this vertical position.
        m_clippingStart = new Vector3(m_clippingStartX, m_panel.clipRange.y, 0);
        Vector4 clip = m_panel.clipRange;
        clip.x = m_clippingStartX;
        m_panel.clipRange = clip;
        m_tweenSim.transform.localPosition = m_clippingStart;
    }

    public void StartTransIn()
    {
        // Trans-in heads to x 0 and trans-out back to -640; both reuse the same field as the tween
        // target.
        m_clippingStart.x = m_clippingFinalX;
        StartAnim(m_clippingStart);
    }

    public void StartTransOut()
    {
        m_clippingStart.x = m_clippingStartX;
        StartAnim(m_clippingStart);
    }

    public void StartAnim(Vector3 dest)
    {
        m_moveTween.Time = m_animTime;
        m_moveTween.Position = dest;
        m_moveTween.EaseType = iTween.EaseType.linear;
        m_moveTween.UpdateFunction = new TweenFunction() { TargetFunctionName = "OnTweenUpdate", TargetObject = gameObject };
        m_moveTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "AnimCompletePixelPerfect", TargetObject = gameObject };
        m_moveTween.Run(m_tweenSim);
    }

    void OnTweenUpdate()
    {
        Vector4 clip = m_panel.clipRange;
        // Copying the sim's x into the clip centre each update makes the visible area slide with
        // it.
        clip.x = m_tweenSim.transform.localPosition.x;
        m_panel.clipRange = clip;
    }

    void AnimCompletePixelPerfect()
    {
        NGUITools.MakePixelPerfect(gameObject.transform);

        Vector4 clippingRange = m_panel.clipRange;
        clippingRange.y = Mathf.Round(clippingRange.y);
        clippingRange.w = Mathf.Round(clippingRange.w);
        m_panel.clipRange = clippingRange;
    }
}
