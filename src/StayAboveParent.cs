/*
 * Keeps an object floating above its parent and turns it to face the stadium camera each
 * LateUpdate. Its position is the parent's position scaled per axis by Multiply, plus a fixed (0,
 * 3, 0). Example: a parent at (2, 1, 5) with Multiply (1, 0, 1) gives (2, 3, 5).
 */
using UnityEngine;

public class StayAboveParent : MonoBehaviour {
    private StadiumCamera m_stadiumCamera;
    private Vector3 rotation;
    public Vector3 Multiply = new Vector3(1,1,1);
    private Vector3 Add = new Vector3(0,3,0);    

    public StadiumCamera StadiumCamera { set { m_stadiumCamera = value; } }

    void Start() {
        // Found by the MainCamera tag at Start; the StadiumCamera setter can replace it.
        m_stadiumCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<StadiumCamera>();
    }
    
    void LateUpdate() {
        transform.position = Vector3.Scale( transform.parent.position, Multiply ) + Add;
        
        if(m_stadiumCamera != null)
            gameObject.transform.LookAt(m_stadiumCamera.gameObject.transform);
    }
    
}
