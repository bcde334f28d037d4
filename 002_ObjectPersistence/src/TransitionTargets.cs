using UnityEngine;

// Panels of which one is shown at a time, picked by the child's name.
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
