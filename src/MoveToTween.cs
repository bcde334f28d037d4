/*
 * Describes a local-space iTween move and starts it on a target. Args adds optional update and
 * completion callbacks to any iTween argument table.
 */
using System.Collections;
using UnityEngine;

public class MoveToTween
{
	public Vector3 Position;
	public float Time = 1f;
	public iTween.EaseType EaseType = iTween.EaseType.linear;
	public TweenFunction UpdateFunction;
	public TweenFunction CompleteFunction;

	public void Run(GameObject target)
	{
		// Stops the target's running tweens first so they do not fight the new move.
		iTween.Stop(target);
		iTween.MoveTo(target, Args(iTween.Hash("position", Position, "islocal", true, "time", Time, "easetype", EaseType), UpdateFunction, CompleteFunction));
	}

	public static Hashtable Args(Hashtable args, TweenFunction update, TweenFunction complete)
	{
		// Each callback is added only when given; the table is changed in place and then returned.
		if (update != null)
		{
			args["onupdate"] = update.TargetFunctionName;
			args["onupdatetarget"] = update.TargetObject;
		}
		if (complete != null)
		{
			args["oncomplete"] = complete.TargetFunctionName;
			args["oncompletetarget"] = complete.TargetObject;
		}
		return args;
	}
}
