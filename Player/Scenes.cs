// The host's scenes (Unity's build settings): each builder creates the scene's objects with the game's real components.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public static void Register()
	{
		SceneManager.RegisterScene("Loader", () => new GameObject("Loader").AddComponent<Loader>());
	}
}
