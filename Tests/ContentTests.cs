using System.Linq;
using UnityEngine;
using Xunit;

public class ContentTests
{
	// A uniform font: every capital 20x30 pixels on a 256x256 sheet, side by side.
	static UIFont BlockFont()
	{
		UIFont font = new GameObject("UniformFont").AddComponent<UIFont>();
		font.material = new Material(Shader.Find("Unlit/Transparent"));
		font.bmFont.texWidth = 256;
		font.bmFont.texHeight = 256;
		for (char c = 'A'; c <= 'Z'; c++)
		{
			BMGlyph glyph = font.bmFont.GetGlyph(c, true);
			glyph.x = (c - 'A') % 12 * 20;
			glyph.y = (c - 'A') / 12 * 30;
			glyph.width = 20;
			glyph.height = 30;
		}
		return font;
	}

	static Vector3[] LetterCenters(Component print, int letters)
	{
		Vector3[] v = print.transform.Find("Generated Mesh").GetComponent<MeshFilter>().mesh.vertices;
		Assert.Equal(letters * 4, v.Length);
		return Enumerable.Range(0, letters).Select(i => (v[i * 4] + v[i * 4 + 1] + v[i * 4 + 2] + v[i * 4 + 3]) / 4f).ToArray();
	}

	[Fact]
	public void JerseyNameArchesOverTheNumberCenteredOnTheBack()
	{
		LetterPrintArch name = new GameObject("PlayerName").AddComponent<LetterPrintArch>();
		name.SetFont(BlockFont());
		name.GenerateText("CALDWELL");

		Vector3[] centers = LetterCenters(name, 8);
		for (int i = 1; i < 8; i++)
		{
			Assert.True(centers[i].x > centers[i - 1].x, "letters run left to right");
		}
		Assert.Equal(-centers[0].x, centers[7].x, 3);
		Assert.Equal(centers[0].y, centers[7].y, 3);
		Assert.True(centers[3].y > centers[0].y + 0.05f, "the middle of the name rides higher than its ends");
	}
}
