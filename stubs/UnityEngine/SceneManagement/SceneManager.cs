// Stand-in for the Unity engine: scenes. The host registers a builder per scene name; loading a scene destroys
// what is not DontDestroyOnLoad (single mode), runs the builder, fills the scene references, then wakes the scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public partial struct Scene
	{
		private readonly string sceneName;

		internal Scene(string name) { sceneName = name; }

		public string name { get { return sceneName; } }
		/// <summary>
		/// Always builds the path under Assets/Scenes from the name, not from where a scene asset
		/// actually lies.
		/// </summary>
		public string path { get { return "Assets/Scenes/" + sceneName + ".unity"; } }
		public bool isLoaded { get { return SceneManager.loaded.Contains(sceneName); } }
		public int buildIndex { get { return SceneManager.builders.Keys.ToList().IndexOf(sceneName); } }
		public bool IsValid() { return sceneName != null; }

		public GameObject[] GetRootGameObjects()
		{
			string n = sceneName;
			return GameObject.all.Where(g => !g.destroyed && g.transform.parent == null && g.scene.name == n).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
		public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
		public override bool Equals(object o) { return o is Scene s && s.sceneName == sceneName; }
		public override int GetHashCode() { return (sceneName ?? "").GetHashCode(); }
	}

	public static partial class SceneManager
	{
		internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<string> loaded = new List<string>();
		internal static string buildingScene;
		private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> queue = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>The host's part (Unity's build settings): the builder that creates a scene's objects and components.</summary>
		public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

		public static int sceneCount { get { return loaded.Count; } }

		public static Scene GetActiveScene() { return new Scene(loaded.Count > 0 ? loaded[0] : ""); }

		public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

		/// <summary>
		/// Gives a valid Scene for any name, loaded or not. Unity gives an invalid Scene when no
		/// loaded scene has that name.
		/// </summary>
		public static Scene GetSceneByName(string name) { return new Scene(name); }

		public static bool SetActiveScene(Scene scene)
		{
			if (!loaded.Remove(scene.name)) return false;
			loaded.Insert(0, scene.name);
			return true;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(sceneName, mode); }

		public static void LoadScene(int sceneBuildIndex) { LoadScene(builders.Keys.ElementAt(sceneBuildIndex)); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Request(sceneName, mode); }

		private static AsyncOperation Request(string sceneName, LoadSceneMode mode)
		{
			if (!builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			// Every accepted load request writes a log line. Unity logs nothing when a scene loads
			// normally.
			Debug.Log("Loading scene '" + sceneName + "' (" + mode + ")");
			var op = new AsyncOperation();
			queue.Add((sceneName, mode, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			foreach (GameObject go in GameObject.all.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.persistent && go.sceneName == sceneName) Object.Destroy(go);
			loaded.Remove(sceneName);
			op.Complete();
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

		internal static void ProcessLoads()
		{
			foreach (var request in queue.ToArray())
			{
				if (!request.op.allowSceneActivation) { request.op.progressValue = 0.9f; continue; }
				queue.Remove(request);
				Build(request.name, request.mode);
				request.op.Complete();
			}
		}

		/// <summary>Builds a registered scene now (the host's first scene, and each load).</summary>
		public static void Build(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObject.all.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.persistent) Object.DestroyImmediate(go);
				loaded.Clear();
			}
			loaded.Remove(name);
			loaded.Add(name);
			Time.levelLoadTime = Time.time;
			var pending = new List<Component>();
			PlayerLoop.pendingAwake = pending;
			buildingScene = name;
			try
			{
				builders[name]();
				var work = new List<Component>(pending);
				Serializer.FillReferences(work, t => FindInScene(name, t));
			}
			finally
			{
				buildingScene = null;
				PlayerLoop.pendingAwake = null;
			}
			PlayerLoop.WakeAll(pending.ToList());
			sceneLoaded?.Invoke(new Scene(name), mode);
		}

		private static Component FindInScene(string scene, Type type)
		{
			foreach (GameObject go in GameObject.all)
				if (!go.destroyed && (go.sceneName == scene || go.persistent || go.transform.root.gameObject.persistent))
				{
					Component c = go.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}
	}
}
