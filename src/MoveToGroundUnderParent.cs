/*
 * After all Update calls each frame, places the object at the parent's position scaled by Multiply
 * plus Add. With the defaults, Y is flattened and lifted 0.2, so a parent at (3,5,4) puts it at
 * (3,0.2,4).
 */
using UnityEngine;

public class MoveToGroundUnderParent : MonoBehaviour
{
	public Vector3 Multiply = new Vector3(1f, 0f, 1f);

	public Vector3 Add = new Vector3(0f, 0.2f, 0f);

	private void LateUpdate()
	{
		base.transform.position = Vector3.Scale(base.transform.parent.position, this.Multiply) + this.Add;
	}
}
