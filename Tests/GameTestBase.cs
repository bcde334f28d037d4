using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What the game's test classes share: each test its own data folder (HRD_DATA_PATH), the host's scenes, an empty world
// before and after it, and the ways a test launches and drives the game.
public abstract class GameTestBase : IDisposable
{
	/// <summary>
	/// A new GUID per instance gives each test a folder no other test uses.
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "hrd-tests-" + Guid.NewGuid().ToString("N"));
	private readonly string previousPath = Environment.GetEnvironmentVariable("HRD_DATA_PATH");

	protected GameTestBase()
	{
		// Clear runs before the path is switched, so objects left by earlier tests go while their
		// own path is still set.
		Clear();
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", dataPath);
		Scenes.Register();
	}

	public virtual void Dispose()
	{
		// Tests may change the time scale, and the next test must start at normal speed.
		Time.timeScale = 1f;
		Clear();
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", previousPath);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	// An empty world: what earlier tests left, kept through scene loads too, goes.
	protected static void Clear()
	{
		SceneManager.RegisterScene("TestsEmpty", () => { });
		// A Single build of the empty scene unloads scene content. The loop then destroys roots
		// that outlive scene loads.
		SceneManager.Build("TestsEmpty", LoadSceneMode.Single);
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (root != null && root.parent == null) UnityEngine.Object.DestroyImmediate(root.gameObject);
	}

	// The scene built alone, then frames until it is ready (at the most the given frames).
	protected static void Load(string scene, Func<bool> ready, int frames = 600)
	{
		SceneManager.Build(scene, LoadSceneMode.Single);
		// The test comes before each frame, and after the limit it returns whether ready or not,
		// so callers assert.
		for (int i = 0; i < frames && !ready(); i++)
			PlayerLoop.RunFrame();
	}

	// A launch as the player makes it: the splash, the device check, the master scene and the front end.
	protected static void Launch()
	{
		Clear();
		Load("Loader", () => ScreenManager.GetLoadedScreen("MainMenu") != null);
		PlayerLoop.RunFor(1f);
	}

	// A launch of a save past the onboarding (with what the setup gives it), as a returning player makes it.
	protected static void LaunchPastOnboarding(Action<ObjectPersistence.User> setup = null)
	{
		Launch();
		// The stage is saved, and the second launch reads it from disk.
		DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;
		setup?.Invoke(DatabaseManager.ActiveUser);
		DatabaseManager.UserDb.SaveList();
		Launch();
	}

	protected static T Live<T>() where T : Component
	{
		// If several are active, the last in the returned array is used.
		return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy);
	}

	protected static void Press<T>(string method) where T : Component
	{
		Assert.True(Buttons.Press(Live<T>(), method), typeof(T).Name + "." + method);
		PlayerLoop.RunFor(0.5f);
	}

	protected static void RunUntil(Func<bool> done, float seconds)
	{
		// Time is counted in FrameStep steps of the loop, not in wall time.
		for (float t = 0f; t < seconds && !done(); t += PlayerLoop.FrameStep)
			PlayerLoop.RunFrame();
	}
}
