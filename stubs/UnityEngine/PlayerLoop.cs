// Stand-in for the Unity engine: the player loop that the host drives, a fixed time step a frame;
// script lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), Invoke and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static float FrameStep = 1f / 30f;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Component> pendingAwake;
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<Timer> timers = new List<Timer>();

		private class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due, repeat;
			public Action action;
		}

		/// <summary>Runs one frame: scene loads, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void RunFrame()
		{
			// Every frame advances game time by the same FrameStep, whereas Unity's frame time
			// follows real time. This frame also has no FixedUpdate or physics step, which Unity
			// runs.
			Time.Advance(FrameStep);
			SceneManager.ProcessLoads();
			RunStarts();
			foreach (MonoBehaviour b in Live()) if (b.started) Messages.Lifecycle(b, "Update");
			RunTimers();
			Coroutines.Resume(false);
			RunStarts();
			foreach (MonoBehaviour b in Live()) if (b.started) Messages.Lifecycle(b, "LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here. Unity can call it several times in a frame, once for
			// each GUI event such as layout and repaint.
			foreach (MonoBehaviour b in Live()) if (b.started) Messages.Lifecycle(b, "OnGUI");
			Coroutines.Resume(true);
			FlushDestroys();
			Input.EndFrame();
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void RunFor(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
			for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
		}

		private static MonoBehaviour[] Live() { return behaviours.Where(b => b.isActiveAndEnabled).ToArray(); }

		private static void RunStarts()
		{
			MonoBehaviour[] pending;
			while ((pending = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToArray()).Length > 0)
			{
				foreach (MonoBehaviour b in pending)
				{
					if (b.started || !b.isActiveAndEnabled) continue;
					b.started = true;
					if (Messages.Lifecycle(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
				}
			}
		}

		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			behaviours.Add(b);
			if (pendingAwake != null) pendingAwake.Add(b);
			else if (c.gameObject.activeInHierarchy) Wake(b);
		}

		private static void Wake(MonoBehaviour b)
		{
			if (b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Messages.Lifecycle(b, "Awake");
			}
			if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enableCalled = true;
				Messages.Lifecycle(b, "OnEnable");
			}
		}

		/// <summary>Wakes the scripts of a new object tree (Instantiate), or defers that while a scene is being built.</summary>
		internal static void Activate(GameObject root)
		{
			MonoBehaviour[] all = root.GetComponentsInChildren<MonoBehaviour>(true);
			foreach (MonoBehaviour b in all) behaviours.Add(b);
			if (pendingAwake != null) { pendingAwake.AddRange(all); return; }
			foreach (MonoBehaviour b in all) if (b.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void WakeAll(IEnumerable<Component> components)
		{
			foreach (Component c in components) if (c is MonoBehaviour b && b.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (b.gameObject.activeInHierarchy != nowActive) continue;
				if (nowActive) { if (pendingAwake != null) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); } else Wake(b); }
				else Disable(b);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour, bool value)
		{
			if (!(behaviour is MonoBehaviour b)) return;
			if (value) { if (pendingAwake == null) Wake(b); }
			else Disable(b);
		}

		private static void Disable(MonoBehaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Messages.Lifecycle(b, "OnDisable");
			if (!b.gameObject.activeInHierarchy) Coroutines.Stop(b, c => true);
		}

		internal static void Destroying(Component c, bool wasActive)
		{
			if (!(c is MonoBehaviour b)) return;
			if (b.awoken)
			{
				Disable(b);
				Messages.Lifecycle(b, "OnDestroy");
			}
			Coroutines.Stop(b, x => true);
			CancelInvoke(b, null);
			behaviours.Remove(b);
		}

		internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

		private static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) Object.DestroyImmediate(o);
			}
		}

		internal static void After(float seconds, Action action) { timers.Add(new Timer { due = Time.time + seconds, repeat = -1f, action = action }); }

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return timers.Any(t => t.owner == (object)owner && (method == null || t.method == method));
		}

		private static void RunTimers()
		{
			foreach (Timer t in timers.Where(t => t.due <= Time.time).ToArray())
			{
				if (!timers.Contains(t)) continue;
				if (t.repeat > 0f) t.due += t.repeat; else timers.Remove(t);
				if (t.action != null) t.action();
				else if (!t.owner.destroyed && t.owner.gameObject.activeInHierarchy) Messages.Call(t.owner, t.method, null, out bool _);
			}
		}

		internal static void Quit()
		{
			// Only OnApplicationQuit is sent, and the scripts stay alive. Unity, on quitting, also
			// goes on to disable and destroy the objects, which sends OnDisable and OnDestroy.
			foreach (MonoBehaviour b in behaviours.ToArray()) Messages.Lifecycle(b, "OnApplicationQuit");
			QuitRequested = true;
		}
	}

	public partial class Component
	{
		internal bool awoken, started, enableCalled;
	}
}
