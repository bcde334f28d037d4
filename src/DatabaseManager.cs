/*
 * Holds the game's local databases and loads them at startup. Awake keeps one manager alive across
 * scenes and finds each database on its children; Start initialises them in a fixed order and only
 * then marks the manager ready. The static accessors read the kept manager directly, while
 * Instance and IsReady hide it until loading is done. The active user's save is written when the
 * app pauses or quits.
 */
using System;
using System.IO;
using ObjectPersistence;
using UnityEngine;

public class DatabaseManager : MonoBehaviour
{
	public static bool TestInterstitials = false;
	public static bool TestSaleActive = false;

	[SerializeField]
	private TextAsset m_inAppPurchaseXml;

	private static DatabaseManager instance;
	/// <summary>
	/// Set at the end of Start; Instance and IsReady depend on it.
	/// </summary>
	private bool m_ready;

	private UserDB m_userDb;
	private ErrorDb m_errorDb;
	private PlayerDB m_playerDb;
	private YearDB m_yearDb;
	private StadiumDB m_stadiumDb;
	private TunableDB m_tunableDb;
	private LocalizationDB m_localizationDb;
	private BannedWordsDB m_bannedWords;
	private AchievementsDB m_achievementsDb;
	private EquipmentDb m_equipmentDb;
	private ConsumableDb m_consumableDb;
	/// <summary>
	/// Created here, unlike the other databases, which come from child components in Awake.
	/// </summary>
	private ObjectivesDB m_objectivesDb = new ObjectivesDB();
	private IapItemStoreManager m_iapManager;

	/// <summary>Set once every database is loaded.</summary>
	public static DatabaseManager Instance { get { return instance != null && instance.m_ready ? instance : null; } }

	public static bool AllowUpdates { get; set; }

	/// <summary>
	/// These accessors read the field directly, not through Instance, so they work during Start's
	/// Init calls but need a manager to have run Awake.
	/// </summary>
	public static UserDB UserDb { get { return instance.m_userDb; } }
	public static ErrorDb ErrorDb { get { return instance.m_errorDb; } }
	public static PlayerDB PlayerDb { get { return instance.m_playerDb; } }
	public static YearDB YearDb { get { return instance.m_yearDb; } }
	public static StadiumDB StadiumDB { get { return instance.m_stadiumDb; } }
	public static TunableDB TunableDB { get { return instance.m_tunableDb; } }
	public static LocalizationDB LocalizationDB { get { return instance.m_localizationDb; } }
	public static BannedWordsDB BannedWords { get { return instance.m_bannedWords; } }
	public static EquipmentDb EquipmentDb { get { return instance.m_equipmentDb; } }
	public static ConsumableDb ConsumableDb { get { return instance.m_consumableDb; } }
	public static ObjectivesDB ObjectivesDB { get { return instance.m_objectivesDb; } }
	public static IapItemStoreManager IAPManager { get { return instance.m_iapManager; } }
	public static CoinItemStore CoinIAPs { get { return IAPManager.CoinIAPs; } }
	public static MLBuckItemStore MLBuckIAPs { get { return IAPManager.MLBuckIAPs; } }
	public static TicketMultiplierItemStore TicketMultiplierIAPs { get { return IAPManager.TicketMultiplierIAPs; } }

	/// <summary>
	/// The active user is always user 0.
	/// </summary>
	public static User ActiveUser { get { return UserDb.GetUser(0); } }

	/// <summary>
	/// The player the active user has chosen, looked up by PlayerUsed.
	/// </summary>
	public static Player SelectedPlayer { get { return PlayerDb.GetPlayer(ActiveUser.PlayerUsed); } }

	public static bool IsReady()
	{
		// Needs loading to be finished and user 0 to be present.
		return Instance != null && ActiveUser != null;
	}

	/// <summary>Where a save is moved before a reset: the Backup folder beside it, which the device check merges back from.</summary>
	public static string FormatFileForBackup(string file)
	{
		// For example, saves/user.xml becomes saves/Backup/user_ plus a local timestamp to the
		// millisecond plus .xml, so repeated backups don't collide; CreateDirectory does nothing
		// if Backup already exists.
		string backupDirectory = Path.GetDirectoryName(file) + "/Backup";
		Directory.CreateDirectory(backupDirectory);
		return string.Format("{0}/{1}_{2}{3}", backupDirectory, Path.GetFileNameWithoutExtension(file), DateTime.Now.ToString("yyyyMMddHHmmssfff"), Path.GetExtension(file));
	}

	private void Awake()
	{
		// A second manager destroys its own GameObject, and the first one stays the shared
		// instance.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Each lookup takes the first matching component on this object or its children.
		m_userDb = GetComponentInChildren<UserDB>();
		m_errorDb = GetComponentInChildren<ErrorDb>();
		m_playerDb = GetComponentInChildren<PlayerDB>();
		m_yearDb = GetComponentInChildren<YearDB>();
		m_stadiumDb = GetComponentInChildren<StadiumDB>();
		m_tunableDb = GetComponentInChildren<TunableDB>();
		m_localizationDb = GetComponentInChildren<LocalizationDB>();
		m_bannedWords = GetComponentInChildren<BannedWordsDB>();
		m_achievementsDb = GetComponentInChildren<AchievementsDB>();
		m_equipmentDb = GetComponentInChildren<EquipmentDb>();
		m_consumableDb = GetComponentInChildren<ConsumableDb>();
	}

	private void Start()
	{
		// A duplicate that is being destroyed loads nothing.
		if (instance != this)
		{
			return;
		}
		m_errorDb.Init();
		m_localizationDb.Init(false);
		m_tunableDb.Init();
		m_playerDb.Init(false);
		m_yearDb.Init();
		m_stadiumDb.Init();
		m_equipmentDb.Init();
		m_consumableDb.Init();
		m_bannedWords.Init();
		// The IAP item stores are built from the XML asset assigned in the inspector.
		m_iapManager = new IapItemStoreManager(m_inAppPurchaseXml);
		m_userDb.Init(false);
		m_achievementsDb.Init(false);
		// Set last, so IsReady stays false until every Init above has returned.
		m_ready = true;
	}

	/// <summary>What the player earned since the last save is kept when the app goes to the background or quits (a save a reset deleted stays deleted).</summary>
	private void OnApplicationPause(bool paused)
	{
		// Only going to the background saves; resuming does nothing.
		if (paused) OnApplicationQuit();
	}

	private void OnApplicationQuit()
	{
		// Skipped before Start finishes and when the save file is absent.
		if (m_ready && File.Exists(m_userDb.UserDataFileName)) m_userDb.SaveList();
	}

	/// <summary>A returning player of an earlier derby starts this one with its tutorials, fresh boosts and the default stadium, keeping what they own.</summary>
	public void ResetForDerby2014()
	{
		User user = ActiveUser;
		// Every tutorial flag turns back on.
		for (int i = 0; i < user.ShowTutorial.Count; i++)
		{
			user.ShowTutorial[i] = true;
		}
		user.ClearConsumables();
		user.StadiumUsed = User.DEFAULT_STADIUM;
		// A player the user doesn't own falls back to the default; owned players are kept.
		if (!user.OwnsPlayer(user.PlayerUsed))
		{
			user.PlayerUsed = User.DEFAULT_PLAYER;
		}
		// Saved at once rather than at the next pause or quit.
		m_userDb.SaveList();
	}
}
