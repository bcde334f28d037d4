// The host example: does Unity's part for the game - registers the scenes, loads the first one, runs frames,
// and reads the device's commands (tap, type, wait, look) from standard input until it ends.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		SceneManager.Build("Loader", LoadSceneMode.Single);
		PlayerLoop.RunFrame();
		var device = new Device(Console.Out);
		string line;
		while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			device.Run(line.Trim());
		}
		if (!PlayerLoop.QuitRequested) Application.Quit();
		return 0;
	}
}
