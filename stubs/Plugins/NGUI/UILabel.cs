// Stand-in for NGUI: UILabel (text, colour, size, effects), NGUIText (measures printed text from the font size), UIFont, BMFont and BMGlyph; draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] UIFont mFont;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount;
	[SerializeField] int mSpacingX;
	[SerializeField] int mSpacingY;
	[SerializeField] bool mEncoding = true;

	public string text
	{
		get { UpdateNGUIText(); return mText; }
		set
		{
			mText = value ?? "";
			UpdateNGUIText();
			if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
			{
				Vector2 s = NGUIText.CalculatePrintedSize(mText);
				if (mOverflow == Overflow.ResizeFreely) width = Mathf.CeilToInt(s.x);
				height = Mathf.CeilToInt(s.y);
			}
		}
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Max(value, 1); } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }
	public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
	public int spacingX { get { return mSpacingX; } set { mSpacingX = value; } }
	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }
	public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
	public int lineWidth { get { return width; } set { width = value; } }
	public int lineHeight { get { return height; } set { height = value; } }
	public Vector2 printedSize { get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(mText); } }
	public Vector2 relativeSize { get { return printedSize; } }
	public override Material material { get { return mFont != null ? mFont.material : base.material; } set { base.material = value; } }

	public void UpdateNGUIText()
	{
		NGUIText.bitmapFont = mFont;
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.encoding = mEncoding;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely)
		{
			Vector2 s = printedSize;
			width = Mathf.CeilToInt(s.x);
			height = Mathf.CeilToInt(s.y);
		}
	}
}

public static class NGUIText
{
	public static UIFont bitmapFont;
	public static int fontSize = 16;
	public static int spacingX;
	public static int spacingY;
	public static bool encoding = true;

	static readonly Regex Symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	public static string StripSymbols(string text) { return text == null ? null : Symbols.Replace(text, ""); }

	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = StripSymbols(text);
		string[] lines = text.Split('\n');
		float advance = fontSize * 0.5f + spacingX, w = 0f;
		foreach (string l in lines) w = Mathf.Max(w, l.Length * advance - spacingX);
		return new Vector2(Mathf.Max(w, 0f), lines.Length * fontSize + (lines.Length - 1) * spacingY);
	}
}

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] BMFont mFont = new BMFont();

	public BMFont bmFont { get { return mFont; } set { mFont = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
	public Texture2D texture { get { return mMat != null ? mMat.mainTexture as Texture2D : null; } }
	public int defaultSize { get { return mFont.charSize; } }
}

[System.Serializable]
public class BMFont
{
	public int charSize = 16;
	public int baseOffset;
	public int texWidth;
	public int texHeight;
	public List<BMGlyph> glyphs = new List<BMGlyph>();

	public bool isValid { get { return glyphs.Count > 0; } }

	public BMGlyph GetGlyph(int index) { return GetGlyph(index, false); }

	public BMGlyph GetGlyph(int index, bool createIfMissing)
	{
		BMGlyph g = glyphs.Find(x => x.index == index);
		if (g == null && createIfMissing) glyphs.Add(g = new BMGlyph { index = index });
		return g;
	}
}

[System.Serializable]
public class BMGlyph
{
	public int index;
	public int x;
	public int y;
	public int width;
	public int height;
	public int offsetX;
	public int offsetY;
	public int advance;
}
