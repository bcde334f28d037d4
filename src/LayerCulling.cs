/*
 * Moves its GameObject onto the "Ball" layer at Start. Update does nothing.
 */
using UnityEngine;

public class LayerCulling : MonoBehaviour
{
	private void Start()
	{
		base.gameObject.layer = LayerMask.NameToLayer("Ball");
	}

	private void Update()
	{
	}
}
