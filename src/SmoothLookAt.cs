/*
 * Each LateUpdate turns this transform toward target by a Slerp step of deltaTime times damping,
 * when target exists and is elsewhere.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
	public Transform target;
	public float damping = 6.0f;

	private void LateUpdate()
	{
		if (target != null && target.position != transform.position)
		{
			Quaternion look = Quaternion.LookRotation(target.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.deltaTime * damping);
		}
	}
}
