// Stand-in for the Unity engine: coroutines and the things they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class WaitForFixedUpdate : YieldInstruction { }

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed partial class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	public sealed partial class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed partial class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal int yieldFrame;
		internal float resumeAt;
		internal bool done;
		internal string methodName;
	}

	internal static class Coroutines
	{
		private static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in running.Where(c => c.owner == (object)owner && which(c)).ToArray()) { c.done = true; running.Remove(c); }
		}

		private static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); moved = false; c.stack.Clear(); }
				if (c.done) return;
				if (!moved)
				{
					if (c.stack.Count > 0) c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; running.Remove(c); }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				c.waitingOn = current;
				c.yieldFrame = Time.frameCount;
				if (current is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (w)
			{
				case WaitForSeconds _: return Time.time >= c.resumeAt;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction y: return !y.keepWaiting;
				// A WaitForFixedUpdate also lands in this default case and resumes on the next
				// frame, while Unity resumes it after the next physics step.
				default: return Time.frameCount > c.yieldFrame;
			}
		}

		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; running.Remove(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
		}
	}
}
