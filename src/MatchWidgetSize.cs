/*
 * Each frame, even in the editor, copies the target's local scale here.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MatchWidgetSize : MonoBehaviour {
	public Transform target;
	void Update () {
		if(transform.localScale != target.localScale){
			transform.localScale = target.localScale;
		}
	}
}
