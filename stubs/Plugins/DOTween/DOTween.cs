// Stand-in for DOTween (DG.Tweening): tweens and sequences that move their values over game time, driven by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();
	/// <summary>
	/// The stub's Ease has only these members, while DOTween's Ease also has many others, such as
	/// OutCubic and OutBounce.
	/// </summary>
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }
	public enum LoopType { Restart, Yoyo }

	public abstract class Tween
	{
		internal object target;
		internal float delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool isRelative, playing = true, killed, touched;
		internal float lastT = float.NaN;
		internal TweenCallback onComplete;

		internal abstract float Duration { get; }
		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : Duration * loops; } }
		internal abstract void Seek(float t);
		// Puts the tween at time t (0..FullDuration) from its start, delay excluded.
		internal void Goto(float t) { touched = true; lastT = t; Seek(t); }

		internal void Kill(bool complete)
		{
			if (killed) return;
			if (complete && loops >= 0) { Goto(FullDuration); killed = true; onComplete?.Invoke(); }
			killed = true;
		}

		// Advances a root tween; returns false once it is over.
		internal bool Advance(float dt)
		{
			if (killed) return false;
			if (!playing) return true;
			elapsed += dt;
			if (elapsed < delay) return true;
			float t = Math.Min(elapsed - delay, FullDuration);
			try { Goto(t); }
			catch (Exception e) { Debug.LogWarning("DOTween: tween killed, its target failed: " + e.Message); killed = true; return false; }
			if (t < FullDuration) return true;
			killed = true;
			onComplete?.Invoke();
			return false;
		}

		internal float LoopFraction(float t, out int loop)
		{
			float d = Duration;
			if (d <= 0f) { loop = Math.Max(loops, 1) - 1; return loopType == LoopType.Yoyo && loop % 2 == 1 ? 0f : 1f; }
			loop = (int)(t / d);
			float p = t - loop * d;
			if (loops >= 0 && loop >= loops) { loop = loops - 1; p = d; }
			float f = p / d;
			return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - f : f;
		}
	}

	public abstract class Tweener : Tween
	{
		internal float duration;
		internal Ease ease = Ease.OutQuad;
		internal override float Duration { get { return duration; } }
		internal abstract void Startup();
		internal abstract void Apply(float f);
		internal abstract void SetFrom(bool relative);
		internal override void Seek(float t) { Startup(); int loop; Apply(EaseValue(ease, LoopFraction(t, out loop))); }

		internal static float EaseValue(Ease e, float t)
		{
			const float s = 1.70158f, s2 = s * 1.525f, hp = Mathf.PI / 2f;
			switch (e)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - Mathf.Cos(t * hp);
				case Ease.OutSine: return Mathf.Sin(t * hp);
				case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InBack: return t * t * ((s + 1f) * t - s);
				case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
				case Ease.InOutBack:
					t *= 2f;
					if (t < 1f) return 0.5f * (t * t * ((s2 + 1f) * t - s2));
					t -= 2f; return 0.5f * (t * t * ((s2 + 1f) * t + s2) + 2f);
				default: return -t * (t - 2f);
			}
		}
	}

	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> get; readonly DOSetter<T> set; readonly Func<T, T, float, T> lerp; readonly Func<T, T, T> add;
		T start, end; bool started;
		internal TweenerCore(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{ this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp; this.add = add; }
		internal override void Startup() { if (started) return; started = true; start = get(); if (isRelative) end = add(start, end); }
		internal override void Apply(float f) { set(lerp(start, end, f)); }
		internal override void SetFrom(bool relative)
		{
			started = true; start = get();
			T from = relative ? add(start, end) : end;
			end = start; start = from; set(start);
		}
	}

	public sealed class Sequence : Tween
	{
		internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
		internal readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
		internal float duration, last = -1f;
		internal override float Duration { get { return duration; } }

		internal Sequence Add(float at, Tween t)
		{
			if (t == null) return this;
			DOTween.active.Remove(t);
			items.Add(new KeyValuePair<float, Tween>(at, t));
			duration = Math.Max(duration, at + t.FullDuration);
			return this;
		}

		internal override void Seek(float t)
		{
			int loop; float d = duration;
			float local = LoopFraction(t, out loop) * d;
			foreach (var it in items.ToArray())
			{
				Tween c = it.Value; float lt = local - it.Key, full = c.FullDuration, ct = Mathf.Clamp(lt, 0f, full);
				if ((lt < 0f && !c.touched) || ct == c.lastT) continue;
				bool was = !(c.lastT >= full);
				c.Goto(ct);
				if (ct >= full && was) c.onComplete?.Invoke();
			}
			int from = d > 0f ? Math.Max(0, (int)(last / d)) : 0, to = d > 0f ? (int)(t / d) : 0;
			if (loops >= 0) to = Math.Min(to, loops - 1);
			for (int l = from; l <= to; l++)
				foreach (var cb in callbacks.ToArray()) { float a = l * d + cb.Key; if (a > last && a <= t) cb.Value(); }
			last = t;
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();
		static Runner runner;

		internal sealed class Runner : MonoBehaviour
		{
			void Update()
			{
				foreach (Tween t in active.ToArray())
					if (!t.Advance(Time.deltaTime)) active.Remove(t);
			}
		}

		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			active.Add(t);
			return t;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b));
		}

		internal static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target)
		{
			return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b) { target = target });
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in active.ToArray())
				if (t.target != null && t.target.Equals(targetOrId)) { t.Kill(complete); active.Remove(t); n++; }
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// On a Sequence the stub ignores the ease, while DOTween eases the whole sequence
		/// timeline.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { var tw = t as Tweener; if (tw != null) tw.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T From<T>(this T t) where T : Tweener { t.SetFrom(false); return t; }
		public static T From<T>(this T t, bool isRelative) where T : Tweener { t.SetFrom(isRelative); return t; }
		public static Sequence Append(this Sequence s, Tween t) { return s.Add(s.duration, t); }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.Add(atPosition, t); }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.callbacks.Add(new KeyValuePair<float, TweenCallback>(s.duration, callback));
			return s;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
		public static bool IsPlaying(this Tween t) { return !t.killed && t.playing; }
		public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); DOTween.active.Remove(t); }
	}

	public static class ShortcutExtensions
	{
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		static Tweener Axis(Transform tr, bool local, int axis, float endValue, float duration)
		{
			Tweener t = DOTween.To(() => (local ? tr.localPosition : tr.position)[axis], v =>
			{
				Vector3 p = local ? tr.localPosition : tr.position;
				p[axis] = v;
				if (local) tr.localPosition = p; else tr.position = p;
			}, endValue, duration);
			t.target = tr;
			return t;
		}

		/// <summary>
		/// The stub ignores snapping in these position shortcuts, while in DOTween true rounds the
		/// tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, false, 0, endValue, duration); }
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, true, 0, endValue, duration); }
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Axis(target, true, 1, endValue, duration); }
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration, target);
		}
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration, target);
		}
		public static Tweener DOScale(this Transform target, float endValue, float duration) { return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }
	}
}
