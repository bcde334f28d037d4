// The host's scenes (Unity's build settings): each parameterless static method of Scenes (one file per scene in this
// folder) builds the scene of its name, creating its objects with the game's real components.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public static void Register()
	{
		foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			if (m.GetParameters().Length == 0 && m.ReturnType == typeof(void))
				SceneManager.RegisterScene(m.Name, () => m.Invoke(null, null));
	}

	private static void Loader() { new GameObject("Loader").AddComponent<Loader>(); }
}
