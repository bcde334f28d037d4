using UnityEngine;

public class Rotation : MonoBehaviour {

    public float RotX, RotY, RotZ;
	
	// Update is called once per frame
	void Update () {
        // These are degrees per frame, not per second, so spin speed follows frame rate.
        transform.Rotate(RotX, RotY, RotZ);
	}
}
