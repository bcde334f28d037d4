/*
 * Settings for an NGUI colour tween. iTween's loop types are mapped onto UITweener styles, and
 * anything other than loop or ping-pong plays once.
 */
using UnityEngine;

public class ColorToTween
{
	public Color Color = Color.white;
	public float Time = 1f;
	public iTween.LoopType LoopType = iTween.LoopType.none;

	public void Run(GameObject target)
	{
		TweenColor tween = TweenColor.Begin(target, Time, Color);
		tween.style = LoopType == iTween.LoopType.loop ? UITweener.Style.Loop : LoopType == iTween.LoopType.pingPong ? UITweener.Style.PingPong : UITweener.Style.Once;
	}
}
