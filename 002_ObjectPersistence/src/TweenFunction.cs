using UnityEngine;

// A callback of MoveToTween/ScaleToTween: the method named TargetFunctionName on TargetObject.
public class TweenFunction
{
	public string TargetFunctionName;
	public GameObject TargetObject;
}
