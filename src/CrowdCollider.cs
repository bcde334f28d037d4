/*
 * Hides the ball and puts its rigidbody to sleep when an object named Ball hits this collider.
 */
using UnityEngine;

public class CrowdCollider : MonoBehaviour
{
	void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.name == "Ball") {
			BallBase.Instance.Hide (true);
			BallBase.Instance.GetComponent<Rigidbody> ().Sleep ();
		}
	}
}
