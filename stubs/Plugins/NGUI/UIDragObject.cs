// Stand-in for NGUI: UIDragObject, which moves its target with the finger that drags it (a screen pixel a unit).
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 dragMovement = new Vector3(1f, 1f, 0f);

	void OnDrag(Vector2 delta)
	{
		if (enabled && target != null) target.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), dragMovement);
	}
}
