/*
 * Same follow-and-face behaviour, but with a public Add offset (default two units up) and a camera
 * that must be assigned from outside; without one, the object follows but does not turn.
 */
using UnityEngine;

public class StayAboveParentBar : MonoBehaviour {
	public StadiumCamera m_stadiumCamera;
	private Vector3 rotation;
	public Vector3 Multiply = new Vector3(1,1,1);
	public Vector3 Add = new Vector3(0, 2,0);	
	
	void LateUpdate() {
		transform.position = Vector3.Scale( transform.parent.position, Multiply ) + Add;
		
		if(m_stadiumCamera != null)
			gameObject.transform.LookAt(m_stadiumCamera.gameObject.transform);
	}
	
}
