// The host's device and screen: one command a line.
//   tap Component.Method         presses an active button the scene wires to that handler (else says there is none)
//   tap path/to/object           touches that object: it gets OnClick (the path may hold spaces; path#n: the n-th so named)
//   type Component.field text    types text into that input
//   swing x y                    a finger touches the screen's middle, drags to (x, y) and lets go there, a frame each
//   drag path/to/object dx       a finger presses that object, drags it dx pixels across and lets go, a frame each
//   back                         presses the device's back key for a frame
//   wait seconds                 lets that much game time run
//   look                         prints what a person would see
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Device
{
	private readonly TextWriter output;

	public Device(TextWriter output) { this.output = output; }

	public void Run(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string command = parts[0], target = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : null;
		switch (command)
		{
			case "wait": PlayerLoop.RunFor(float.Parse(target, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "look": Look(); break;
			case "back": Input.Key(KeyCode.Escape); PlayerLoop.RunFrame(); break;
			case "tap": if (target.Contains("/") && rest != null) target += " " + rest; Tap(target); PlayerLoop.RunFrame(); break;
			case "type": Type(target, rest ?? ""); PlayerLoop.RunFrame(); break;
			case "drag": Drag(target, float.Parse(rest ?? "0", System.Globalization.CultureInfo.InvariantCulture)); break;
			case "swing": Swing(float.Parse(target, System.Globalization.CultureInfo.InvariantCulture), float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
			default: output.WriteLine("unknown command: " + command); break;
		}
	}

	/// <summary>Active instances of a component named so, most recently created last.</summary>
	public static List<Component> Find(string typeName)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Component)).Cast<Component>().Where(c => c.GetType().Name == typeName).ToList();
	}

	private void Tap(string target)
	{
		int dot = target.LastIndexOf('.');
		if (target.Contains("/") || dot < 0)
		{
			if (!Buttons.Touch(target)) output.WriteLine("nothing at " + target);
			return;
		}
		if (!Buttons.Press(target.Substring(0, dot), target.Substring(dot + 1))) output.WriteLine("no active button for " + target);
	}

	private void Type(string target, string text)
	{
		int dot = target.LastIndexOf('.');
		Component instance = dot < 0 ? null : Find(target.Substring(0, dot)).LastOrDefault();
		FieldInfo f = instance?.GetType().GetField(target.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (f == null || !(f.GetValue(instance) is Component input)) { output.WriteLine("no input " + target); return; }
		if (!Buttons.Type(input, text)) output.WriteLine(target + " is no input");
	}

	/// <summary>The messages a finger's drag sends the object it holds: pressed, dragged dx across, released.</summary>
	private void Drag(string path, float dx)
	{
		GameObject go = Buttons.Find(path);
		if (go == null) { output.WriteLine("nothing at " + path); return; }
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		PlayerLoop.RunFrame();
		go.SendMessage("OnDrag", new Vector2(dx, 0f), SendMessageOptions.DontRequireReceiver);
		PlayerLoop.RunFrame();
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		PlayerLoop.RunFrame();
	}

	/// <summary>A swing as the batter's finger makes it: down at the screen's middle, dragged to (x, y), lifted there.</summary>
	public static void Swing(float x, float y)
	{
		var aim = new Vector2(x, y);
		Input.Finger(0, new Vector2(Screen.width / 2f, Screen.height / 2f), TouchPhase.Began);
		PlayerLoop.RunFrame();
		Input.Finger(0, aim, TouchPhase.Moved);
		PlayerLoop.RunFrame();
		Input.Finger(0, aim, TouchPhase.Ended);
		PlayerLoop.RunFrame();
	}

	private void Look()
	{
		output.WriteLine("scenes: " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
		foreach (string drawn in GUI.Drawn) output.WriteLine("  gui " + drawn);
		foreach (string shown in Buttons.Look()) output.WriteLine("  " + shown);
	}
}
