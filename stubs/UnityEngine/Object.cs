// Stand-in for the Unity engine: the base of every engine object (names, find, copy, destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

	public partial class Object
	{
		private string objectName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// IDs here come from the runtime's identity hash, which two live objects can share;
		/// Unity's instance IDs are unique among loaded objects.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return GetInstanceID(); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			if (t > 0f) PlayerLoop.After(t, () => Destroy(obj));
			else PlayerLoop.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!obj) return;
			if (obj is GameObject go) go.DestroyNow();
			else if (obj is Component c) c.DestroyNow();
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			if (!typeof(Object).IsAssignableFrom(type)) return found.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object copy = Copy(original, parent, true, t => { t.position = position; t.rotation = rotation; });
			return copy;
		}

		public static Object Instantiate(Object original) { return Copy(original, null, true, null); }

		public static Object Instantiate(Object original, Transform parent) { return Copy(original, parent, false, null); }

		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			return Copy(original, parent, worldPositionStays, null);
		}

		private static Object Copy(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Objects that are neither game objects nor components are copied member by member
				// here, so reference fields such as arrays, lists and dictionaries point at the
				// original's instances; Unity's copy duplicates the object's serialized data.
				Object clone = (Object)original.MemberwiseClone();
				clone.name = original.name + "(Clone)";
				return clone;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = source.CloneTree(map, null);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, (Component)pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			place?.Invoke(root.transform);
			PlayerLoop.Activate(root);
			return original is GameObject ? root : (Object)map[original];
		}
	}
}
