/*
 * Tracks every ScreenBase in the loaded scenes in a static registry keyed by name, and switches
 * the current screen by calling TransitionOut on it and TransitionIn on the next. Awake resets the
 * shared state and registers the screens in its own scene. The sceneLoaded hook registers each
 * later scene, and Start loads the front-end group before handing off to the splash content or the
 * default screen. A blocking show resumes only when ScreenHidden reports the old screen out, so
 * screens must call it when their out-transition ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenManager : MonoBehaviour
{
	public enum LoadMode
	{
		Additive,
		Replace
	}

	public const string FrontEndScreenGroup = "FrontEndScreenGroup";

	/// <summary>
	/// Set by Awake and cleared by OnDestroy; the static accessors that read it, such as Background
	/// and LoadingScreenContent, need a live manager.
	/// </summary>
	private static ScreenManager instance;
	/// <summary>
	/// Keyed by GameObject name, so of two screens with one name only the last registered is kept;
	/// an entry whose object is destroyed reads as missing in GetLoadedScreen.
	/// </summary>
	private static readonly Dictionary<string, ScreenBase> screens = new Dictionary<string, ScreenBase>();
	private static readonly List<string> persistentShowing = new List<string>();
	private static readonly List<string> loadedGroups = new List<string>();
	private static string currentScreen = string.Empty;
	private static string previousScreen = string.Empty;
	private static ScreenBase waitingToShow;
	private static ScreenBase waitingFor;

	public Camera CommonCamera;
	public bool BlockInput;
	public bool isLoadingForTheFirstTime = true;
	public string defaultScreen = "MainMenu";
	public string[] persistentScreens = { "NavBar", "LeftDropDown", "CurrencyStore", "PopupDraggableContent", "ModalTutorials", "BottomNav" };
	public string[] barScreens = { "NavBar", "BottomNav" };

	[SerializeField] private Background background;

	/// <summary>The scene's splash content, told ReadyToAdvance once the front end is loaded; none: the default screen shows.</summary>
	public GameObject SplashScreen { get; set; }

	public GameObject LoadingScreenObject { get; set; }

	public static LoadingScreenContent LoadingScreenContent { get { return instance.LoadingScreenObject.GetComponent<LoadingScreenContent>(); } }

	public static ScreenManager Instance { get { return instance; } }

	public static Background Background { get { return instance.background; } }

	public static float ScreenDipWidth { get { return Screen.width / DipScale; } }

	public static float ScreenDipHeight { get { return Screen.height / DipScale; } }

	/// <summary>
	/// Density-independent scale at 160 dpi: a 320 dpi screen gives 2, so 1080 pixels read as 540
	/// dips; an unknown dpi of 0 gives 1.
	/// </summary>
	private static float DipScale { get { return Screen.dpi > 0f ? Screen.dpi / 160f : 1f; } }

	/// <summary>True while a persistent screen other than the bars (NavBar, BottomNav) is over the current screen.</summary>
	public static bool IsPersistentScreenShowing
	{
		get { return persistentShowing.Exists(name => System.Array.IndexOf(instance.barScreens, name) < 0); }
	}

	private void Awake()
	{
		// The registries are static and outlive this object, so a new manager empties them before
		// it registers its own scene's screens.
		instance = this;
		screens.Clear();
		persistentShowing.Clear();
		loadedGroups.Clear();
		currentScreen = previousScreen = string.Empty;
		waitingToShow = waitingFor = null;
		SceneManager.sceneLoaded += OnSceneLoaded;
		AddScreens(gameObject.scene);
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		if (instance == this)
			instance = null;
	}

	private IEnumerator Start()
	{
		// Waiting for the group to load first lets OnSceneLoaded register its screens before the
		// default screen is looked up.
		yield return StartCoroutine(LoadScreenGroupAsync(FrontEndScreenGroup, LoadMode.Additive));
		if (SplashScreen != null && SplashScreen.activeInHierarchy)
			SplashScreen.SendMessage("ReadyToAdvance");
		else
			ShowScreen(defaultScreen, false);
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		AddScreens(scene);
	}

	private static void AddScreens(Scene scene)
	{
		// Inactive objects are included, so screens disabled in the scene still register;
		// registering a scene again just overwrites entries by name.
		foreach (GameObject root in scene.GetRootGameObjects())
			foreach (ScreenBase screen in root.GetComponentsInChildren<ScreenBase>(true))
				screens[screen.gameObject.name] = screen;
	}

	public static string GetCurrentScreenName()
	{
		return currentScreen;
	}

	public static string GetPreviousScreenName()
	{
		return previousScreen;
	}

	public static ScreenBase GetLoadedScreen(string name)
	{
		ScreenBase screen;
		if (name != null && screens.TryGetValue(name, out screen) && screen != null)
			return screen;
		return null;
	}

	public static T GetLoadedScreen<T>(string name) where T : Component
	{
		ScreenBase screen = GetLoadedScreen(name);
		return screen != null ? screen.GetComponent<T>() : null;
	}

	/// <summary>Transitions the current screen out and the named one in; blocking waits for the current one to be out first.</summary>
	public static void ShowScreen(string name)
	{
		ShowScreen(name, false);
	}

	public static void ShowScreen(string name, bool blocking)
	{
		ScreenBase next = GetLoadedScreen(name);
		if (next == null)
		{
			Debug.LogError("ScreenManager: no screen named " + name + " is loaded");
			return;
		}
		ScreenBase current = GetLoadedScreen(currentScreen);
		// Showing the current name again leaves previousScreen alone: with A current,
		// ShowScreen(A) keeps it, while ShowScreen(B) makes A previous and B current.
		if (name != currentScreen)
		{
			previousScreen = currentScreen;
			currentScreen = name;
		}
		// A newer call drops any pending blocked show, so the older target never comes in.
		waitingToShow = waitingFor = null;
		// If no screen is showing, or the named one is already current, next comes in at once with
		// no wait.
		if (current != null && current != next && current.IsShowing)
		{
			if (blocking)
			{
				waitingToShow = next;
				waitingFor = current;
				current.TransitionOut();
				return;
			}
			current.TransitionOut();
		}
		next.TransitionIn();
	}

	public static void ShowScreenPersistent(string name)
	{
		ScreenBase screen = GetLoadedScreen(name);
		if (screen == null)
		{
			Debug.LogError("ScreenManager: no screen named " + name + " is loaded");
			return;
		}
		if (!persistentShowing.Contains(name))
			persistentShowing.Add(name);
		screen.TransitionIn();
	}

	public static void HideScreenPersistent(string name)
	{
		ScreenBase screen = GetLoadedScreen(name);
		// A showing screen leaves the persistent list only when ScreenHidden reports it out;
		// otherwise the name is dropped now.
		if (screen != null && screen.IsShowing)
			screen.TransitionOut();
		else
			persistentShowing.Remove(name);
	}

	/// <summary>A screen finished transitioning out: it leaves the persistent ones, and a screen waiting for it comes in.</summary>
	public static void ScreenHidden(ScreenBase screen)
	{
		persistentShowing.Remove(screen.gameObject.name);
		if (screen != waitingFor || waitingToShow == null)
			return;
		ScreenBase next = waitingToShow;
		waitingToShow = waitingFor = null;
		next.TransitionIn();
	}

	/// <summary>Loads a screen group (a scene of screens) beside the loaded ones; Replace unloads the other groups first.</summary>
	public static IEnumerator LoadScreenGroupAsync(string group, LoadMode mode)
	{
		if (mode == LoadMode.Replace)
		{
			foreach (string loaded in loadedGroups.ToArray())
				if (loaded != group)
					yield return UnloadScreenGroup(loaded);
		}
		// An already loaded group is not reloaded, so Replace with a group that is loaded only
		// unloads the others.
		if (!loadedGroups.Contains(group))
		{
			AsyncOperation load = SceneManager.LoadSceneAsync(group, LoadSceneMode.Additive);
			// LoadSceneAsync returns null when Unity cannot start the load, for example for a
			// scene missing from the build; the group then stays unrecorded.
			if (load == null)
				yield break;
			yield return load;
			loadedGroups.Add(group);
		}
	}

	private static AsyncOperation UnloadScreenGroup(string group)
	{
		loadedGroups.Remove(group);
		// The group's screens leave the registry before its scene unloads, and destroyed entries
		// from any scene are pruned too; iterating a copy allows removal.
		foreach (KeyValuePair<string, ScreenBase> entry in new List<KeyValuePair<string, ScreenBase>>(screens))
			if (entry.Value == null || entry.Value.gameObject.scene.name == group)
				screens.Remove(entry.Key);
		return SceneManager.UnloadSceneAsync(group);
	}

	/// <summary>Leaves the game for the front end: unloads the other scenes and groups, then shows the screen the game asked for.</summary>
	public static void LoadToFrontEnd()
	{
		LoadToFrontEnd(true);
	}

	public static void LoadToFrontEnd(bool showLoadingScreen)
	{
		instance.StartCoroutine(instance.LoadFrontEnd(showLoadingScreen));
	}

	private IEnumerator LoadFrontEnd(bool showLoadingScreen)
	{
		if (showLoadingScreen && GetLoadedScreen("LoadingScreen") != null)
			ShowScreen("LoadingScreen", false);
		for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
		{
			string scene = SceneManager.GetSceneAt(i).name;
			// Keeps this manager's scene, the front end and the known groups; the Replace load
			// below unloads groups other than the front end.
			if (scene != gameObject.scene.name && scene != FrontEndScreenGroup && !loadedGroups.Contains(scene))
				yield return SceneManager.UnloadSceneAsync(scene);
		}
		yield return StartCoroutine(LoadScreenGroupAsync(FrontEndScreenGroup, LoadMode.Replace));
		// The override is used once: the key is deleted after it is read, and an empty or unknown
		// name falls back to defaultScreen.
		string screen = PlayerPrefs.GetString("OverrideDefaultScreen", string.Empty);
		PlayerPrefs.DeleteKey("OverrideDefaultScreen");
		ShowScreen(GetLoadedScreen(screen) != null ? screen : defaultScreen, false);
		if (showLoadingScreen)
			ShowLoadingScreen(false);
	}

	public static void ShowLoadingScreen(bool show)
	{
		if (instance.LoadingScreenObject != null)
			instance.LoadingScreenObject.SetActive(show);
	}

	public static void DoneWithSplashScreen()
	{
		instance.isLoadingForTheFirstTime = false;
		if (instance.SplashScreen != null)
			instance.SplashScreen.SetActive(false);
	}

	public IEnumerator RestoreTextures(bool unloadUnused)
	{
		if (unloadUnused)
			yield return Resources.UnloadUnusedAssets();
		yield return null;
	}

	public Camera GetCamera()
	{
		return CommonCamera;
	}
}
