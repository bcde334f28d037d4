/*
 * Holds scale tween settings. Run stops every iTween on the target before starting the scale, with
 * the callbacks added through MoveToTween.Args.
 */
using UnityEngine;

public class ScaleToTween
{
	public Vector3 ScaleTo;
	public float Time = 1f;
	public iTween.EaseType EaseType = iTween.EaseType.linear;
	public TweenFunction UpdateFunction;
	public TweenFunction CompleteFunction;

	public void Run(GameObject target)
	{
		iTween.Stop(target);
		iTween.ScaleTo(target, MoveToTween.Args(iTween.Hash("scale", ScaleTo, "time", Time, "easetype", EaseType), UpdateFunction, CompleteFunction));
	}
}
