// Stand-in for NGUI: UILabel (text, colour, alpha, font size, effect colour), NGUIText (measures printed text from the font size), UIFont, BMFont and BMGlyph; draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] int mMaxLineCount;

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
	public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
	public int lineWidth { get { return width; } set { width = value; } }
	public Vector2 printedSize { get { UpdateNGUIText(); return NGUIText.CalculatePrintedSize(mText); } }
	public Vector2 relativeSize { get { return printedSize; } }

	public void UpdateNGUIText() { NGUIText.fontSize = mFontSize; }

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
	public static int fontSize = 16;

	static readonly Regex Symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	public static string StripSymbols(string text) { return text == null ? null : Symbols.Replace(text, ""); }

	/// <summary>
	/// The size here is an estimate: half the font size per character of the longest line, by the
	/// font size per line, after the markup is stripped. So "AB\nC" at size 16 gives 16 by 32. NGUI
	/// measures each glyph of the font instead.
	/// </summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = StripSymbols(text).Split('\n');
		int chars = 0;
		foreach (string l in lines) chars = Mathf.Max(chars, l.Length);
		return new Vector2(chars * fontSize * 0.5f, lines.Length * fontSize);
	}
}

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] BMFont mFont = new BMFont();

	public BMFont bmFont { get { return mFont; } set { mFont = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
}

[System.Serializable]
public class BMFont
{
	public int texWidth;
	public int texHeight;
	public List<BMGlyph> glyphs = new List<BMGlyph>();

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
}
