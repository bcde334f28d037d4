/*
 * Applies bias to every listed texture at Start and again every frame, so a change through the
 * field or the Bias property takes effect on the next frame.
 */
using UnityEngine;

public class MipMapBias : MonoBehaviour
{
	public float bias;

	public Texture[] textures;

	public float Bias
	{
		get
		{
			return this.bias;
		}
		set
		{
			this.bias = value;
		}
	}

	private void Start()
	{
		for (int i = 0; i < this.textures.Length; i++)
		{
			this.textures[i].mipMapBias = this.bias;
		}
	}

	private void Update()
	{
		for (int i = 0; i < this.textures.Length; i++)
		{
			this.textures[i].mipMapBias = this.bias;
		}
	}
}
