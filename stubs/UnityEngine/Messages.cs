// Stand-in for the Unity engine: calls script messages by name (lifecycle, SendMessage, Invoke), logging what they throw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		private static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return cache[(type, name)] = list.ToArray();
		}

		/// <summary>Calls a lifecycle message that takes no argument; returns what it returned.</summary>
		internal static object Lifecycle(MonoBehaviour b, string name)
		{
			foreach (MethodInfo m in Find(b.GetType(), name))
				if (m.GetParameters().Length == 0) return Invoke(b, m, null);
			return null;
		}

		internal static object Call(MonoBehaviour b, string name, object value, out bool found)
		{
			MethodInfo[] methods = Find(b.GetType(), name);
			found = methods.Length > 0;
			MethodInfo pick = Array.Find(methods, m => m.GetParameters().Length == (value == null ? 0 : 1) && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? Array.Find(methods, m => m.GetParameters().Length == 1 && value == null && !m.GetParameters()[0].ParameterType.IsValueType)
				?? Array.Find(methods, m => m.GetParameters().Length == 0);
			if (pick == null) { found = false; return null; }
			return Invoke(b, pick, pick.GetParameters().Length == 1 ? new[] { value } : null);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				object result = Call(b, name, value, out bool found);
				if (result is System.Collections.IEnumerator routine && b.isActiveAndEnabled) b.StartCoroutine(routine);
				any |= found;
			}
			return any;
		}

		private static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
	}
}
