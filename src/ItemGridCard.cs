using UnityEngine;

using ObjectPersistence;

/// <summary>
/// Unity calls Start and Update by name, not through overrides.
/// </summary>
public class ItemGridCard : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
