/*
 * Caches the UITexture's material at Start and reassigns it every frame. If something else swaps
 * the material, the cached one is restored on the next frame.
 */
using UnityEngine;

public class LightSweepControl : MonoBehaviour
{
	private Material LightSweepMaterial;

	private UITexture NGUITextureHolder;

	private void Start()
	{
		this.NGUITextureHolder = base.GetComponent<UITexture>();
		this.LightSweepMaterial = this.NGUITextureHolder.material;
	}

	private void Update()
	{
		this.NGUITextureHolder.material = this.LightSweepMaterial;
	}
}
