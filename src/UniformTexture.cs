/*
 * Builds a transparent texture the size of the base texture and stamps the digits of number,
 * centred, at each NumberPosition. Each element of number indexes Digits.
 */
using UnityEngine;

public class UniformTexture : UniformBaseTexture
{
	public Texture2D[] Digits;

	public Texture2D CreateDecalTexture(int[] number, bool mipmap = false, bool linear = false, bool returnRenderTexture = false)
	{
		Texture baseTexture = CreateTexture(mipmap, linear, false);
		Texture2D decal = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.ARGB32, mipmap, linear);
		decal.SetPixels(new Color[decal.width * decal.height]);
		int numberWidth = 0;
		foreach (int digit in number)
		{
			numberWidth += Digits[digit].width;
		}
		foreach (NumberPosition position in NumberPositions)
		{
			// Centring example: glyphs 20 and 24 wide give numberWidth 44, so at X 100 drawing
			// starts at 78; each glyph is centred on Y by its own height.
			int x = position.X - numberWidth / 2;
			foreach (int digit in number)
			{
				Texture2D glyph = Digits[digit];
				int y = position.Y - glyph.height / 2;
				for (int gy = 0; gy < glyph.height; gy++)
				{
					for (int gx = 0; gx < glyph.width; gx++)
					{
						Color color = glyph.GetPixel(gx, gy);
						// Only pixels with alpha above zero are written, so a glyph's transparent
						// areas keep whatever is already in the decal.
						if (color.a > 0f)
						{
							decal.SetPixel(x + gx, y + gy, color);
						}
					}
				}
				x += glyph.width;
			}
		}
		decal.Apply();
		return decal;
	}
}
