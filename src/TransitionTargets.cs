/*
 * Activates only the child named target and deactivates all other children; TransitionToTarget
 * does nothing when target is already current.
 */
using UnityEngine;

public class TransitionTargets : MonoBehaviour
{
	public string Current { get; private set; }

	public void ForceToTarget(string target)
	{
		Current = target;
		foreach (Transform child in transform)
			child.gameObject.SetActive(child.name == target);
	}

	public void TransitionToTarget(string target)
	{
		if (target != Current)
			ForceToTarget(target);
	}
}
