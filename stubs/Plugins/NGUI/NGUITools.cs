// Stand-in for NGUI: NGUITools (object helpers on the engine's objects) and NGUIMath (pivots, widget bounds, springs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go) go.SetActive(state); }

	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (!go) return;
		for (int i = 0; i < go.transform.childCount; ++i) SetActive(go.transform.GetChild(i).gameObject, state);
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go == null || parent == null) return go;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	public static List<Transform> GetChildList(Transform parent, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static void Destroy(Object obj)
	{
		if (!obj) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		if (obj is GameObject) ((GameObject)obj).transform.SetParent(null);
		// NGUI destroys immediately when not in play mode; this stub always calls Object.Destroy.
		Object.Destroy(obj);
	}

	public static void BringForward(GameObject go)
	{
		if (!go) return;
		// For panels, this stub adds 1000 to their depths but does not renumber them afterwards,
		// whereas NGUI normalizes panel depths as it does widget depths.
		if (go.GetComponent<UIPanel>() != null)
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth += 1000;
		else
		{
			foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += 1000;
			int d = -1, last = int.MinValue;
			foreach (UIWidget w in Object.FindObjectsOfType<UIWidget>().OrderBy(x => x.depth))
			{
				if (w.depth != last) { last = w.depth; ++d; }
				w.depth = d;
			}
		}
	}

	public static void MakePixelPerfect(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) w.MakePixelPerfect();
		else if (t.GetComponent<UIAnchor>() == null)
		{
			t.localPosition = NGUIMath.Round(t.localPosition);
			t.localScale = NGUIMath.Round(t.localScale);
		}
		for (int i = 0; i < t.childCount; ++i) MakePixelPerfect(t.GetChild(i));
	}
}

public static class NGUIMath
{
	public static Vector3 Round(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }

	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		int i = (int)pv;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = relativeTo.InverseTransformPoint(c);
				if (any) b.Encapsulate(p); else { b = new Bounds(p, Vector3.zero); any = true; }
			}
		}
		return b;
	}

	public static float SpringLerp(float strength, float deltaTime)
	{
		int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
		return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}
}
