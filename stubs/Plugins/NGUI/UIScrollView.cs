// Stand-in for NGUI: UIScrollView, UIDragScrollView, UICenterOnChild and SpringPanel, which move the scroll view's panel (position and clip offset) over game time.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	/// <summary>
	/// updateScrollbars is ignored here, whereas NGUI also refreshes the view's attached scrollbars
	/// when it is true.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Bounds b = bounds;
		if (p == null || b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x), oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		Vector3 rel = new Vector3(canMoveHorizontally ? clip.x - ox : 0f, canMoveVertically ? clip.y - oy : 0f, 0f);
		MoveRelative(rel);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>
	/// The stub moves the content at once by delta times scrollWheelFactor. For example, delta 2
	/// with the default 0.25 moves it 0.5 units, downward for a vertical view. NGUI instead adds
	/// the amount to a scroll momentum that moves the view over later frames.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || delta == 0f) return;
		float d = delta * scrollWheelFactor;
		MoveRelative(canMoveVertically ? new Vector3(0f, -d, 0f) : new Vector3(d, 0f, 0f));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		transform.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		if (!done) return;
		enabled = false;
		if (onFinished == null) return;
		current = this;
		onFinished();
		current = null;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;
	public OnCenterCallback onCenterStart;

	[System.NonSerialized] GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	public void Recenter()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null) return;
		Vector4 clip = p.finalClipRegion;
		Vector3 center = p.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f));
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float d = (t.position - center).sqrMagnitude;
			if (d < min) { min = d; closest = t; }
		}
		if (closest != null) CenterOn(sv, p, closest, center, false);
	}

	public void CenterOn(Transform target) { CenterOn(target, false); }

	public void CenterOn(Transform target, bool instant)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel p = sv != null ? sv.panel : null;
		if (p == null) return;
		Vector4 clip = p.finalClipRegion;
		CenterOn(sv, p, target, p.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)), instant);
	}

	void CenterOn(UIScrollView sv, UIPanel p, Transform target, Vector3 panelCenter, bool instant)
	{
		mCenteredObject = target != null ? target.gameObject : null;
		if (target == null) return;
		if (onCenterStart != null) onCenterStart(mCenteredObject);
		Transform pt = p.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(panelCenter);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		SpringPanel.Begin(p.gameObject, pt.localPosition - offset, instant ? 1000f : springStrength).onFinished = onFinished;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
