using UnityEngine;

public class LightSweepControl : MonoBehaviour
{
	private Material LightSweepMaterial;

	private UITexture NGUITextureHolder;

	private void Start()
	{
		this.LightSweepMaterial = base.GetComponent<Material>();
		this.NGUITextureHolder = base.GetComponent<UITexture>();
	}

	private void Update()
	{
		this.NGUITextureHolder.material = this.LightSweepMaterial;
	}
}
