// The host's link to the game's UI: which button a tap presses, where typed text goes, and what `look` shows.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Buttons
{
	/// <summary>Presses the button wired to that handler; false when the scene wires none.</summary>
	public static bool Press(Component handlerOwner, string method)
	{
		return Press(method, c => c == handlerOwner);
	}

	/// <summary>Presses the newest active button wired to that handler of a component of that class; false when there is none.</summary>
	public static bool Press(string className, string method)
	{
		return Press(method, c => c.GetType().Name == className, true);
	}

	private static bool Press(string method, System.Func<Component, bool> owner, bool newest = false)
	{
		foreach (UIButton button in newest ? Live<UIButton>().Reverse() : Live<UIButton>())
			if (button.onClick.Exists(d => d != null && d.target != null && owner(d.target) && d.methodName == method))
				return Click(button.gameObject);
		foreach (UIButtonMessage message in newest ? Live<UIButtonMessage>().Reverse() : Live<UIButtonMessage>())
			if (message.functionName == method && (message.target != null ? message.target : message.gameObject).GetComponents<Component>().Any(owner))
				return Click(message.gameObject);
		return false;
	}

	private static bool Click(GameObject button)
	{
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>The active object at that path (as GameObject.Find reads it); `path#n` is the n-th of them (from 1), in the order `look` lists them.</summary>
	public static GameObject Find(string path)
	{
		int hash = path.LastIndexOf('#'), n;
		if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) return GameObject.Find(path);
		string tail = path.Substring(0, hash);
		return Live<Transform>().Where(t => tail.StartsWith("/") ? "/" + Path(t) == tail : ("/" + Path(t)).EndsWith("/" + tail))
			.Select(t => t.gameObject).ElementAtOrDefault(n - 1);
	}

	/// <summary>A touch on the object at that path (see Find): it gets OnClick; false when there is none.</summary>
	public static bool Touch(string path)
	{
		GameObject go = Find(path);
		if (go == null) return false;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Types the text into that input (onChange), then submits it (onSubmit).</summary>
	public static bool Type(Component input, string text)
	{
		UIInput field = input as UIInput;
		if (field == null) return false;
		field.value = text;
		field.Submit();
		return true;
	}

	/// <summary>The current screen, the persistent screens, the open popups, the player model shown, the switches' knobs, then the path and text of each active label.</summary>
	public static IEnumerable<string> Look()
	{
		if (ScreenManager.Instance != null)
		{
			yield return "screen: " + ScreenManager.GetCurrentScreenName();
			string[] persistent = ScreenManager.Instance.persistentScreens.Where(n => ScreenManager.GetLoadedScreen(n) != null && ScreenManager.GetLoadedScreen(n).IsShowing).ToArray();
			if (persistent.Length > 0) yield return "persistent: " + string.Join(", ", persistent);
		}
		string[] popups = Live<MonoBehaviour>().Where(IsPopup).Select(p => p.GetType().Name).ToArray();
		if (popups.Length > 0) yield return "popups: " + string.Join(", ", popups);
		foreach (MonoBehaviour overlay in Live<MonoBehaviour>().Where(b => b.GetType().Name == "PlayerModelOverlay"))
			yield return "player model: " + overlay;
		foreach (Option option in Live<Option>())
			yield return Path(option.transform) + ": switch " + (option.m_button.transform.localPosition.x < 0f ? "ON" : "OFF");
		foreach (UILabel label in Live<UILabel>())
			if (label.isVisible && !string.IsNullOrEmpty(label.text))
				yield return Path(label.transform) + ": " + label.text.Replace("\n", " / ");
	}

	private static bool IsPopup(MonoBehaviour b)
	{
		return b is ModalPopup || b is LabelPopup || b is DownloadPopup || b.GetType().Name.EndsWith("Popup");
	}

	private static IEnumerable<T> Live<T>() where T : Component
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(c => c.gameObject.activeInHierarchy);
	}

	private static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
