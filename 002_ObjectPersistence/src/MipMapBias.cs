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
		Texture[] array = this.textures;
		for (int i = 0; i < array.Length; i++)
		{
			Texture texture = array[i];
			texture.mipMapBias = this.bias;
		}
	}

	private void Update()
	{
		Texture[] array = this.textures;
		for (int i = 0; i < array.Length; i++)
		{
			Texture texture = array[i];
			texture.mipMapBias = this.bias;
		}
	}
}
