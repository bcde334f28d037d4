/*
 * Plays a short points pop-up on the HUD after a scoring event. Callers set the time bonus and the
 * point total first, then run StartArcadePtsAnim as a coroutine. The coroutine resets the widgets
 * and places the points container for the bonus and gold-ball case. It then fades the widget in,
 * grows it from height 6 to 40, fades in the points and optional time containers, doubles the
 * points with a roll-up on a gold-ball hit, and fades everything out. When that fade-out ends, the
 * Hud's own points figure rolls up to its current total and the caller's callback fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArcadePointsHud : MonoBehaviour
{
	//Unity controls
	#region SerializeField
	[SerializeField] private UIWidget 		m_goWidget;
	[SerializeField] private GameObject	m_pointsContainer;
	[SerializeField] private GameObject	m_timeContainer;
	[SerializeField] private UISprite		m_goldBallSprite;
	[SerializeField] private UILabel		m_pointsLabel;
	[SerializeField] private UILabel		m_timeLabel;
	#endregion
	
	/// <summary>
	/// Widget heights for the collapsed and opened states; the opening tween grows the widget from
	/// 6 to 40.
	/// </summary>
	private static readonly int ClosedWidgetHeight	= 6;
	private static readonly int OpenWidgetHeight	= 40;
	/// <summary>
	/// Local x offsets of the points container: -90 with a time bonus and a gold ball, -110 with a
	/// time bonus alone, and -45 with no time bonus.
	/// </summary>
	private static readonly Vector3 GoldBallTimeBonusHRPos 	= new Vector3(-90f, 0f, 0f);
	private static readonly Vector3 NoTimeBonusHRPos 		= new Vector3(-45f, 0f, 0f);
	private static readonly Vector3 TimeBonusHRPos 			= new Vector3(-110f, 0f, 0f);
	
	/// <summary>
	/// AnimationStageFinished sets this to true when a tween finishes; the coroutine polls it to
	/// move to the next stage and clears it afterwards.
	/// </summary>
	private bool animStateNotFinished = false;

	private Hud m_hud;
	private int m_currPoints;
	/// <summary>
	/// Stays true from SetTimeBonus(true, ...) until FinishArcadePtsAnim clears it, so it covers a
	/// single animation run.
	/// </summary>
	private bool m_isTimeBonus;
	
	/// <summary>
	/// Held until the final total roll-up completes, then invoked by RollUpTotalComplete.
	/// </summary>
	private Action m_pointsAnimCompleteCallback;
	
	//Unity event functions
	//=============================================================================
	private void Start()
	{
		// Looked up once; the roll-up callbacks and FinishArcadePtsAnim write to this Hud's
		// labels.
		m_hud = FindObjectOfType(typeof(Hud)) as Hud;
	}

	//Pulblic functions
	//=============================================================================
	public void SetTimeBonus( bool enable, int bonus )
	{
		// Passing false changes neither the flag nor the label, so turning the bonus off depends
		// on FinishArcadePtsAnim. For example, a bonus of 15 shows "+15".
		if(enable)
		{
			m_isTimeBonus = enable;
			m_timeLabel.text = string.Format("{0}{1}", "+", bonus);
		}
	}
	
	public void SetTotalPoints( int points )
	{
		m_currPoints = points;
		// For example, 120 shows "120 PTS"; m_currPoints is also the start value of the gold-ball
		// roll-up.
		m_pointsLabel.text = string.Format("{0} {1}", points, "PTS");
	}
	
	public IEnumerator StartArcadePtsAnim(bool goldBallHit, Action onCompleteCallback)
	{
		// Puts alpha, height, position and visibility back to the closed, hidden state, so a
		// repeated run starts clean.
		ResetArcadePtsAnim();
		animStateNotFinished = false;
		
		m_pointsAnimCompleteCallback = onCompleteCallback;
		
		if(m_isTimeBonus)
		{
			if( goldBallHit )
			{
				m_pointsContainer.transform.localPosition = GoldBallTimeBonusHRPos;
			}
			else
			{
				m_pointsContainer.transform.localPosition = TimeBonusHRPos;
			}
		}
		else
		{
			m_pointsContainer.transform.localPosition = NoTimeBonusHRPos;
		}
		
		if( goldBallHit )
		{
			m_goldBallSprite.gameObject.SetActive(true);
		}
		
		yield return new WaitForEndOfFrame();
		
		//Begin fade in
		TweenAlpha ptsFadeInTween = TweenAlpha.Begin(m_goWidget.gameObject, 0.1f, 1);
		// The true argument makes the delegate one-shot, so this tween raises the stage flag only
		// once.
		EventDelegate.Add(ptsFadeInTween.onFinished, AnimationStageFinished, true);
		
		while(animStateNotFinished == false)
		{
			yield return null;
		}
		
		// Cleared before the next tween starts, so the previous stage's signal cannot skip the
		// next wait.
		animStateNotFinished = false;
		yield return new WaitForEndOfFrame();
		
		//Begin widget open
		TweenHeight openTween = TweenHeight.Begin(m_goWidget, 0.25f, OpenWidgetHeight);
		EventDelegate.Add(openTween.onFinished, AnimationStageFinished, true);
		
		while(animStateNotFinished == false)
		{
			yield return null;
		}
		
		animStateNotFinished = false;
		yield return new WaitForEndOfFrame();
		
		if(m_isTimeBonus)
		{
			//Begin points and time container fade in
			TweenAlpha timeTween 	= TweenAlpha.Begin(m_pointsContainer, 0.1f, 1);
			TweenAlpha pointsTween 	= TweenAlpha.Begin(m_timeContainer, 0.1f, 1);
			// These container fades have no finish callback; the fixed 0.25 s wait below outlasts
			// their 0.1 s duration.
			AudioController.Play("SFX_TimerIncreased");
		}
		else 
		{
			TweenAlpha pointsTween = TweenAlpha.Begin(m_pointsContainer, 0.1f, 1);
		}
		
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();
		
		if(goldBallHit)
		{
			//Roll up label
			UIRollUpLabel rollupTween = UIRollUpLabel.Begin(m_pointsLabel.gameObject, m_currPoints, m_currPoints * 2, 0.75f);
			rollupTween.onComplete 	= RollUpComplete;
			rollupTween.onUpdate 	= RollUpUpdate;
		}
		
		// A fixed one-second hold, long enough for the 0.75 s roll-up to finish before the
		// fade-out.
		yield return new WaitForSeconds(1f);
		yield return new WaitForEndOfFrame();
		
		TweenAlpha alphaTween = TweenAlpha.Begin(m_goWidget.gameObject, 0.2f, 0);
		// The rest of the sequence runs from this tween's finish, after the coroutine itself has
		// ended.
		EventDelegate.Add(alphaTween.onFinished, FinishArcadePtsAnim, true);
	}
	
	//Private functions
	//=============================================================================
	private void AnimationStageFinished()
	{
		animStateNotFinished = true;
	}
	
	//=============================================================================
	private void FinishArcadePtsAnim()
	{		
		// Rolls the Hud's points text up from its parsed current value to Hud.CurrentPoints, so
		// that text must hold a plain integer for int.Parse.
		UIRollUpLabel rollupTween = UIRollUpLabel.Begin(m_hud.PointsData.gameObject, 
		                                                int.Parse(m_hud.PointsData.text), 
		                                                m_hud.CurrentPoints, 0.75f);
		rollupTween.onComplete 	= RollUpTotalComplete;
		rollupTween.onUpdate 	= RollUpTotalUpdate;
		
		// Cleared here so the next run needs a fresh SetTimeBonus(true, ...) to show the bonus.
		m_isTimeBonus = false;
	}
	
	//=============================================================================
	private void RollUpUpdate(object value)
	{
		m_hud.m_totalPoints.text = ( ((int)value) ).ToString() + " PTS";
	}
	
	//=============================================================================
	private void RollUpComplete()
	{
	}
	
	//=============================================================================
	private void RollUpTotalUpdate(object value)
	{
		m_hud.PointsData.text = ((int)value).ToString();
	}
	
	//=============================================================================
	private void RollUpTotalComplete()
	{
		// The null check lets the animation run when no completion callback was given.
		if( m_pointsAnimCompleteCallback != null )
		{
			m_pointsAnimCompleteCallback();
		}
	}
	
	//=============================================================================
	private void ResetArcadePtsAnim()
	{
		m_pointsContainer.transform.localPosition 	= NoTimeBonusHRPos;
		m_goWidget.height 	= ClosedWidgetHeight;
		m_goWidget.alpha		= 0;

		m_goldBallSprite.gameObject.SetActive(false);
		// Container alphas start at 0 so their later fade-ins begin from invisible.
		m_pointsContainer.GetComponent<UIWidget>().alpha = 0;
		m_timeContainer.GetComponent<UIWidget>().alpha = 0;
	}
	
	//=============================================================================
}
