// Stand-in for iTween: MoveTo/ScaleTo/ValueTo/ShakePosition act over game time as a component on the target and send their callbacks; FadeTo keeps its timing and callbacks and draws nothing.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only seven of iTween's ease types exist here. An easetype string naming any other falls back
	/// to easeOutExpo when the tween is launched.
	/// </summary>
	public enum EaseType { easeOutQuad, easeInOutQuad, easeOutCubic, easeInExpo, easeOutExpo, linear, easeOutBack }
	public enum LoopType { none, loop, pingPong }

	string type;
	Hashtable args;
	float delay, time, elapsed, percentage;
	bool running, reverse, disposed, local, realTime;
	EaseType ease;
	LoopType loop;
	Vector3 from, to;
	Vector3[] path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			object v = args[i + 1];
			h[args[i]] = v is int ? (float)(int)v : v is double ? (float)(double)v : v;
		}
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, "fade", args); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, "shake", args); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	static void Launch(GameObject target, string type, Hashtable args)
	{
		if (target == null || args == null) return;
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = args;
		t.delay = Get(args, "delay", 0f);
		// Only time sets the length of a tween. iTween's speed argument, which derives the time
		// from the distance, is never read here.
		t.time = Get(args, "time", 1f);
		t.ease = Parse(args["easetype"], EaseType.easeOutExpo);
		t.loop = Parse(args["looptype"], LoopType.none);
		t.local = Get(args, "islocal", false);
		t.realTime = Get(args, "ignoretimescale", false);
	}

	static T Get<T>(Hashtable args, string key, T def) { return args[key] is T ? (T)args[key] : def; }
	static T Parse<T>(object v, T def) where T : struct
	{
		T e;
		return v is T ? (T)v : v is string && Enum.TryParse((string)v, true, out e) ? e : def;
	}

	void Update()
	{
		if (disposed || type == null) return;
		float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!running)
		{
			if ((delay -= dt) > 0f) return;
			TweenStart();
			if (disposed) return;
			dt = 0f;
		}
		elapsed += dt;
		percentage = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(reverse ? 1f - percentage : percentage);
		CallBack("onupdate");
		if (percentage >= 1f) TweenComplete();
	}

	void TweenStart()
	{
		running = true;
		foreach (iTween t in GetComponents<iTween>())
			if (t != this && t.running && !t.disposed && t.type == type && type != "value") { if (Same(t.args)) { Dispose(); return; } t.Dispose(); }
		CallBack("onstart");
		Transform tr = transform;
		Vector3 pos = local ? tr.localPosition : tr.position;
		switch (type)
		{
			// Only position, path, movetopath, islocal and the x, y and z axes shape a move.
			// iTween's orienttopath, looktarget and lookahead arguments are ignored here, so the
			// object never turns.
			case "move":
				if (args["path"] is Vector3[]) { BuildPath(pos, (Vector3[])args["path"]); break; }
				from = pos;
				to = args["position"] is Transform ? (local ? ((Transform)args["position"]).localPosition : ((Transform)args["position"]).position) : Get(args, "position", pos);
				to = Axes(to);
				break;
			case "scale":
				from = tr.localScale;
				to = Axes(args["scale"] is Transform ? ((Transform)args["scale"]).localScale : Get(args, "scale", from));
				break;
			case "shake":
				from = pos;
				to = Axes(Get(args, "amount", Vector3.zero));
				break;
			case "value":
				// Only float from and to values are tweened. A Vector2, Vector3, Color or Rect,
				// which iTween's ValueTo also accepts, counts as 0 here.
				from = new Vector3(Get(args, "from", 0f), 0f, 0f);
				to = new Vector3(Get(args, "to", 0f), 0f, 0f);
				break;
		}
	}

	Vector3 Axes(Vector3 v)
	{
		if (args.ContainsKey("x")) v.x = Get(args, "x", v.x);
		if (args.ContainsKey("y")) v.y = Get(args, "y", v.y);
		if (args.ContainsKey("z")) v.z = Get(args, "z", v.z);
		return v;
	}

	bool Same(Hashtable other)
	{
		if (other.Count != args.Count) return false;
		foreach (DictionaryEntry e in args)
			if (!other.ContainsKey(e.Key) || !Equals(other[e.Key], e.Value)) return false;
		return true;
	}

	void BuildPath(Vector3 pos, Vector3[] nodes)
	{
		bool plotStart = nodes.Length > 0 && pos != nodes[0] && Get(args, "movetopath", true);
		int n = nodes.Length + (plotStart ? 1 : 0);
		path = new Vector3[n + 2];
		if (plotStart) path[1] = pos;
		Array.Copy(nodes, 0, path, plotStart ? 2 : 1, nodes.Length);
		path[0] = path[1] + (path[1] - path[2]);
		path[n + 1] = path[n] + (path[n] - path[n - 1]);
	}

	Vector3 PathPoint(float t)
	{
		int sections = path.Length - 3;
		int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - cur;
		Vector3 a = path[cur], b = path[cur + 1], c = path[cur + 2], d = path[cur + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	void Apply(float p)
	{
		float e = p >= 1f ? 1f : Ease(ease, p);
		Transform tr = transform;
		switch (type)
		{
			case "move":
				Vector3 v = path != null ? PathPoint(e) : from + (to - from) * e;
				if (local) tr.localPosition = v; else tr.position = v;
				break;
			case "scale":
				tr.localScale = from + (to - from) * e;
				break;
			case "shake":
				float k = 1f - p;
				Vector3 s = from + new Vector3(UnityEngine.Random.Range(-to.x * k, to.x * k), UnityEngine.Random.Range(-to.y * k, to.y * k), UnityEngine.Random.Range(-to.z * k, to.z * k));
				if (local) tr.localPosition = s; else tr.position = s;
				break;
			case "value":
				args["onupdateparams"] = from.x + (to.x - from.x) * e;
				break;
		}
	}

	static float Ease(EaseType t, float v)
	{
		switch (t)
		{
			case EaseType.linear: return v;
			case EaseType.easeOutQuad: return -v * (v - 2f);
			case EaseType.easeInOutQuad: v *= 2f; return v < 1f ? 0.5f * v * v : -0.5f * ((v - 1f) * (v - 3f) - 1f);
			case EaseType.easeOutCubic: v -= 1f; return v * v * v + 1f;
			case EaseType.easeInExpo: return Mathf.Pow(2f, 10f * (v - 1f));
			case EaseType.easeOutBack: v -= 1f; return v * v * (2.70158f * v + 1.70158f) + 1f;
			default: return -Mathf.Pow(2f, -10f * v) + 1f;
		}
	}

	void TweenComplete()
	{
		if (loop == LoopType.none) Dispose();
		else { elapsed = 0f; if (loop == LoopType.pingPong) reverse = !reverse; }
		CallBack("oncomplete");
	}

	void CallBack(string name)
	{
		object method = args[name];
		if (method == null) return;
		if (!(method is string)) { Debug.LogError("iTween Error: Callback method references must be passed as a String!"); Dispose(); return; }
		GameObject target = args[name + "target"] as GameObject ?? gameObject;
		if (target == null) return;
		object param = args[name + "params"];
		if (param != null) target.SendMessage((string)method, param, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage((string)method, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		if (disposed) return;
		disposed = true;
		Destroy(this);
	}
}
