// Stand-in for NGUI: UIRect, UIWidget (size, pivot, depth, colour, alpha, corners, bounds), UIPanel (alpha, clipping region) and UIDrawCall; draws nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public GameObject cachedGameObject { get { return gameObject; } }
	public abstract float alpha { get; set; }

	public UIRect parent { get { Transform p = transform.parent; return p != null ? NGUITools.FindInParents<UIRect>(p.gameObject) : null; } }

	public float finalAlpha { get { UIRect p = parent; return alpha * (p != null ? p.finalAlpha : 1f); } }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;
	[SerializeField] protected Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }
	public virtual Texture mainTexture { get { return mMat != null ? mMat.mainTexture : null; } set { } }
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
	/// <summary>
	/// Only alpha, enabled and active state count here; NGUI's widget is also treated as hidden
	/// when its panel's clipping puts it out of view.
	/// </summary>
	public bool isVisible { get { return finalAlpha > 0.001f && enabled && gameObject.activeInHierarchy; } }

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 o = pivotOffset;
			float x0 = -o.x * mWidth, y0 = -o.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public Vector3[] localCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new[] { new Vector3(d.x, d.y), new Vector3(d.x, d.w), new Vector3(d.z, d.w), new Vector3(d.z, d.y) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	public Bounds CalculateBounds() { return CalculateBounds(null); }

	public Bounds CalculateBounds(Transform relativeParent)
	{
		Vector3[] c = relativeParent == null ? localCorners : worldCorners;
		if (relativeParent != null) for (int i = 0; i < 4; ++i) c[i] = relativeParent.InverseTransformPoint(c[i]);
		Bounds b = new Bounds(c[0], Vector3.zero);
		for (int i = 1; i < 4; ++i) b.Encapsulate(c[i]);
		return b;
	}

	public virtual void MarkAsChanged() { }

	public virtual void MakePixelPerfect()
	{
		transform.localPosition = NGUIMath.Round(transform.localPosition);
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(s.x), Mathf.Sign(s.y), 1f);
	}
}

public class UIPanel : UIRect
{
	public enum Clipping { None, SoftClip, ConstrainButDontClip }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset;
	public Clipping clipping = Clipping.None;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }
	public float width { get { return clipping != Clipping.None ? mClipRange.z : Screen.width; } }
	public float height { get { return clipping != Clipping.None ? mClipRange.w : Screen.height; } }
	public Vector4 clipRange { get { return finalClipRegion; } set { mClipRange = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); } }

	public void Refresh() { }
	public void RebuildAllDrawCalls() { }
}

public class UIDrawCall : MonoBehaviour
{
	/// <summary>
	/// Does nothing here, whereas NGUI destroys the draw calls held on its inactive list.
	/// </summary>
	public static void ReleaseInactive() { }
}
