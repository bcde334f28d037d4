/*
 * Pairs a GameObject with a function name as public fields; the class has no methods.
 */
using UnityEngine;

public class TweenFunction
{
	public string TargetFunctionName;
	public GameObject TargetObject;
}
