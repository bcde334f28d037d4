// Stand-in for NGUI: UISprite, UITexture, UIAtlas with its UISpriteData, and UISpriteAnimation; they keep atlas, sprite and texture, and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	/// <summary>
	/// Width and height come from the sprite's size plus padding, without NGUI's scaling by the
	/// atlas pixelSize. A 30-pixel sprite with 2 pixels of padding on each side gives width 34
	/// whatever pixelSize is.
	/// </summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		width = sp.width + sp.paddingLeft + sp.paddingRight;
		height = sp.height + sp.paddingTop + sp.paddingBottom;
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public override Texture mainTexture { get { return mTexture != null ? mTexture : base.mainTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		width = tex.width;
		height = tex.height;
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] UIAtlas mReplacement;
	[SerializeField] float mPixelSize = 1f;

	public UIAtlas replacement { get { return mReplacement; } set { mReplacement = value == this ? null : value; } }
	public Material spriteMaterial { get { return mReplacement != null ? mReplacement.spriteMaterial : material; } set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; } }
	public List<UISpriteData> spriteList { get { return mReplacement != null ? mReplacement.spriteList : mSprites; } set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value; } }
	public float pixelSize { get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; } set { if (mReplacement != null) mReplacement.pixelSize = value; else mPixelSize = value; } }

	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		return string.IsNullOrEmpty(name) ? null : mSprites.Find(s => s.name == name);
	}

	public List<string> GetListOfSprites() { return spriteList.ConvertAll(s => s.name); }
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] float mDelta;
	[System.NonSerialized] int mIndex;
	[System.NonSerialized] bool mActive = true;
	[System.NonSerialized] List<string> mSpriteNames = new List<string>();

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive || mSpriteNames.Count < 2 || framesPerSecond <= 0) return;
		mDelta += Time.unscaledDeltaTime;
		float rate = 1f / framesPerSecond;
		// This loop steps as many frames as the elapsed time covers, so one long frame skips
		// sprites; NGUI's own Update advances at most one sprite per call.
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count) { mIndex = 0; mActive = loop; }
			if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
		}
	}

	public void RebuildSpriteList()
	{
		mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;
		foreach (string n in mSprite.atlas.GetListOfSprites()) if (n.StartsWith(namePrefix)) mSpriteNames.Add(n);
		mSpriteNames.Sort();
	}

	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[0];
	}
}
