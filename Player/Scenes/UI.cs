// The UI pieces the scene builders share: screens by class name (left out while the class is not in the build),
// child objects, labels, and buttons wired to their handler as the scene's UIButton onClick holds it.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	private static Component AddScreen(string name, string className)
	{
		Type type = typeof(ScreenBase).Assembly.GetType(className);
		if (type == null) return null;
		return new GameObject(name).AddComponent(type);
	}

	private static Component AddObject(string name, string className)
	{
		Type type = typeof(ScreenBase).Assembly.GetType(className);
		if (type == null || UnityEngine.Object.FindObjectOfType(type) != null) return null;
		return new GameObject(name).AddComponent(type);
	}

	private static GameObject Child(GameObject parent, string path)
	{
		GameObject go = parent;
		foreach (string name in path.Split('/'))
		{
			Transform found = go.transform.Find(name);
			if (found == null) { var child = new GameObject(name); child.transform.SetParent(go.transform, false); found = child.transform; }
			go = found.gameObject;
		}
		return go;
	}

	private static UILabel Label(GameObject parent, string path, string text)
	{
		UILabel label = Child(parent, path).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	private static UIButton Button(Component handler, string path, string method, string text)
	{
		GameObject go = Child(handler.gameObject, path);
		UIButton button = go.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, new EventDelegate((MonoBehaviour)handler, method));
		if (text != null) Label(go, "Label", text);
		return button;
	}

	/// <summary>A scene reference of a script (a serialized field), as the scene file holds it.</summary>
	private static T Set<T>(Component component, string field, T value)
	{
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		return value;
	}
}
