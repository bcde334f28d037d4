/*
 * Runs the SmartFox game-server session: connecting, logging the device in, and routing extension
 * requests and replies. The status moves through NOT_CONNECTED, CONNECTING, CONNECTED and JOINED;
 * while not joined, Send queues requests in outbox and starts a connection, and OnLogin flushes
 * them. Requests with a reply handler wait in pending until OnExtensionResponse matches an answer
 * by command name, and unmatched messages go to the game events. LoginDone ends each login
 * attempt, failing pending requests on failure and telling queued login callbacks and
 * SmartFoxConnectedAction the result. SmartFox callbacks only run when Update pumps ProcessEvents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CYVERA;
using CYVERA.Network;
using ObjectPersistence;
using Prime31;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;

public class DerbyNetwork : MonoBehaviour
{
	/// <summary>
	/// The upper bound on how long SilentLoginCoroutine waits for a login attempt to settle.
	/// </summary>
	public const float TIMEOUT_SEC = 15f;
	public const float IAP_TIMEOUT_SEC = 30f;

	/// <summary>
	/// Every connection and login request names this zone.
	/// </summary>
	const string ZONE = "HomeRunDerby";

	public enum Locations { LOCAL, DEV, QA, DOWNLOADIMAGE, PRODUCTION }

	public class ServerLocation
	{
		public Locations location;
		public string ServerName;
		public int Port;

		/// <summary>
		/// The server name with an http scheme and a /cms path; Port is not part of it.
		/// </summary>
		public string CmsServerAddress { get { return "http://" + ServerName + "/cms"; } }
	}

	/// <summary>
	/// Ties a request's command name to its ServerRequest and reply handler until a response with
	/// that command arrives.
	/// </summary>
	class PendingRequest
	{
		public string Command;
		public ServerRequest Request;
		public Action<ISFSObject> Reply;
	}

	static DerbyNetwork instance;

	/// <summary>
	/// Created on first use if no DerbyNetwork exists yet; Awake keeps the first instance as the
	/// shared one.
	/// </summary>
	public static DerbyNetwork Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("DerbyNetwork").AddComponent<DerbyNetwork>();
			}
			return instance;
		}
	}

	// The game server is a setting (HRD_SERVER_HOST) that points at this machine.
	public ServerLocation Server = new ServerLocation
	{
		location = Locations.PRODUCTION,
		ServerName = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HRD_SERVER_HOST")) ? "localhost" : Environment.GetEnvironmentVariable("HRD_SERVER_HOST"),
		Port = 9933
	};

	/// <summary>
	/// Replaced with the server's player data on each successful login.
	/// </summary>
	public OnlinePlayer User { get; private set; }
	public LoginStatusType LoginStatus { get; private set; }
	/// <summary>
	/// Set once Start's reachability check has run, whatever its result.
	/// </summary>
	public bool internetConnectionCheckCompleted { get; private set; }
	public bool UseManualLoginFlow { get; set; }
	public string FacebookName { get; private set; }

	public event Action<bool> SmartFoxConnectedAction;
	public event Action<UserTrackerResponse> UpdateUserTrackerHandler;
	public event Action ServerConnectionLostEvent;
	public event Action OnServerKick;
	public event Action OnSilentReconnectSuccess;

	public event EventHandler<SmartFoxEventArgs> EnterGameQueueHandler;
	public event EventHandler<SmartFoxEventArgs> GameQueueTimeoutHandler;
	public event EventHandler<SmartFoxEventArgs> JoinGameErrorHandler;
	public event EventHandler<SmartFoxEventArgs> EnterGameHandler;
	public event EventHandler<SmartFoxEventArgs> GameDataUpdateHandler;
	public event EventHandler<SmartFoxEventArgs> GameReadyHandler;
	public event EventHandler<SmartFoxEventArgs> GameStartHandler;
	public event EventHandler<SmartFoxEventArgs> GameEndHandler;
	public event EventHandler<SmartFoxEventArgs> AbortGameHandler;
	public event EventHandler<SmartFoxEventArgs> GameRelinkHandler;
	public event EventHandler<SmartFoxEventArgs> GameExpiredHandler;

	/// <summary>
	/// Created once in Connect and reused for every later connection, so its listeners are
	/// registered only once.
	/// </summary>
	SmartFox sfs;
	/// <summary>
	/// Set when a joined connection drops for a reason other than manual or a handled kick; the
	/// next successful connection raises OnSilentReconnectSuccess and clears it.
	/// </summary>
	bool reconnecting;
	bool showConnectionErrors;
	bool loggedInToFacebook;
	bool loggedInToCyvera;
	/// <summary>
	/// pending holds requests awaiting replies, outbox holds requests made before login, and
	/// loginCallbacks holds RequestLogin callers until LoginDone.
	/// </summary>
	readonly List<PendingRequest> pending = new List<PendingRequest>();
	readonly List<ExtensionRequest> outbox = new List<ExtensionRequest>();
	readonly List<Action<LoginResult>> loginCallbacks = new List<Action<LoginResult>>();
	/// <summary>
	/// Only one manual-login caller is held; a second RequestCYVERAManualLogin replaces the first.
	/// </summary>
	Action<LoginResult> manualLoginCallback;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		// Every instance gets a fresh OnlinePlayer and survives scene loads.
		User = new OnlinePlayer();
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		HasInternetConnection();
		internetConnectionCheckCompleted = true;
	}

	void Update()
	{
		if (sfs != null)
		{
			// SmartFox queues its events; the listeners added in Connect run from this call, once
			// per frame, on the main thread.
			sfs.ProcessEvents();
		}
	}

	public static string GetIABKey()
	{
		// An empty string when the variable is unset.
		return Environment.GetEnvironmentVariable("HRD_IAB_KEY") ?? string.Empty;
	}

	public bool HasInternetConnection()
	{
		// Checks reachability only: that a network is available, not that the server answers.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool IsLoggedIn()
	{
		// Only JOINED counts; CONNECTED means the socket is open but the login reply hasn't come
		// yet.
		return LoginStatus == LoginStatusType.JOINED;
	}

	public bool IsLoggedInToFacebook()
	{
		return loggedInToFacebook;
	}

	public bool IsLoggedInToCyveraAccount()
	{
		return loggedInToCyvera;
	}

	#region Connection and login

	// Connects to the game server and logs the device in; SmartFoxConnectedAction tells how it went.
	public void Connect(bool showErrors = true)
	{
		showConnectionErrors = showErrors;
		// Already joined: queued callbacks run now with success.
		if (LoginStatus == LoginStatusType.JOINED)
		{
			LoginDone(true);
			return;
		}
		// CONNECTING or CONNECTED means an attempt is underway; its LoginDone will answer every
		// caller, so nothing new is started.
		if (LoginStatus != LoginStatusType.NOT_CONNECTED)
		{
			return;
		}
		if (sfs == null)
		{
			sfs = new SmartFox();
			sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
			sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
		}
		// Set before connecting, so a repeated call during the attempt takes the early return
		// above.
		LoginStatus = LoginStatusType.CONNECTING;
		sfs.Connect(new ConfigData { Host = Server.ServerName, Port = Server.Port, Zone = ZONE });
	}

	public void RequestLogin(Action<LoginResult> callback, bool showErrors)
	{
		if (IsLoggedIn())
		{
			// Answered at once; the callback is not queued.
			callback(LoginResult.Success);
			return;
		}
		// Queued first, so the LoginDone that ends this attempt, or one already running, receives
		// it.
		loginCallbacks.Add(callback);
		Connect(showErrors);
	}

	// Logs in without popups; then sends what the player did offline when asked to.
	public IEnumerator SilentLoginCoroutine(bool updateUserTracker)
	{
		// No popups on failure; if already joined, the loop below ends at once.
		Connect(false);
		float giveUp = Time.time + TIMEOUT_SEC;
		// Stops at JOINED, at NOT_CONNECTED after a failure, or after TIMEOUT_SEC; e.g. started at
		// 100 s, it gives up at 115 s while still CONNECTING.
		while (LoginStatus != LoginStatusType.JOINED && LoginStatus != LoginStatusType.NOT_CONNECTED && Time.time < giveUp)
		{
			yield return null;
		}
		// A timed-out or failed attempt skips the tracker update.
		if (updateUserTracker && IsLoggedIn())
		{
			UpdateUserTrackerData();
		}
	}

	void ApplyConfig(ISFSObject config)
	{
		// Both the get_admin_config reply and a pushed admin_config message land here.
		ConfigurationManager.ApplyConfigOverrides(config);
	}

	public void Logout()
	{
		loggedInToFacebook = false;
		loggedInToCyvera = false;
		FacebookName = null;
		// The connection-lost event that follows sets NOT_CONNECTED; a manual reason is not
		// retried there.
		if (sfs != null && sfs.IsConnected)
		{
			sfs.Disconnect();
		}
	}

	void OnConnection(BaseEvent e)
	{
		if ((bool)e.Params["success"])
		{
			LoginStatus = LoginStatusType.CONNECTED;
			// Only a connection that follows a dropped joined session counts as a silent
			// reconnect.
			if (reconnecting && OnSilentReconnectSuccess != null)
			{
				OnSilentReconnectSuccess();
			}
			reconnecting = false;
			ISFSObject data = new SFSObject();
			data.PutUtfString("cyvera_nickname", DatabaseManager.ActiveUser.Username);
			// The device identifier is the user name, with an empty password, and the local
			// username goes along as cyvera_nickname.
			sfs.Send(new LoginRequest(Utilities.GetUniqueDeviceIdentifer(), string.Empty, ZONE, data));
		}
		else
		{
			LoginStatus = LoginStatusType.NOT_CONNECTED;
			LoginDone(false);
		}
	}

	void OnLogin(BaseEvent e)
	{
		User = OnlinePlayer.CreateFromSFSObject((ISFSObject)e.Params["data"]);
		// JOINED is set before the sends below, so get_admin_config goes straight out, ahead of
		// the queued outbox requests.
		LoginStatus = LoginStatusType.JOINED;
		Send("get_admin_config", null, ApplyConfig);
		// Queued requests go out in the order they were made; Send already added their pending
		// entries.
		foreach (ExtensionRequest request in outbox)
		{
			sfs.Send(request);
		}
		outbox.Clear();
		// Offline transactions trigger a second tracker update, since a tracker request queued
		// before login carried none.
		if (OfflineTransactionManager.Instance.HasPendingTransactions)
		{
			UpdateUserTrackerData();
		}
		if (CurrencyBar.Instance != null)
		{
			CurrencyBar.Instance.playerStats.UpdatePlayerProfileName();
		}
		// Last, so callbacks see the new User and the flushed requests.
		LoginDone(true);
	}

	void OnLoginError(BaseEvent e)
	{
		Debug.LogWarning("DerbyNetwork: login refused: " + e.Params["errorMessage"]);
		// The status is still CONNECTED, not JOINED, so the connection-lost event that follows
		// fails the login through LoginDone(false).
		sfs.Disconnect();
	}

	void OnConnectionLost(BaseEvent e)
	{
		// Read before the reset below, to decide between a failed login and a dropped session.
		bool wasJoined = LoginStatus == LoginStatusType.JOINED;
		string reason = (string)e.Params["reason"];
		LoginStatus = LoginStatusType.NOT_CONNECTED;
		if (!wasJoined)
		{
			LoginDone(false);
			return;
		}
		if (ServerConnectionLostEvent != null)
		{
			ServerConnectionLostEvent();
		}
		// A kick with no OnServerKick listener falls through to the reconnect branch, as does any
		// reason other than manual.
		if (reason == "kick" && OnServerKick != null)
		{
			OnServerKick();
		}
		else if (reason != "manual")
		{
			reconnecting = true;
			// Invoke finds Reconnect by name, so renaming that method stops the retry; entries in
			// pending stay and fail only if the reconnect fails.
			Invoke("Reconnect", 1f);
		}
	}

	void Reconnect()
	{
		// No error popups; a failed attempt reaches LoginDone(false).
		Connect(false);
	}

	void LoginDone(bool success)
	{
		if (!success)
		{
			// Unsent requests are dropped; pending ones are copied and then cleared, so a
			// RequestAction that calls Send lands in a fresh list. Their reply handlers are not
			// called, only RequestAction with false.
			outbox.Clear();
			PendingRequest[] failed = pending.ToArray();
			pending.Clear();
			foreach (PendingRequest p in failed)
			{
				Complete(p.Request, false);
			}
			if (showConnectionErrors)
			{
				PopupFactory.CloseAllLabelPopups();
				ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10000), PopupButtons.OK);
				popup.GetResult(result => popup.Close());
			}
		}
		// Copied and cleared before the calls, so a callback that calls RequestLogin waits for the
		// next attempt.
		Action<LoginResult>[] callbacks = loginCallbacks.ToArray();
		loginCallbacks.Clear();
		foreach (Action<LoginResult> callback in callbacks)
		{
			callback(success ? LoginResult.Success : LoginResult.Failure);
		}
		if (SmartFoxConnectedAction != null)
		{
			SmartFoxConnectedAction(success);
		}
	}

	#endregion

	#region Sign-in services

	public void RequestFacebookLogin(Action<LoginResult> callback)
	{
		Send("facebook_login", null, reply =>
		{
			// The flag follows each reply, so a failed attempt also clears an earlier sign-in.
			loggedInToFacebook = GenericResponse.CreateFromSFSObject(reply).Status == ResponseStatus.Succeeded;
			if (loggedInToFacebook)
			{
				FacebookName = reply.GetUtfString("facebook_name");
				User.FacebookID = reply.GetUtfString("facebook_id");
			}
			callback(loggedInToFacebook ? LoginResult.Success : LoginResult.Failure);
		});
	}

	// Signs in with a CYVERA account; the manual login flow hands the result to whoever asked for it, else a refusal shows here.
	public void Login(string email, string password)
	{
		ISFSObject data = new SFSObject();
		data.PutUtfString("email", email);
		data.PutUtfString("password", password);
		Send("cyvera_login", data, reply =>
		{
			loggedInToCyvera = GenericResponse.CreateFromSFSObject(reply).Status == ResponseStatus.Succeeded;
			if (loggedInToCyvera)
			{
				User.OktaId = reply.GetUtfString("okta_id");
			}
			// Taken and cleared before calling, so the callback can register a new manual login.
			Action<LoginResult> callback = manualLoginCallback;
			manualLoginCallback = null;
			if (callback != null)
			{
				callback(loggedInToCyvera ? LoginResult.Success : LoginResult.Failure);
				return;
			}
			// With no manual caller, success opens Account; failure shows the server's reason and
			// then Account.
			PopupFactory.CloseAllLabelPopups();
			if (loggedInToCyvera)
			{
				Account.Show();
				return;
			}
			ModalPopup popup = PopupFactory.CreateModalErrorPopup(reply.GetUtfString("reason"), PopupButtons.OK);
			popup.GetResult(result =>
			{
				popup.Close();
				Account.Show();
			});
		});
	}

	public void RequestCYVERAManualLogin(Action<LoginResult> callback)
	{
		manualLoginCallback = callback;
		UseManualLoginFlow = true;
		// The result arrives through Login's reply, which hands it to the stored callback.
		ScreenManager.ShowScreen("Login", false);
	}

	// A nickname that BannedWordsDB's words would scrub is refused here; the server refuses one already taken.
	public void SaveNickname(string nickname)
	{
		// A ScrubWord result that differs from the input means a banned word was found, and the
		// name is refused without contacting the server.
		if (DatabaseManager.BannedWords.wordData.ScrubWord(nickname) != nickname)
		{
			RefuseNickname(10014);
			return;
		}
		ISFSObject data = new SFSObject();
		data.PutUtfString("cyvera_nickname", nickname);
		Send("save_nickname", data, reply =>
		{
			if (GenericResponse.CreateFromSFSObject(reply).Status == ResponseStatus.Failed)
			{
				// A reason of taken selects its own error; any other failure shows the same error
				// as the local refusal.
				RefuseNickname(reply.GetUtfString("reason") == "taken" ? 10013 : 10014);
				return;
			}
			// The nickname the server returns is stored both online and as the saved username.
			User.CyveraNickname = reply.GetUtfString("cyvera_nickname");
			DatabaseManager.ActiveUser.Username = User.CyveraNickname;
			DatabaseManager.UserDb.SaveList();
			PopupFactory.CloseAllLabelPopups();
			ScreenManager.ShowScreen(Account.lastScreen, true);
		});
	}

	void RefuseNickname(int error)
	{
		PopupFactory.CloseAllLabelPopups();
		ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(error), PopupButtons.OK);
		popup.GetResult(result => popup.Close());
	}

	public void FacebookLogout()
	{
		loggedInToFacebook = false;
		// Only local state changes; no server request is sent.
		FacebookName = null;
	}

	public void CYVERALogout()
	{
		loggedInToCyvera = false;
	}

	public void ShowThirdPartyAchievements()
	{
		Debug.Log("DerbyNetwork: no platform achievements service on this device");
	}

	#endregion

	#region Head to head

	// Queues for a game with the player, equipment and stadium in use; the server answers with the game when it pairs him.
	public void TryJoinGame()
	{
		User user = DatabaseManager.ActiveUser;
		ISFSObject data = new SFSObject();
		data.PutInt("stadium_id", user.StadiumUsed);
		data.PutUtfString("game_mode", GameMode.GetGameMode().ToString());
		// The equipment is four JSON strings in a fixed order (player, bat, glove, cleat), each
		// built with 0 as the third argument.
		data.PutUtfStringArray("equipment", new[] {
			new H2HEquipment(H2HEquipment.eType.Player, user.PlayerUsed, 0).ToJson(),
			new H2HEquipment(H2HEquipment.eType.Bat, user.ActiveBat, 0).ToJson(),
			new H2HEquipment(H2HEquipment.eType.Glove, user.ActiveGlove, 0).ToJson(),
			new H2HEquipment(H2HEquipment.eType.Cleat, user.ActiveCleat, 0).ToJson() });
		Send("join_game_queue", data, reply =>
		{
			// The reply's status picks EnterGameQueueHandler or JoinGameErrorHandler; later game
			// messages arrive through OnExtensionResponse's switch.
			EventHandler<SmartFoxEventArgs> handler = EnterDerbyResponse.CreateFromSFSObject(reply).Status == ResponseStatus.Succeeded ? EnterGameQueueHandler : JoinGameErrorHandler;
			if (handler != null)
			{
				handler(this, new SmartFoxEventArgs(reply));
			}
		});
	}

	public void ExitGameQueue()
	{
		Send("exit_game_queue", null, null);
	}

	public void SendPlayerReadyEvent(int gameId, int playerId)
	{
		Send("player_ready", GameParams(gameId, playerId), null);
	}

	public void SendScore(int gameId, int playerId, int hrTotal, int distanceTotal, int maxDistance)
	{
		// Both score commands track their replies and check them in OnRecordScore.
		Send("send_score", ScoreParams(gameId, playerId, hrTotal, distanceTotal, maxDistance), OnRecordScore);
	}

	public void SendMatchCompleteEvent(int gameId, int playerId, int hrTotal, int distanceTotal, int maxDistance)
	{
		Send("match_complete", ScoreParams(gameId, playerId, hrTotal, distanceTotal, maxDistance), OnRecordScore);
	}

	public void SendSilentGameRelink(int gameId, int playerId, int hrTotal, int distanceTotal, int maxDistance)
	{
		Send("game_relink", ScoreParams(gameId, playerId, hrTotal, distanceTotal, maxDistance), null);
	}

	public void AbortGame(int gameId, int playerId)
	{
		// Sent without a reply handler, so an abort_game message from the server reaches
		// AbortGameHandler instead of a pending entry.
		Send("abort_game", GameParams(gameId, playerId), null);
	}

	void OnRecordScore(ISFSObject reply)
	{
		// When the reply's HackDetected flag is set, the session is closed and OnServerKick is
		// raised; other replies are ignored.
		if (RecordScoreResponse.CreateFromSFSObject(reply).HackDetected)
		{
			sfs.Disconnect();
			if (OnServerKick != null)
			{
				OnServerKick();
			}
		}
	}

	static ISFSObject GameParams(int gameId, int playerId)
	{
		ISFSObject data = new SFSObject();
		data.PutInt("game_id", gameId);
		data.PutInt("player_id", playerId);
		return data;
	}

	/// <summary>
	/// Adds the three score keys to the game_id and player_id pair from GameParams.
	/// </summary>
	static ISFSObject ScoreParams(int gameId, int playerId, int hrTotal, int distanceTotal, int maxDistance)
	{
		ISFSObject data = GameParams(gameId, playerId);
		data.PutInt("hr_total", hrTotal);
		data.PutInt("distance_total", distanceTotal);
		data.PutInt("max_distance", maxDistance);
		return data;
	}

	#endregion

	#region Requests

	/// <summary>
	/// The returned ServerRequest lets the caller cancel it or set a RequestAction.
	/// </summary>
	public ServerRequest SendRedeemPromoCodeRequest(TunablePromoCode promo, string fullCode, Action<PromoCodeResponse> callback)
	{
		ISFSObject data = new SFSObject();
		data.PutUtfString("campaign_id", promo.Id);
		data.PutUtfString("code", fullCode);
		data.PutBool("social", promo.IsSocial);
		return Send("redeem_promo_code", data, reply => callback(PromoCodeResponse.CreateFromSFSObject(reply)));
	}

	public void GetInAppPurchases(List<string> productIds)
	{
		// Goes to the Google billing plugin, not the game server; the results come back through
		// that plugin.
		GoogleIAB.queryInventory(productIds.ToArray());
	}

	public void RecordPlayerPurchase(IIapItem item, Action<RecordPlayerPurchaseResponse> callback)
	{
		ISFSObject data = new SFSObject();
		data.PutUtfString("product_id", item.ProductID);
		data.PutUtfString("name", item.Name);
		// The price goes as RealDollarCost in a float, with the store's display price and country
		// code as strings.
		data.PutFloat("price", item.RealDollarCost);
		data.PutUtfString("display_price", item.DisplayPrice);
		data.PutUtfString("country_code", item.CountryCode);
		Send("record_player_purchase", data, reply => callback(RecordPlayerPurchaseResponse.CreateFromSFSObject(reply)));
	}

	// Sends the player's wallet, collection and records for the server to keep, with what he did while offline.
	public void UpdateUserTrackerData()
	{
		User user = DatabaseManager.ActiveUser;
		ISFSObject data = new SFSObject();
		data.PutUtfString("uu_id", Utilities.GetUniqueDeviceIdentifer());
		data.PutInt("user_coins", user.Coins);
		data.PutInt("user_seltalor", user.SeltaLor);
		// Owned items, stats and records go as lists made by Utilities.ToCSV.
		data.PutUtfString("players_owned", Utilities.ToCSV(user.PlayersOwned));
		data.PutUtfString("bats_owned", Utilities.ToCSV(user.BatsOwned));
		data.PutUtfString("gloves_owned", Utilities.ToCSV(user.GlovesOwned));
		data.PutUtfString("cleats_owned", Utilities.ToCSV(user.CleatsOwned));
		data.PutUtfString("stadiums_owned", Utilities.ToCSV(user.StadiumsOwned));
		data.PutInt("consumables_unlocked", user.ConsumableSlotsUnlocked);
		data.PutUtfString("mp_arcade", Utilities.ToCSV(user.StatsMPArcade));
		data.PutUtfString("sp_arcade", Utilities.ToCSV(user.StatsSPArcade));
		data.PutUtfString("mp_authentic", Utilities.ToCSV(user.StatsMPAuthentic));
		data.PutUtfString("sp_authentic", Utilities.ToCSV(user.StatsSPAuthentic));
		data.PutUtfString("record_mp_arcade", Utilities.ToCSV(user.RecordsArcadeMulti));
		data.PutUtfString("record_sp_arcade", Utilities.ToCSV(user.RecordsArcadeSingle));
		data.PutUtfString("record_mp_authentic", Utilities.ToCSV(user.RecordsAuthenticMulti));
		data.PutUtfString("record_sp_authentic", Utilities.ToCSV(user.RecordsAuthenticSingle));
		// Offline transactions are attached only when already joined; a request queued before
		// login leaves them to the extra update that OnLogin sends.
		if (IsLoggedIn() && OfflineTransactionManager.Instance.HasPendingTransactions)
		{
			data.PutSFSObject("offline_transactions", TransactionTotal.ConvertToSFS(OfflineTransactionManager.Instance.GetAllTransactions()));
		}
		// Every subscriber to UpdateUserTrackerHandler hears the reply, including one subscribed
		// for another request.
		Send("update_user_tracker", data, reply =>
		{
			if (UpdateUserTrackerHandler != null)
			{
				UpdateUserTrackerHandler(UserTrackerResponse.CreateFromSFSObject(reply));
			}
		});
	}

	public void HandleUpdateUserTracker(UserTrackerResponse response)
	{
		// Unsubscribes itself first, so one subscription handles exactly one tracker reply.
		UpdateUserTrackerHandler -= HandleUpdateUserTracker;
		// A popup shows only when the request succeeded and the server flagged the data; other
		// outcomes are silent.
		if (response.Status == ResponseStatus.Succeeded && response.UserTrackerData.hackDetected)
		{
			ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(30004), PopupButtons.OK);
			popup.GetResult(result => popup.Close());
		}
	}

	public ServerRequest GetTournament(Action<TournamentResponse> callback, int tournamentType)
	{
		ISFSObject data = new SFSObject();
		data.PutInt("type", tournamentType);
		return Send("get_tournament", data, reply => callback(TournamentResponse.CreateFromSFSObject(reply)));
	}

	public void UpdateTournamentPlayerStatus(Action<TournamentResponse> callback, int tournamentId, TournamentPlayer.TournamentPlayerStatus status)
	{
		ISFSObject data = new SFSObject();
		data.PutInt("tournament_id", tournamentId);
		data.PutInt("status", (int)status);
		Send("update_tournament_player_status", data, reply => callback(TournamentResponse.CreateFromSFSObject(reply)));
	}

	// The players of a tournament in a reward tier (-1: all), at most limit of them (0: no limit).
	public void GetTournamentPlayers(Action<TournamentPlayerResponse> callback, int tournamentId, int limit, int tier)
	{
		ISFSObject data = new SFSObject();
		data.PutInt("tournament_id", tournamentId);
		data.PutInt("limit", limit);
		data.PutInt("tier", tier);
		Send("get_tournament_players", data, reply => callback(TournamentPlayerResponse.CreateFromSFSObject(reply)));
	}

	public void GetLeaderboard(LeaderboardMode mode, Action<List<LeaderboardRecord>> callback)
	{
		ISFSObject data = new SFSObject();
		data.PutUtfString("mode", mode.ToString());
		// Each element of the reply's records array becomes a LeaderboardRecord.
		Send("get_leaderboard", data, reply => callback(reply.GetSFSArray("records").ToList<LeaderboardRecord>(LeaderboardRecord.CreateFromSFSObject)));
	}

	public void GetPlayerMessages(Action<PlayerMessagesResponse> callback)
	{
		Send("get_player_messages", null, reply => callback(PlayerMessagesResponse.CreateFromSFSObject(reply)));
	}

	public void GetUserTrackerData(Action<UserTrackerResponse> callback)
	{
		Send("get_user_tracker", null, reply => callback(UserTrackerResponse.CreateFromSFSObject(reply)));
	}

	public void CancelServerRequest(ServerRequest request)
	{
		// Removed from pending, so a late reply finds no entry and falls to the switch, which logs
		// commands it doesn't know; a request still in outbox is sent anyway.
		request.Status = RequestStatus.Cancelled;
		pending.RemoveAll(p => p.Request == request);
	}

	// Sends the request now if logged in, else once the login that it starts succeeds; reply gets the server's answer.
	ServerRequest Send(string command, ISFSObject data, Action<ISFSObject> reply)
	{
		ServerRequest request = new ServerRequest();
		// Only requests with a reply handler are tracked; the others never reach Complete, so
		// their RequestAction is never called.
		if (reply != null)
		{
			pending.Add(new PendingRequest { Command = command, Request = request, Reply = reply });
		}
		ExtensionRequest extensionRequest = new ExtensionRequest(command, data);
		if (IsLoggedIn())
		{
			sfs.Send(extensionRequest);
		}
		else
		{
			// Queued for OnLogin; Connect(false) also turns off connection error popups for this
			// attempt.
			outbox.Add(extensionRequest);
			Connect(false);
		}
		return request;
	}

	// A request is answered: it is done, and its action is told whether it succeeded.
	static void Complete(ServerRequest request, bool success)
	{
		// Completed marks the end of the request either way; the outcome reaches only
		// RequestAction.
		request.Status = RequestStatus.Completed;
		if (request.RequestAction != null)
		{
			request.RequestAction(success);
		}
	}

	void OnExtensionResponse(BaseEvent e)
	{
		string command = (string)e.Params["cmd"];
		ISFSObject data = (ISFSObject)e.Params["params"];
		// The first pending entry with the same command is taken, so two in-flight requests of one
		// command pair with their replies in the order they were sent.
		PendingRequest request = pending.Find(p => p.Command == command);
		if (request != null)
		{
			pending.Remove(request);
			// Success means the reply's result string is ok; RequestAction runs before the reply
			// handler.
			Complete(request.Request, data.GetUtfString("result") == "ok");
			request.Reply(data);
			return;
		}
		EventHandler<SmartFoxEventArgs> handler = null;
		// Messages the server pushes unasked, or replies no entry waits for, are routed by command
		// to the game events.
		switch (command)
		{
			case "game_queue_timeout": handler = GameQueueTimeoutHandler; break;
			case "enter_game": handler = EnterGameHandler; break;
			case "game_data_update": handler = GameDataUpdateHandler; break;
			case "game_ready": handler = GameReadyHandler; break;
			case "game_start": handler = GameStartHandler; break;
			case "game_end": handler = GameEndHandler; break;
			case "abort_game": handler = AbortGameHandler; break;
			case "game_relink": handler = GameRelinkHandler; break;
			case "game_expired": handler = GameExpiredHandler; break;
			// Applied directly; it raises no event.
			case "admin_config": ApplyConfig(data); break;
			default: Debug.LogWarning("DerbyNetwork: unexpected '" + command + "' from the server"); break;
		}
		if (handler != null)
		{
			handler(this, new SmartFoxEventArgs(data));
		}
	}

	#endregion
}
