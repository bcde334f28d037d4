/*
 * Loads the game's content from asset bundles at startup and serves bundle loads afterwards. Awake
 * registers the static instance, may wipe the persistent CMS folder, and reads the manifest
 * version counter from PlayerPrefs; Start may clear the cache and then starts a coroutine chain.
 * That chain waits for the network check, refreshes the version dictionary, initializes the
 * manifest and registers every bundle's name and hash with AssetBundleDataManager. It then loads
 * the required bundles behind a progress popup, processes them by type, unloads most of them,
 * marks loading complete, and downloads the deferred player and stadium bundles in the background.
 * Public helpers load interstitials, stadiums and scenes, and precache stadiums, through the same
 * AssetBundleManager state.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using ObjectPersistence;
using AssetBundles;

namespace ContentManagementSystem
{

	/// <summary>
	/// Scene singleton: Awake stores the component in the static instance, so Instance stays null
	/// until Awake has run and then points at the most recently awoken CMS.
	/// </summary>
	public class CMS : MonoBehaviour
	{
		private static CMS instance = null;

		private static readonly int DOWNLOAD_ATTEMPTS = 3;
		
		private static readonly string CMS_META_FILE = "metadata.xml";
		private static readonly string PLAYER_XML_ADDY = "playerdata.unity3d";
		
		/// <summary>
		/// Last level name passed to LoadAssetBundleLevelAsync; when it starts with "Player", the
		/// next level load schedules that scene for unloading.
		/// </summary>
		private string levelNamePreviouslyLoaded = null;

		public static string platform = "Android";
		public static bool forceManifestRefresh = true;
		/// <summary>
		/// Replaced by the first eight characters of the XML-type bundle's hash each time a
		/// manifest is read; keeps "1" until a manifest containing an XML bundle has been
		/// processed.
		/// </summary>
		public static string manifestHash = "1";
		private bool manifestLoadedFromDisk = false;

		[SerializeField]
		bool m_useCMS = false;
		/// <summary>
		/// Awake sets m_useCMS to true, so the inspector value is overwritten before
		/// StartCMSRoutine reads it.
		/// </summary>
		public bool UseCMS { get { return m_useCMS; } }
		[SerializeField]
		bool m_testCMSUnreachable = false;
		[SerializeField]
		bool m_useLocalCMS = true;
		public bool UseLocalCMS { get { return m_useLocalCMS; } set { m_useLocalCMS = value; } }
		/// <summary>
		/// Always returns false, so the branches it guards in LoadAssetBundleManifest,
		/// LoadInterstitialAssetBundle and LoadStadiumAssetBundle are not taken.
		/// </summary>
		public bool UseSimulationCMS { get { return false; } }

		[SerializeField]
		List<AtlasRefData> m_atlasRefs;
		public List<AtlasRefData> AtlasRefs { get { return m_atlasRefs; } }

		private string SERVER_ADDY = null;
		
		private MetaData m_metaDataEmbedded = null;
		private MetaData m_metaDataSavedLocally = null;
		private MetaData m_serverMetaDataDownload = null;
		private MetaData m_metaDataDownload = null;
		
		private int m_numDownloads = 0;
		private DownloadPopup downloadPopup = null;

		/// <summary>
		/// Exposes m_metaDataDownload, which this class assigns only on the path where m_useCMS is
		/// false, giving an empty MetaData.
		/// </summary>
		public MetaData MetaData { get { return m_metaDataDownload; } }
		
		private bool m_cmsComplete = false;
		/// <summary>
		/// Becomes true in CloseDownloadPopup, after the required bundles are processed and
		/// unloaded, or straight away when m_useCMS is false.
		/// </summary>
		public bool IsComplete { get { return m_cmsComplete; } }

		private bool isLowSpecDevice = false;

		/// <summary>
		/// Both flags are static, so they survive the scene teardown in ReloadGame. m_reloadingGame
		/// is cleared again when UnloadAssetBundles finishes.
		/// </summary>
		public static bool m_serverMetaDataIsNewer = false;
		public static bool m_reloadingGame = false;
		/// <summary>
		/// Persisted under the PlayerPrefs key "AssetBundleManifestVersion". Awake reads it, and
		/// each online manifest refresh increments it and writes it back. For example, a stored 4
		/// becomes 5 on the first online LoadManifestFromServerRoutine.
		/// </summary>
		public static int manifestVersion = 0;

		private List<AssetBundleData> assetBundleDataListToDownload = null;
		private List<AssetBundleData> defferedBundles = new List<AssetBundleData>();

		[SerializeField]
		bool m_cleanCache = true;
		[SerializeField]
		bool m_deleteSavedFiles = true;

		[HideInInspector]
		public int StadiumPrecacheCount = 0;

		[HideInInspector]
		public int StadiumPrecacheProgress = 0;

		[HideInInspector]
		public float StadiumPrecacheProgressPercentage = 0f;

		[HideInInspector]
		public bool IsPrecachingStadiums = false;
		
		public static CMS Instance { get { return instance; } }

		/// <summary>
		/// Starts at -100 and is replaced by the active user's PlayerUsed in StartCMSRoutine, but
		/// only when a user exists and PlayerUsed is not -1.
		/// </summary>
		private int userPlayerId = -100;

		public event Action CMSCompleteCallback;

		/// <summary>
		/// Uses four-digit zero padding, e.g. DEFAULT_PLAYER 7 gives "player_0007". This matches
		/// the names GetAssetBundleAssetId parses from their last four characters.
		/// </summary>
		public string DefaultPlayerBundle {
			get {
				return string.Format("player_{0}", User.DEFAULT_PLAYER.ToString("0000"));
			}
		}
		public string DefaultStadiumBundle {
			get {
				return string.Format("stadium_{0}", User.DEFAULT_STADIUM.ToString("0000"));
			}
		}

		public static string GetDataPath() {
			return GetDataPath(string.Empty);
		}
		/// <summary>
		/// Plain concatenation with no separator handling: GetDataPath() yields the CMS folder with
		/// a trailing slash, and GetDataPath("x") yields that folder plus "x".
		/// </summary>
		public static string GetDataPath(string filePath) {
			return Application.persistentDataPath + "/CMS/" + filePath;
		}
		
		/// <summary>
		/// The delete runs before CreateDirectory, so the CMS folder always exists after Awake,
		/// even when it was just wiped.
		/// </summary>
		void Awake() {
			DebugPrintCacheUsage("CMS AWAKE");
			
			instance = this;
			m_useCMS = true;
			// Overwrites the serialized value, so Start's cache-clearing decision comes from
			// CachingUtility, not from the inspector.
			m_cleanCache = CachingUtility.ShouldCleanCache();
			
			// Clear saved CMS files on launch.
			if (m_deleteSavedFiles) {
				string cmsFilesPath = GetDataPath();
				DebugPrint("Deleting local CMS files from (" + cmsFilesPath + ") because m_deleteSavedFiles is enabled");
				if (Directory.Exists(cmsFilesPath)) {
					// Recursive delete, so subfolders and their files are removed too.
					Directory.Delete(cmsFilesPath, true);
				}
			}
			
			// Recreated directories if deleted.
			Directory.CreateDirectory(GetDataPath());
			
			// Setup AssetBundle Manifest Version
			manifestVersion = PlayerPrefs.GetInt("AssetBundleManifestVersion", 0);
		}
		
		void Start()
		{
			DebugPrint("CMS START");
			
			// Runs before StartCMS, so any cache clearing has happened before the cache checks in
			// LoadManifestFromServerRoutine.
			if (m_cleanCache) {
				DebugPrint("Cleaning cache as m_cleanCache is enabled");
				CachingUtility.ClearCache();
			}

			DebugPrint("Application.dataPath: " + Application.dataPath);
			DebugPrint("Application.persistentDataPath: " + Application.persistentDataPath);
			DebugPrint("Application.temporaryCachePath: " + Application.temporaryCachePath);
			StartCMS();
		}
		
		/// <summary>
		/// Creates the popup lazily on the first call and reuses it afterwards; each call replaces
		/// the text on an existing popup and always sets the progress.
		/// </summary>
		private void ShowDownloadPopup(string text, float progress) {
			if (downloadPopup == null) {
				downloadPopup = PopupFactory.CreateDownloadPopup(text, false);
			} else {
				downloadPopup.Text = text;
			}
			downloadPopup.Progress = progress;
		}

		/// <summary>
		/// Clearing the reference makes the next ShowDownloadPopup create a new popup instead of
		/// updating a closed one.
		/// </summary>
		public void CloseDownloadPopupIfOpen() {
			if (downloadPopup != null) {
				downloadPopup.Close();
				downloadPopup = null;
			}
		}
		
		/// <summary>
		/// Acts as the completion step of the load chain: it sets m_cmsComplete, fires
		/// CMSCompleteCallback, closes the popup and, if the database is ready, reports app launch
		/// complete to the active user.
		/// </summary>
		private void CloseDownloadPopup() {
			m_cmsComplete = true;
			if (CMSCompleteCallback != null)
				CMSCompleteCallback();
			
			CloseDownloadPopupIfOpen();
			if (DatabaseManager.IsReady()) {
				DatabaseManager.ActiveUser.AppLaunchComplete();
			}
		}

		/// <summary>
		/// Dereferences the static instance, so it requires a CMS to have run Awake.
		/// </summary>
		public static void Reload()
		{
			instance.CloseDownloadPopupIfOpen();
			ReloadGame();
		}
		
		/// <summary>
		/// Reparents every root object returned by FindObjectsOfType under one inactive "_Deleter"
		/// object and destroys it, tearing down the whole hierarchy in one call. FindObjectsOfType
		/// returns only active objects, so inactive roots are not collected. LoadScene takes effect
		/// on the next frame, so the static flags below are already set when the DeviceCheck scene
		/// starts.
		/// </summary>
		private static void ReloadGame() {
			NavBar.Hide();
			GameMode.Reset();
			
			GameObject deleter = new GameObject("_Deleter");
			GameObject [] objs = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
			for (int i = 0; i < objs.Length; i++) {
				if (objs[i].transform.parent == null) {
					objs[i].transform.parent = deleter.transform;
				}
			}
			deleter.SetActive(false);
			GameObject.DestroyImmediate(deleter);
			
			SceneManager.LoadScene("DeviceCheck");
			
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			
			m_serverMetaDataIsNewer = true;
			m_reloadingGame = true;
		}
		
		private string GetPopupStr(string str, string bundleName) {
			return str;
		}

		private void DebugPrintCacheUsage(string str) {
		}
		
		public static void DebugPrint(string str, bool error)
		{

		}
		
		public static void DebugPrint(string str)
		{
		}

		static string onScreenLogString = "";
		
		public void StartCMS()
		{
			DebugPrint("StartCMS called");
			StartCoroutine(StartCMSRoutine());
		}
		
		/// <summary>
		/// Polls once per frame until DerbyNetwork finishes its connectivity check. Only then are
		/// the bundle managers initialized and the player and device state captured.
		/// </summary>
		public IEnumerator StartCMSRoutine()
		{
			while (!DerbyNetwork.Instance.internetConnectionCheckCompleted) {
				yield return null;
			}

			DebugPrint("StartCMSRoutine called");
			AssetBundleDataManager.Init();

			AssetBundleManager.InitVersionDictionary();
			
			if (DatabaseManager.ActiveUser != null
				&& DatabaseManager.ActiveUser.PlayerUsed != -1) {
				userPlayerId = DatabaseManager.ActiveUser.PlayerUsed;
			}

			isLowSpecDevice = SetRenderQuality.IsLowSpecDevice();
			
			if (!m_useCMS) {
				DebugPrint("Not using CMS as m_useCMS is disabled");
				m_metaDataDownload = new MetaData();
				// With CMS disabled, the chain ends here with an empty MetaData and completes
				// immediately.
				CloseDownloadPopup();
				yield break;
			}

			// LoadAssetBundleManifest starts its own coroutine, so this routine ends right after
			// the load has been kicked off.
			LoadAssetBundleManifest();
			yield break;
		}
		
		/// <summary>
		/// Each OK press closes the error and restarts the whole manifest load, so the user can
		/// retry for as long as the error recurs.
		/// </summary>
		private void ShowManifestError()
		{
			string bundleManifestErrorMessage = Localization.instance.Get("$Bundle_ManifestError");
			ModalPopup conErrPopup = PopupFactory.CreateModalErrorPopup(bundleManifestErrorMessage, PopupButtons.OK);
			conErrPopup.GetResult(delegate(PopupResult result) {
				conErrPopup.Close();
				LoadAssetBundleManifest();
			});
		}

		// For resetting 
		public void ClearCacheAndReloadManifest(Action<bool> callback = null)
		{
			StartCoroutine(ReloadManifestRoutine(callback));
		}

		/// <summary>
		/// Clears the cache, waits two seconds, and reports false without touching the version
		/// counter when offline. When online, it bumps the version, re-initializes the manifest,
		/// re-registers bundle names and hashes, and saves them. Unlike
		/// LoadManifestFromServerRoutine, it does not refresh the version dictionary, set
		/// BundleCached, or load any bundles.
		/// </summary>
		private IEnumerator ReloadManifestRoutine(Action<bool> callback = null)
		{
			CachingUtility.ClearCache();
			yield return new WaitForSeconds(2f);
			
			// Wraps the optional callback so each exit path can report without its own null check.
			Action<bool> FireCallback = delegate(bool success) {
				if (callback != null) {
					callback(success);
				}
			};

			if (!DerbyNetwork.Instance.HasInternetConnection()) {
				FireCallback(false);
				yield break;
			}

			// The counter is bumped and saved before Initialize, matching the order in
			// LoadManifestFromServerRoutine.
			manifestVersion++;
			PlayerPrefs.SetInt("AssetBundleManifestVersion", manifestVersion);

			AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();
			if (request != null) {
				yield return StartCoroutine(request);
			}
			
			// A null manifest object after Initialize is the failure signal, reported as false.
			if (AssetBundleManager.AssetBundleManifestObject != null) {
				List<string> assetBundleNames = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles().ToList();
				for (int i = 0; i < assetBundleNames.Count; i++) {
					string bundleName = assetBundleNames[i];
					string bundleHash = AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(bundleName).ToString();
					AssetBundleDataManager.AddBundleData(bundleName, bundleHash);
					
					AssetBundleData assetBundleData = AssetBundleDataManager.GetBundleDataByName(bundleName);
					if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.XML) {
						manifestHash = assetBundleData.BundleHash.Substring(0, 8);
					}
				}
				AssetBundleDataManager.SaveAllBundleDataToDisk();

				FireCallback(true);
			} else {
				FireCallback(false);
				yield break;
			}
		}
		
		public void LoadAssetBundleManifest()
		{
			DebugPrint("LoadAssetBundleManifest called, manifestLoadedFromDisk: " + manifestLoadedFromDisk);
			// Adds a trailing slash, so Path.Combine later appends bundle and file names directly.
			// For example, an address "X" becomes "X/" and the bundle "player_0007" is fetched
			// from "X/player_0007".
			AssetBundleManager.BaseDownloadingURL = DerbyNetwork.Instance.Server.CmsServerAddress + "/";
			
			if (UseSimulationCMS)
			{
				CloseDownloadPopup();
				return;
			}
			
			StartCoroutine(LoadManifestFromServerRoutine());
		}

		/// <summary>
		/// Steps, in order: refresh the version dictionary when online, initialize the manifest,
		/// register each bundle with its cache state, save the bundle data, then either show the
		/// retry error or start LoadRequiredBundles. Offline, the dictionary step is skipped and
		/// the manifest load is still attempted.
		/// </summary>
		private IEnumerator LoadManifestFromServerRoutine()
		{
			// Download Latest Version Dictionary from the server
			if (DerbyNetwork.Instance.HasInternetConnection()) {
				manifestVersion++;
				PlayerPrefs.SetInt("AssetBundleManifestVersion", manifestVersion);

				string versionDictionaryUrl = Path.Combine(AssetBundleManager.BaseDownloadingURL, AssetBundleVersionManager.FILE_NAME);
				WWW versionDictRequest = new WWW(versionDictionaryUrl + Utilities.CacheBustingUrlParameter());
				yield return versionDictRequest;

				// When the download fails, the error is logged, the previous dictionary stays in
				// place, and loading continues with the manifest.
				if (string.IsNullOrEmpty(versionDictRequest.error)) {
					AssetBundleVersionDictionary latestDictionary = AssetBundleVersionDictionary.ParseFromString(versionDictRequest.text, true);
					AssetBundleManager.UpdateVersionDictionary(latestDictionary);
				} else {
					Debug.LogError("Failure to download latest version dictionary: " + versionDictRequest.error + " / " + versionDictionaryUrl);
				}
			} else {
				Debug.Log("--> NO INTERNET CONNECTION");
			}

			// Download the manifest from the server
			AssetBundles.AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();
			// Initialize can return null; the wait is then skipped and the manifest object check
			// below decides the outcome.
			if (request != null) {
				yield return StartCoroutine(request);
			}
			
			// A missing manifest stops the chain here; recovery only happens through the retry
			// popup.
			if (AssetBundleManager.AssetBundleManifestObject == null) {
				Debug.LogError("Error downloading manifest.");
				ShowManifestError();
				yield break;
			} else {
				DebugPrint("----- Manifest downloaded.");
			}

			//check state, download if needed
			List<string> assetBundleNames = AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles().ToList();

			// Registers each bundle's name and hash, then records whether that version is already
			// in Unity's cache. LoadRequiredBundles uses this to decide whether a lost connection
			// is fatal.
			for (int i = 0; i < assetBundleNames.Count; i++)
			{
				string bundleName = assetBundleNames[i];
				string bundleHash = AssetBundles.AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(bundleName).ToString();
				AssetBundleDataManager.AddBundleData(bundleName, bundleHash);
				
				AssetBundleData assetBundleData = AssetBundleDataManager.GetBundleDataByName(bundleName);
				assetBundleData.BundleCached = IsAssetBundleCached(assetBundleData);

				if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.XML) {
					manifestHash = assetBundleData.BundleHash.Substring(0, 8);
				}
			}
			AssetBundleDataManager.SaveAllBundleDataToDisk();

			// Any missing required bundle sends the user to the retry popup instead of loading a
			// partial set.
			if (!AssetBundleDataManager.HasAllRequiredBundles()) {
				Debug.Log("******REQUIRED BUNDLE DATA MISSING");
				ShowManifestError();
			} else {
				StartCoroutine(LoadRequiredBundles());
			}
		}

		/// <summary>
		/// Shown at most once per install: the PlayerPrefs flag is set only after the popup is
		/// dismissed, and only when something needs downloading. If nothing is uncached now, it can
		/// still appear later. Sizes are summed over uncached required bundles and converted with
		/// decimal megabytes; for example, 12,345,678 bytes becomes 12.345678 and displays as
		/// "12.3MB".
		/// </summary>
		private IEnumerator ShowRequiredBundleSizeMessage() {
			bool messageShown = PlayerPrefs.GetInt("RequiredBundleSizeMessageShown", 0) == 1;
			if (messageShown) {
				yield break;
			}

			List<AssetBundleData> requiredBundles = AssetBundleDataManager.RequiredBundles();
			long totalSize = 0;
			foreach (AssetBundleData bundle in requiredBundles) {
				if (bundle.BundleCached) {
					//Not a mistake with Cached flag: we just need to know if we need to download the bundle
					continue; // Already Downloaded
				}

				bool calculatingSize = true;
				// Yields the size request and then also waits on the callback flag, so totalSize
				// is updated before the next bundle is measured.
				yield return AssetBundleManager.GetBundleSize(bundle.BundleName, delegate(long size) {
					totalSize += size;
					calculatingSize = false;
				});

				while (calculatingSize) {
					yield return null;
				}
			}

			if (totalSize > 0) {
				float MB = (float)totalSize / 1000000f;
				string sizeString = string.Format("{0}MB", MB.ToString("N1"));
				string title = Localization.instance.Get("$AssetBundleSizeMessage_title");
				string message = string.Format(Localization.instance.Get("$AssetBundleSizeMessage"), sizeString);

				bool popupShowing = true;
				ModalPopup popup = PopupFactory.CreateModalPopup(message, title, PopupButtons.OK);
				popup.GetResult(delegate(PopupResult result) {
					popup.Close();
					popupShowing = false;
				});

				while (popupShowing) {
					yield return null;
				}

				PlayerPrefs.SetInt("RequiredBundleSizeMessageShown", 1);
			}
		}

		//This function will load all required bundles
		private IEnumerator LoadRequiredBundles()
		{
			// Works in two passes. The first starts each required bundle load and polls its
			// download, updating the popup. The second processes every loaded bundle in
			// BundleTypeInt order. A lost connection or an unloadable bundle ends the routine with
			// a popup whose OK restarts the manifest load.
			List<AssetBundleData> requiredBundles = AssetBundleDataManager.RequiredBundles();
			
			int requiredBundleCount = requiredBundles.Count;
			string loadingText = "Loading assets...({0} of {1})";
			string loadingTextFull = string.Format(loadingText, 0, requiredBundleCount);
			ShowDownloadPopup(loadingTextFull, 0);

			// Taken once before the loop, so the 20-second slow warning measures all required
			// loads together. Once that time has passed, it is raised on every polling frame of
			// every remaining download.
			DateTime startTime = DateTime.Now;
			for (int i = 0; i < requiredBundles.Count; i++) {
				string bundleName = requiredBundles[i].BundleName;
				AssetBundleManager.LoadAssetAsync(bundleName, bundleName, typeof(GameObject));
				WWW download = AssetBundleManager.GetDownloadByAssetName(bundleName);

				if (download != null) {
					while (download != null && download.isDone == false) {
						TimeSpan ts = DateTime.Now.Subtract(startTime);
						if (ts.TotalSeconds > 20) {
							downloadPopup.ShowSlowWarning(String.Empty);
						}
						
						// The counter advances only once the download reports progress. For
						// example, the third of ten bundles shows "Loading assets...(3 of 10)".
						if (download.progress > 0) {
							loadingTextFull = string.Format(loadingText, i+1, requiredBundles.Count);
							ShowDownloadPopup(loadingTextFull, download.progress);
						}

						// Losing the connection is fatal only for a bundle that was not already
						// cached; cached bundles keep loading offline.
						if (requiredBundles[i].BundleCached == false && !DerbyNetwork.Instance.HasInternetConnection()) {
							CloseDownloadPopupIfOpen();
							ShowManifestError();
							yield break;
						}

						yield return null;
					}

					loadingTextFull = string.Format(loadingText, i+1, requiredBundles.Count);
					ShowDownloadPopup(loadingTextFull, 1);
				} else if (IsAssetBundleCached(requiredBundles[i])) {
					loadingTextFull = string.Format(loadingText, i+1, requiredBundles.Count);
					ShowDownloadPopup(loadingTextFull, 1);
				}
				yield return new WaitForEndOfFrame();
            }
			
			DebugPrint("!!! REQUIRED BUNDLES COMPLETE !!!");
			// Sorting by BundleTypeInt fixes the processing order across bundle types, for example
			// whatever depends on the XML data.
			requiredBundles = requiredBundles.OrderBy(x => x.BundleTypeInt).ToList();
			for (int i = 0; i < requiredBundles.Count; i++) {
				AssetBundleData assetBundleData = requiredBundles[i];
				string error = null;
				LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleData.BundleName, out error);
				// Here an empty error string counts as success, whereas ProcessAssetBundles
				// requires the error to be exactly null.
				if (string.IsNullOrEmpty(error) && bundle != null) {
					ProcessAssetBundle(assetBundleData, bundle.m_AssetBundle);
				} else {
					
					string bundleConnectionErrorMessage = Localization.instance.Get("$Bundle_ManifestError");
					
					CloseDownloadPopupIfOpen();
					ModalPopup conErrPopup = PopupFactory.CreateModalErrorPopup(bundleConnectionErrorMessage, PopupButtons.OK);
					conErrPopup.GetResult(delegate(PopupResult result) {
						conErrPopup.Close();
						LoadAssetBundleManifest();
					});

					yield break;
				}
			}
			
			// After a 0.05-second delay, the processed bundles of non-retained types are unloaded,
			// loading is marked complete, and only then do deferred downloads begin.
			StartCoroutine(UnloadAssetBundles(0.05f, requiredBundles, DownloadDeferredAssets));
		}

		private void DownloadDeferredAssets() {
			Debug.Log(string.Format("Start deferred bundle download"));

			// Keeps every deferred bundle except stadiums that are the default or not owned by the
			// active user, and players that are missing from the database, neither active nor
			// owned, or limited-time offers with offer data that the user does not own.
			List<AssetBundleData> assetBundleDataList = AssetBundleDataManager.DeferredBundles().Where(bundle => {
				if (bundle.BundleType == AssetBundleData.AssetBundleType.Stadium) {
					int bundleStadiumId = GetAssetBundleAssetId(bundle);
					if (bundleStadiumId == User.DEFAULT_STADIUM
						|| !DatabaseManager.ActiveUser.OwnsStadium(bundleStadiumId)) {
						return false;
					}
				} else if (bundle.BundleType == AssetBundleData.AssetBundleType.Player) {
					int bundlePlayerId = GetAssetBundleAssetId(bundle);
					ObjectPersistence.Player player = DatabaseManager.PlayerDb.GetPlayer(bundlePlayerId);
					if (player == null) {
						return false;
					}
					// Skip players that are neither active nor owned
					if (!player.Active && !ShardManager.Instance.IsItemOwned(ShardData.ShardType.Player, bundlePlayerId)) {
						return false;
					}
					if (player.IsLTO && player.LTO != null && !ShardManager.Instance.IsItemOwned(ShardData.ShardType.Player, bundlePlayerId)) {
						return false;
					}
				}
				return true;
			}).ToList();

			var listPrint2 = new StringBuilder("****ALL DEFERRED BUNDLES - " + assetBundleDataList.Count);
			foreach (AssetBundleData data in assetBundleDataList) {
				listPrint2.AppendFormat("\n - {0}", data.BundleName);
			}

			StartCoroutine(DownloadAssetBundlesInSequence(assetBundleDataList));
		}

		/// <summary>
		/// The comparator puts player bundles first. Among those, names that parse as a number
		/// after removing "player_" come first, then owned before unowned, then higher ids first.
		/// For example, owned 12, owned 3 and unowned 40 download as player_0012, player_0003,
		/// player_0040. List.Sort is unstable, so non-player bundles, which compare as equal, have
		/// no guaranteed order.
		/// </summary>
		private IEnumerator DownloadAssetBundlesInSequence(List<AssetBundleData> assetBundleDataList)
		{
			assetBundleDataList.Sort(
				delegate (AssetBundleData x, AssetBundleData y) {
					bool xPlayer = x.BundleType == AssetBundleData.AssetBundleType.Player;
					bool yPlayer = y.BundleType == AssetBundleData.AssetBundleType.Player;
					if (xPlayer != yPlayer)
						return xPlayer ? -1 : 1;
					if (!xPlayer)
						return 0;
					
					int xInt = 0;
					int yInt = 0;
					string xStr = x.BundleName.Replace("player_", string.Empty);
					string yStr = y.BundleName.Replace("player_", string.Empty);
					
					bool xParsed = int.TryParse(xStr, out xInt);
					bool yParsed = int.TryParse(yStr, out yInt);
					if (xParsed != yParsed)
						return xParsed ? -1 : 1;
					if (xParsed) {
						bool xOwned = DatabaseManager.ActiveUser.PlayersOwned.Contains(xInt);
						bool yOwned = DatabaseManager.ActiveUser.PlayersOwned.Contains(yInt);
						if (xOwned != yOwned)
							return xOwned ? -1 : 1;
						if (xInt != yInt)
							return yInt.CompareTo(xInt);
					}
					return 0; 
				}
			);

			// Downloads run one at a time: each load starts, then is polled every frame until it
			// is loaded or reports an error. An error logs the problem and moves on to the next
			// bundle.
			for (int i=0; i<assetBundleDataList.Count; i++) {
				string assetBundleName = assetBundleDataList[i].BundleName;
				DebugPrint("Starting download of bundle: " + assetBundleName);
				
				AssetBundleManager.LoadAssetAsync(assetBundleName, assetBundleName, typeof(GameObject));
				string error = string.Empty;
				bool errorError = true;

				while (!assetBundleDataList[i].BundleLoaded) {
					LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
					errorError = string.IsNullOrEmpty(error);
					
					if (bundle != null && errorError) {
						assetBundleDataList[i].BundleLoaded = true;
						assetBundleDataList[i].BundleCached = true;
					} else if (!errorError) {
						Debug.LogError("error downloading file: " + assetBundleName + " - " + error);
						break;
					}

					yield return null;
				}
			}
			
			// After all downloads, every player and stadium bundle in the list is unloaded except
			// the one for the player in use. For example, PlayerUsed 7 keeps "player_0007" loaded.
			string bundleToSkip = String.Format("player_{0}", DatabaseManager.ActiveUser.PlayerUsed.ToString("0000"));
			for (int i=0; i<assetBundleDataList.Count; i++) {
				AssetBundleData assetBundleData = assetBundleDataList[i];
				if ((assetBundleData.BundleType == AssetBundleData.AssetBundleType.Player && assetBundleData.BundleName != bundleToSkip)
				|| assetBundleData.BundleType == AssetBundleData.AssetBundleType.Stadium) {
					AssetBundleManager.UnloadAssetBundle(assetBundleData.BundleName);
				}
			}

            yield return null;
		}
		
		/// <summary>
		/// Checks Unity's cache using the same URL and version the manager downloads with, so a
		/// version change in the dictionary makes the bundle count as uncached.
		/// </summary>
		private bool IsAssetBundleCached(AssetBundleData assetBundleData) {
			string url = Path.Combine(AssetBundleManager.BaseDownloadingURL, assetBundleData.BundleName);
			bool cached = Caching.IsVersionCached(url, AssetBundleManager.GetBundleVersion(assetBundleData.BundleName));
			DebugPrint(string.Format("Is Bundle {0} cached? {1}", assetBundleData.BundleName, cached));
			
			return cached;
		}
		
		public void ErrorLoadingAssetBundleManifest()
		{
			DebugPrint("ErrorLoadingAssetBundleManifest called");
		}
		
		/// <summary>
		/// Processes in BundleTypeInt order and silently skips any bundle that is not loaded or
		/// reports an error, including an empty error string.
		/// </summary>
		private void ProcessAssetBundles(List<AssetBundleData> assetBundleDataList) {
			DebugPrint("ProcessAssetBundles called, assetBundleDataList.Count: " + assetBundleDataList.Count);
			List<AssetBundleData> assetBundleDataListSorted = assetBundleDataList.OrderBy(x => x.BundleTypeInt).ToList();
			for (int i=0; i<assetBundleDataListSorted.Count; i++) {
				AssetBundleData assetBundleData = assetBundleDataListSorted[i];
				
				string error = null;
				LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleData.BundleName, out error);
				if (error == null && bundle != null) {
					ProcessAssetBundle(assetBundleData, bundle.m_AssetBundle);
				}
			}
		}

		/// <summary>
		/// Always loads from the "interstitials" bundle, with the asset name lowercased. The bundle
		/// must be registered, because its data is dereferenced for the type.
		/// </summary>
		public void LoadInterstitialAssetBundle(string assetName
			, Action<AssetBundleData.AssetBundleType, UnityEngine.Object> callback = null)
		{
			DebugPrint("LoadInterstitialAssetBundle called, assetName: " + assetName);

			string bundleName = "interstitials";

			if (UseSimulationCMS) {
				StartCoroutine(
					LoadAssetBundleObjectAsync(bundleName
						, assetName.ToLower()
						, AssetBundleData.AssetBundleType.Interstitial
						, callback));
			} else {
				AssetBundleData data = AssetBundleDataManager.GetBundleDataByName(bundleName);
				StartCoroutine(
					LoadAssetBundleObjectAsync(bundleName
						, assetName.ToLower()
						, data.BundleType
						, callback));
			}
		}

		/// <summary>
		/// Pads the id to four digits, e.g. 5 becomes "stadium_0005". An unregistered bundle counts
		/// as not cached instead of failing.
		/// </summary>
		public bool IsStadiumCached(int stadiumId) {
			string stadiumBundleName = "stadium_" + stadiumId.ToString("D4");
			AssetBundleData assetBundleData = AssetBundleDataManager.GetBundleDataByName(stadiumBundleName);
			if (assetBundleData == null) {
				return false;
			}
			return assetBundleData.BundleCached;
		}

		public void PrecacheStadiumBundles(int[] stadiumIds) {
			StartCoroutine(PrecacheStadiumBundleRoutine(stadiumIds));
		}

		/// <summary>
		/// Progress is incremented before the cache check, so skipped stadiums still count. The
		/// percentage is floored per stadium, e.g. a progress of 0.456 shows 45. Each downloaded
		/// stadium is unloaded before the next one starts.
		/// </summary>
		private IEnumerator PrecacheStadiumBundleRoutine(int[] stadiumIds) {
			IsPrecachingStadiums = true;
			StadiumPrecacheCount = stadiumIds.Length;
			StadiumPrecacheProgress = 0;
			
			foreach (int stadiumId in stadiumIds) {
				string assetBundleName = "stadium_" + stadiumId.ToString("D4");

				StadiumPrecacheProgress++;
				StadiumPrecacheProgressPercentage = 0;

				if (IsStadiumCached(stadiumId)) {
					continue;
				}

				bool downloading = true;
				LoadStadiumAssetBundle(stadiumId, () => {
					downloading = false;
				});

				// Waits on the completion callback rather than on the download itself; the
				// download is looked up only to report progress.
				while (downloading) {
					WWW stadiumBundle = AssetBundleManager.GetDownloadByAssetName(assetBundleName);
					if (stadiumBundle != null)
						StadiumPrecacheProgressPercentage = Mathf.Floor(stadiumBundle.progress * 100);
					yield return null;
				}
				
				UnloadAssetBundle(assetBundleName);
			}

			IsPrecachingStadiums = false;
			yield break;
		}

		public void LoadStadiumAssetBundle(int stadiumId) {
			LoadStadiumAssetBundle(stadiumId, null);
		}
		
		/// <summary>
		/// Invokes the callback synchronously when the bundle is marked cached or is already
		/// loaded. Only a real load runs asynchronously and then marks the data as loaded and
		/// cached. The stadium bundle must be registered, because its data is dereferenced.
		/// </summary>
		public void LoadStadiumAssetBundle(int stadiumId, Action OnLoadCompleteCallback) {
			DebugPrint("LoadStadiumAssetBundle called, stadiumId: " + stadiumId);
			if (UseSimulationCMS) {
				if (OnLoadCompleteCallback != null) {
					OnLoadCompleteCallback();
				}
				return;
			}

			string stadiumBundleName = "stadium_" + stadiumId.ToString("D4");
			AssetBundleData assetBundleData = AssetBundleDataManager.GetBundleDataByName(stadiumBundleName);

			if (!assetBundleData.BundleCached) {
				AssetBundle bundle = GetAssetBundle(stadiumBundleName);
				if (bundle == null) {
					StartCoroutine(LoadAssetBundleObjectAsync(stadiumBundleName, stadiumBundleName.ToLower(), assetBundleData.BundleType,
						delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object bundleObj) {
							assetBundleData.BundleLoaded = true;
							assetBundleData.BundleCached = true;

							if (OnLoadCompleteCallback != null) {
								OnLoadCompleteCallback();
							}
						}));
				} else if (OnLoadCompleteCallback != null) {
					OnLoadCompleteCallback();
				}
			} else if (OnLoadCompleteCallback != null) {
				OnLoadCompleteCallback();
			}
		}
		
		/// <summary>
		/// Reads the id from the last four characters, e.g. "player_0042" gives 42. When parsing
		/// fails, TryParse sets id to 0, so the -1 initial value is not returned.
		/// </summary>
		private int GetAssetBundleAssetId(AssetBundleData assetBundleData) {
			int id = -1;
			string fourDigitId = assetBundleData.BundleName.Substring(assetBundleData.BundleName.Length - 4, 4);
			int.TryParse(fourDigitId, out id);
			return id;
		}
		
		/// <summary>
		/// The short waits around Resources.UnloadUnusedAssets space the unloads and the memory
		/// release across frames. Completion is signalled through CloseDownloadPopup before the
		/// callback runs, so deferred downloads start after IsComplete is true.
		/// </summary>
		private IEnumerator UnloadAssetBundles(float delay, List<AssetBundleData> bundlesToUnload = null, Action callback = null) {
			yield return new WaitForSeconds(delay);
			
			DebugPrint("UnloadAssetBundles called, delay: " + delay);
			if (bundlesToUnload != null) {
				UnloadAssetBundles(bundlesToUnload);
			} else {
				UnloadAssetBundles();
			}
			
			yield return new WaitForSeconds(0.05f);
			Resources.UnloadUnusedAssets();
			yield return new WaitForSeconds(0.05f);
			
			bool shouldReloadGame = false;
			if (shouldReloadGame) {
				ShowDownloadPopup("Reloading...", 1);
				yield return new WaitForSeconds(1);
				ReloadGame();
			} else {
				m_reloadingGame = false;
				CloseDownloadPopup();
			}
			
			if (callback != null) {
				callback();
			}
		}
		
		/// <summary>
		/// Bundles of the types StadiumPreview, Atlas, CardImagesEq, CardImages, Uniform and
		/// PackImages stay loaded; every other type, including XML and Equipment, is unloaded.
		/// </summary>
		private void UnloadAssetBundles() {
			DebugPrint("UnloadAssetBundles called");
			if (assetBundleDataListToDownload != null && assetBundleDataListToDownload.Count > 0) {
				for (int i=0; i<assetBundleDataListToDownload.Count; i++) {
					AssetBundleData assetBundleData = assetBundleDataListToDownload[i];
					if (assetBundleData.BundleType != AssetBundleData.AssetBundleType.StadiumPreview
						&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.Atlas
						&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.CardImagesEq
						&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.CardImages
						&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.Uniform
						&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.PackImages) {
						AssetBundleManager.UnloadAssetBundle(assetBundleData.BundleName);
					}
				}
			}
		}
		
		/// <summary>
		/// Uses the same retained-type rule as the parameterless overload, applied to the given
		/// list.
		/// </summary>
		private void UnloadAssetBundles(List<AssetBundleData> bundlesToUnload) {
			for (int i=0; i<bundlesToUnload.Count; i++) {
				AssetBundleData assetBundleData = bundlesToUnload[i];
				if (assetBundleData.BundleType != AssetBundleData.AssetBundleType.StadiumPreview
					&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.Atlas
					&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.CardImagesEq
					&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.CardImages
					&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.Uniform
					&& assetBundleData.BundleType != AssetBundleData.AssetBundleType.PackImages) {
					AssetBundleManager.UnloadAssetBundle(assetBundleData.BundleName);
				}
			}
		}
		
		public void UnloadAssetBundle(string assetBundleName) {
			DebugPrint("UnloadAssetBundle called");
			AssetBundleManager.UnloadAssetBundle(assetBundleName);
		}
		
		/// <summary>
		/// Returns null when the bundle is not loaded or when the manager reports any error, even
		/// an empty one.
		/// </summary>
		public AssetBundle GetAssetBundle(string assetBundleName) {
			AssetBundle retVal = null;
			string error = null;
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
			if ((error == null) && bundle != null) {
				retVal = bundle.m_AssetBundle;
			}
			return retVal;
		}
		
		/// <summary>
		/// Dispatches each bundle to the processor for its type; types not listed are only flagged.
		/// XML processing runs as a coroutine, so the flags below are set before that processing
		/// finishes.
		/// </summary>
		private void ProcessAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle) {
			Debug.Log("ProcessAssetBundle called, assetBundleData.BundleName: " + assetBundleData.BundleName + ", assetBundle.name: " + assetBundle.name);
			if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.XML) {
				StartCoroutine(CMS_XML.ProcessXmlAssetBundle(assetBundleData, assetBundle));
			} else if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.StadiumPreview) {
				CMS_Stadium.ProcessStadiumPreviewsAssetBundle(assetBundleData, assetBundle);
			} else if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.Atlas) {
				CMS_Atlas.ProcessAtlasAssetBundle(assetBundleData, assetBundle);
			} else if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.Equipment) {
				CMS_Equipment.ProcessEquipmentAssetBundle(assetBundleData, assetBundle);
			} else if (assetBundleData.BundleType == AssetBundleData.AssetBundleType.CardImages
				|| assetBundleData.BundleType == AssetBundleData.AssetBundleType.PackImages
				|| assetBundleData.BundleType == AssetBundleData.AssetBundleType.Uniform
				|| assetBundleData.BundleType == AssetBundleData.AssetBundleType.CardImagesEq) {
				CMS_TextureLibrary.ProcessAssetBundle(assetBundleData, assetBundle);
			}
			assetBundleData.BundleProcessed = true;
			assetBundleData.BundleLoaded = true;
			assetBundleData.BundleCached = true;
		}
		
		/// <summary>
		/// When the manager returns no request, the routine exits without updating
		/// levelNamePreviouslyLoaded. After a successful load, a previous scene whose name starts
		/// with "Player" is unloaded 0.75 seconds later.
		/// </summary>
		public IEnumerator LoadAssetBundleLevelAsync(string sceneAssetBundle, string levelName, bool isAdditive) {
			DebugPrint("LoadAssetBundleLevelAsync called, sceneAssetBundle: " + sceneAssetBundle + ", levelName: " + levelName + ", isAdditive: " + isAdditive);
			float startTime = Time.realtimeSinceStartup;
			AssetBundles.AssetBundleLoadOperation request = AssetBundles.AssetBundleManager.LoadLevelAsync(sceneAssetBundle, levelName, isAdditive);
			if (request == null)
				yield break;
			yield return StartCoroutine(request);
			
			if (levelNamePreviouslyLoaded != null && levelNamePreviouslyLoaded.StartsWith("Player")) {
				StartCoroutine(UnloadScene(String.Copy(levelNamePreviouslyLoaded)));
			}
			levelNamePreviouslyLoaded = levelName;
			
			float elapsedTime = Time.realtimeSinceStartup - startTime;
			DebugPrint("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
		}
		
		private IEnumerator UnloadScene(String levelName) {
			yield return new WaitForSeconds(0.75f);
			Debug.Log("Unloading scene: " + levelName);
			SceneManager.UnloadSceneAsync(levelName);
		}

		/// <summary>
		/// With no request, the callback receives a null asset immediately. Otherwise it polls
		/// IsDone every frame and passes the loaded asset along with the given bundle type.
		/// </summary>
		public IEnumerator LoadAssetBundleObjectAsync(string assetBundleName,
			string assetName,
			AssetBundleData.AssetBundleType bundleType,
			Action<AssetBundleData.AssetBundleType, UnityEngine.Object> callback = null) {

			DebugPrint("LoadAssetBundleObjectAsync called, assetBundleName: " + assetBundleName + ", assetName: " + assetName);
			float startTime = Time.realtimeSinceStartup;
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(UnityEngine.Object));
			if (request == null) {
				if (callback != null) {
					callback(bundleType, null);
				}
				yield break;
			}
			
			while (!request.IsDone()) {
				yield return null;
			}

			float elapsedTime = Time.realtimeSinceStartup - startTime;
			UnityEngine.Object asset = request.GetAsset<UnityEngine.Object>();
			
			if (callback != null) {
				callback(bundleType, asset);
			}
		}
		
		/// <summary>
		/// True once a manifest has been loaded by either manifest routine.
		/// </summary>
		public bool AssetBundleManifestLoaded() { 
			return AssetBundleManager.AssetBundleManifestObject != null ? true : false;
		}

	}

}
