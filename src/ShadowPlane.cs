/*
 * Colours the mesh's vertices along a gradient at start so the shadow plane fades from the start
 * colour to the end colour.
 */
using UnityEngine;

public class ShadowPlane : MonoBehaviour
{
	public bool fadeEnabled = true;
	public float fadeMultiplier = 1f;
	public Color fadeStartColor = Color.white;
	public Color fadeEndColor = Color.clear;
	
	// Use this for initialization
	void Start () {
		
		if(fadeEnabled)
		{
			Mesh mesh = GetComponent<MeshFilter>().mesh;
			Color[] clrs = new Color[mesh.vertices.Length];
			
			for (int i = 0; i< mesh.vertices.Length; i ++) {
				// p runs from 0 to (n-1)/n in vertex-index order. Lerp clamps, so with 100
				// vertices and a multiplier of 2, vertices 50 onward are fully the end colour.
				float p = (float)i/(float)mesh.vertices.Length;
				clrs[i] = Color.Lerp(fadeStartColor, fadeEndColor, p * fadeMultiplier);
			}
			
			mesh.colors = clrs;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
