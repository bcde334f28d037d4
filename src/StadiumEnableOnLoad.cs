/*
 * Holds an inspector-set list of objects to enable on load; this class does nothing with it.
 */
using UnityEngine;

public class StadiumEnableOnLoad : MonoBehaviour {
	public GameObject[] EnableOnLoad;
	
}
