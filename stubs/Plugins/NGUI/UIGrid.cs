// Stand-in for NGUI: UIGrid (children in cells) and UITable (children by their widget bounds), laying out their active children on Reposition.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public OnReposition onReposition;

	[System.NonSerialized] bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	void Start() { Reposition(); enabled = false; }

	void Update() { if (mReposition) Reposition(); enabled = false; }

	/// <summary>
	/// Children go in transform order with no sorting and no pivot offset, and onReposition fires
	/// at once; NGUI's UIGrid can also sort and pivot its cells.
	/// </summary>
	public void Reposition()
	{
		mReposition = false;
		int x = 0, y = 0;
		foreach (Transform t in NGUITools.GetChildList(transform, hideInactive))
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (onReposition != null) onReposition();
	}
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public OnReposition onReposition;

	[System.NonSerialized] bool mReposition;

	public bool repositionNow { get { return mReposition; } set { if (value) { mReposition = true; enabled = true; } } }

	void Start() { Reposition(); enabled = false; }

	void Update() { if (mReposition) Reposition(); enabled = false; }

	/// <summary>
	/// Children go in transform order and are placed by their own bounds from the top-left corner,
	/// with none of NGUI's sorting or cell alignment.
	/// </summary>
	public void Reposition()
	{
		mReposition = false;
		List<Transform> children = NGUITools.GetChildList(transform, hideInactive);
		int n = children.Count, cols = columns > 0 ? columns : Mathf.Max(n, 1);
		Bounds[] b = new Bounds[n];
		float[] colW = new float[cols], rowH = new float[(n + cols - 1) / cols];
		for (int i = 0; i < n; ++i)
		{
			b[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], b[i].size.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b[i].size.y);
		}
		for (int i = 0; i < n; ++i)
		{
			float x = padding.x, y = padding.y;
			for (int c = 0; c < i % cols; ++c) x += colW[c] + padding.x * 2f;
			for (int r = 0; r < i / cols; ++r) y += rowH[r] + padding.y * 2f;
			Vector3 p = children[i].localPosition;
			p.x = x - b[i].min.x;
			p.y = direction == Direction.Down ? -y - b[i].max.y : y - b[i].min.y;
			children[i].localPosition = p;
		}
		if (onReposition != null) onReposition();
	}
}
