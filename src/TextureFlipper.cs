/*
 * Steps the material's main texture through the array, showing each for timer seconds and looping;
 * Update is virtual so subclasses can replace it.
 */
using UnityEngine;

public class TextureFlipper : MonoBehaviour {

	public Texture[] textures;
	public Material material;
	public float timer = 1.0f;
	
	protected virtual void Update () {
		float t = Time.time / timer;
		// Example: timer 0.5 at Time.time 3.2 gives t = 6.4, so with four textures the slot is 6 %
		// 4 = 2.
		int index = ((int)t) % textures.Length;
		
		material.mainTexture = textures[index];
	}
}
