using ObjectPersistence;
using UnityEngine;

/// <summary>
/// Has no state or logic; season data sits in static SeasonPassManager.
/// </summary>
public class SeasonPass : MonoBehaviour
{
	

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
