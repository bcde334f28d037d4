// Stand-in for the Unity engine: what Unity's serializer does to script fields - defaults for new components,
// copies for Instantiate, and the references an empty scene would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		private static bool IsStandIn(Type t) { string a = t.Assembly.GetName().Name; return a == "UnityEngine" || a == "Plugins"; }

		/// <summary>The fields Unity would serialize; for the stand-ins' own types, every field they hold.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField)) || IsStandIn(t)))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		private static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>A new component's serialized strings, arrays, lists and plain serializable classes are empty, not null.</summary>
		internal static void ResetFields(object target, int depth = 0)
		{
			if (depth > 5 || IsStandIn(target.GetType()) && depth == 0 && !(target is MonoBehaviour)) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (f.GetValue(target) != null || IsStandIn(f.DeclaringType)) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
				else if (IsPlainSerializable(t)) { value = Activator.CreateInstance(t); ResetFields(value, depth + 1); }
				if (value != null) f.SetValue(target, value);
			}
		}

		/// <summary>Copies the serialized fields of one component into its clone, pointing references inside the copied tree at the copies.</summary>
		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		private static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (depth > 6) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (IsPlainSerializable(t))
			{
				object copy = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}

		/// <summary>Fills each null scene reference of the game's scripts: the scene's object of that type, else a blank one under the script's object.</summary>
		internal static void FillReferences(List<Component> components, Func<Type, Component> findInScene)
		{
			// Unity fills no unassigned reference: a field left empty stays null in play. Here
			// each null GameObject, component, texture or material field of a game script gets the
			// scene's object or a new one. Components created this way are appended to the list,
			// so this loop later fills their own references too.
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (c.destroyed || IsStandIn(c.GetType())) continue;
				foreach (FieldInfo f in Fields(c.GetType()))
				{
					Type t = f.FieldType;
					if (f.GetValue(c) is Object current && current) continue;
					object value = null;
					if (t == typeof(GameObject)) value = Child(c, f.Name);
					else if (typeof(Component).IsAssignableFrom(t))
					{
						Component found = findInScene(t);
						if (found == null && !t.IsAbstract)
						{
							GameObject child = Child(c, f.Name);
							if (t != typeof(Transform)) child.AddRequired(t);
							found = t == typeof(Transform) ? child.transform : child.AddComponentNow(t);
							if (!(found is Transform)) { ResetFields(found); components.Add(found); PlayerLoop.Added(found); }
						}
						value = found;
					}
					else if ((typeof(Texture).IsAssignableFrom(t) || t == typeof(Material)) && !t.IsAbstract)
					{
						var blank = (Object)Activator.CreateInstance(t, true);
						blank.name = f.Name;
						value = blank;
					}
					if (value != null) f.SetValue(c, value);
				}
			}
		}

		private static GameObject Child(Component c, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(c.transform, false);
			return go;
		}
	}
}
