using UnityEngine;

/// <summary>
/// A png image that can be added to a project as a binary asset.
/// </summary>
public class PngTexture : ScriptableObject
{
	[HideInInspector]
	public byte[] Data;

	public virtual Texture CreateTexture(bool mipmap = false, bool linear = false, bool returnRenderTexture = true)
	{
		TextureFormat alphaFormat = TextureFormat.PVRTC_RGBA4;
		alphaFormat = TextureFormat.RGBAHalf;
		Texture2D texture = new Texture2D(1, 1, alphaFormat, mipmap, linear);
		// LoadImage resizes the 1x1 placeholder texture to the decoded PNG's width and height.
		texture.LoadImage(Data);
		return texture;
	}
}
