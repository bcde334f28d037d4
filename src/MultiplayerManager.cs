/*
 * Runs a client's head-to-head match against the DerbyNetwork server. The one shared instance
 * subscribes to the server callbacks when it is created. It keeps the current match in activeGame
 * and moves it to completedGame when the server ends or aborts the match, or when the local wait
 * after the round runs out. Local calls such as RequestNewGame, MarkPlayerReady,
 * UpdateLocalPlayerScore and CheckForMatchComplete send requests to the server. The server
 * handlers refresh the match from the message's "game_data" object and raise the public events
 * that screens listen to. A per-frame handler counts the clock down locally, a 35-second coroutine
 * aborts a match that never starts, and serverConnected tracks connection loss so the local score
 * can be relinked after a reconnect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using ContentManagementSystem;
using CYVERA.Analytics;
using CYVERA.Network;



public class MultiplayerManager
{
	/// <summary>
	/// Raised after a local score change; GameDataServerUpdateEvent is raised instead when the
	/// server pushes new game data.
	/// </summary>
	public event Action<HeadToHeadGame> GameDataUpdateEvent;
	public event Action<HeadToHeadGame> GameDataServerUpdateEvent;
	/// <summary>
	/// Raised every frame while a match exists, with SecondsRemaining once the match has started
	/// and round_duration_seconds before that.
	/// </summary>
	public event Action<int> GameTimeUpdateEvent;
	public event Action LocalPlayerReadyEvent;
	public event Action<HeadToHeadGame> GameReadyEvent;
	public event Action<HeadToHeadGame> GameStartEvent;
	public event Action<HeadToHeadGame> GameEndEvent;
	public event Action<HeadToHeadGame> GameAbortEvent;
	public event Action LocalPlayerCompleteEvent;

	public bool isInActiveGame;
	public bool isInPlayerQueue;
	public bool isRelinking;
	/// <summary>
	/// Seconds counted since the local final score was sent; it is reset on game start and when
	/// that score is sent.
	/// </summary>
	float roundEndTimer;
	/// <summary>
	/// Starts true, turns false when the connection drops, and turns true again only in OnReLogin.
	/// </summary>
	private bool serverConnected = true;

	public bool IsGameActive { get { return activeGame != null; } }
	public bool IsGameStarted { get { return activeGame != null && activeGame.is_started; } }
	/// <summary>
	/// time_remaining is in milliseconds, because OnUpdate subtracts deltaTime * 1000, so the match
	/// counts as timed out once that countdown reaches zero or below.
	/// </summary>
	public bool IsGameTimedOut { get { return activeGame != null && activeGame.is_started && activeGame.time_remaining <= 0; } }

	public HeadToHeadGame ActiveGame { get { return activeGame; } }
	public HeadToHeadGame CompletedGame { get { return completedGame; } }


	/// <summary>
	/// Null whenever no match is in progress; the end, abort and local-end paths move it to
	/// completedGame before clearing it.
	/// </summary>
	HeadToHeadGame activeGame;
	HeadToHeadGame completedGame;

	// misc
	ModalPopup serverReconnectPopup;

	// methods
	public void RequestNewGame()
	{
		DerbyNetwork.Instance.TryJoinGame();
        AnalyticsManager.Track(EventNames.Multiplayer_TryEnterGame);
    }

	public void ExitGameQueue()
	{
		DerbyNetwork.Instance.ExitGameQueue();
	}

	/// <summary>
	/// With a match in progress this only asks the server to abort, and OnAbortGame does the
	/// teardown when the reply comes. Without a match the player can only be queued, so it leaves
	/// the queue and returns to the main menu.
	/// </summary>
	public void AbortMultiplayer( bool selfAbort = false )
	{
		if( activeGame != null )
		{
			activeGame.self_aborted = selfAbort;
			DerbyNetwork.Instance.AbortGame( activeGame.id, activeGame.localPlayerId );
		}
		else
		{
			ExitGameQueue();	// why not
			ScreenManager.ShowScreen( "MainMenu", false );
            AnalyticsManager.Track( EventNames.Multiplayer_CancelGameQueue );
        }
	}

	// Used for when we don't tap the ABORT button
	public void ForfeitGame()
	{
		// Sends the same server abort as AbortMultiplayer but leaves self_aborted untouched and
		// logs a forfeit instead.
		if( activeGame != null )
		{
			DerbyNetwork.Instance.AbortGame( activeGame.id, activeGame.localPlayerId );
			AnalyticsManager.Track( EventNames.Multiplayer_Forfeit );
		}
	}
		
	/// <summary>
	/// The local ready flag is set even after the start, because GameTimeoutCheck reads it. The
	/// server message and LocalPlayerReadyEvent only go out before the match has started.
	/// </summary>
	public void MarkPlayerReady()
	{
		Debug.Log( "--> MARK PLAYER READY" );
		if( activeGame != null )
		{
			activeGame.GetLocalPlayer().isReady = true;

			if( activeGame.is_started )
				return;

			DerbyNetwork.Instance.SendPlayerReadyEvent( activeGame.id, activeGame.localPlayerId );

			if( LocalPlayerReadyEvent != null )
				LocalPlayerReadyEvent();
		}
	}

	/// <summary>
	/// Needs activeGame to be set, since it indexes players directly. The UI event always fires,
	/// but the score reaches the server only when SetScore reports a change and the clock has not
	/// yet run out.
	/// </summary>
	public void UpdateLocalPlayerScore( int homeRuns, int distanceTotal, int longestHr )
	{
		Debug.Log( string.Format( "--> Score: {0}, dist: {1}, long: {2}", homeRuns, distanceTotal, longestHr ) );
		var localPlayer = activeGame.players[ activeGame.localPlayerId ];
		bool valueChanged = localPlayer.SetScore( homeRuns, distanceTotal, longestHr );

		if( GameDataUpdateEvent != null )
			GameDataUpdateEvent( activeGame );

		if( !IsGameTimedOut && valueChanged )
			DerbyNetwork.Instance.SendScore( activeGame.id, activeGame.localPlayerId, localPlayer.hr_total, localPlayer.distance_total, localPlayer.max_distance );
	}

	/// <summary>
	/// Called once per frame, since it accumulates Time.deltaTime, and returns true from the moment
	/// the clock runs out. The first such call sends the final score once, guarded by
	/// local_player_complete. Later calls add to roundEndTimer and end the match with local data
	/// once more than 15 seconds pass without a server end, about 900 calls at 60 fps.
	/// </summary>
	public bool CheckForMatchComplete()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine( "********" );
		sb.AppendLine( "CheckForMatchComplete" );
		if( IsGameTimedOut )
		{
			sb.AppendLine( "--> Match is complete" );
			if( !activeGame.local_player_complete )
			{
				sb.AppendLine( "--> Sending Match Complete!" );
				var localPlayer = activeGame.GetLocalPlayer();
				DerbyNetwork.Instance.SendMatchCompleteEvent( activeGame.id, activeGame.localPlayerId, localPlayer.hr_total, localPlayer.distance_total, localPlayer.max_distance );
				activeGame.local_player_complete = true;
				if( LocalPlayerCompleteEvent != null )
					LocalPlayerCompleteEvent();

				// If the connection was already lost when the final score was sent, the player is
				// prompted to reconnect so the relink below can resend it.
				if( !serverConnected )
					ShowServerReconnectMessage();

				roundEndTimer = 0;
			}
			else
			{
				roundEndTimer += Time.deltaTime;
				sb.AppendLine( "Round over. Wait time: " + roundEndTimer );
				if( roundEndTimer > 15.0f )
				{
					EndGameWithLocalData();
				}

			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// On OK, a connection that is still down escalates to the popup that offers Cancel, while a
	/// restored connection resends the local totals through a silent relink.
	/// </summary>
	void ShowServerReconnectMessage()
	{
		var msg = "Unable to connect to server. Please check your network connection and try again";

		serverReconnectPopup = PopupFactory.CreateModalErrorPopup( msg, PopupButtons.OK );
		serverReconnectPopup.GetResult( result =>
			{
				serverReconnectPopup.Close();
				if( !serverConnected )		// didn't happen?  then retry
					ShowServerReconnectWithAbortMessage();
				else if(activeGame != null)
				{
					var local_player = activeGame.players[ activeGame.localPlayerId];
					DerbyNetwork.Instance.SendSilentGameRelink( activeGame.id, activeGame.localPlayerId, local_player.hr_total, local_player.distance_total, local_player.max_distance);
				}
			});
	}

	/// <summary>
	/// OK reopens this same popup for as long as the connection stays down, so the player keeps
	/// retrying until it returns or they choose Cancel.
	/// </summary>
	void ShowServerReconnectWithAbortMessage()
	{
		var msg = "Unable to connect to server. Please check your network connection and try again. If the issue persists, press CANCEL to return to the main menu.";

		serverReconnectPopup = PopupFactory.CreateModalErrorPopup( msg, PopupButtons.OKCancel );
		serverReconnectPopup.GetResult( result =>
			{
				serverReconnectPopup.Close();
				if( result == PopupResult.OK )		// didn't happen?  then retry
				{
					if( !serverConnected )
						ShowServerReconnectWithAbortMessage();
					else if( activeGame != null )
					{
						var local_player = activeGame.players[ activeGame.localPlayerId ];
						DerbyNetwork.Instance.SendSilentGameRelink( activeGame.id, activeGame.localPlayerId, local_player.hr_total, local_player.distance_total, local_player.max_distance );
					}
				}
				else
				{
					PlayerPrefs.SetString( "OverrideDefaultScreen", "MainMenu" );
					ScreenManager.LoadToFrontEnd();
				}
			} );
	}

	void CloseServerErrorPopup()
	{
		if( serverReconnectPopup != null )
			serverReconnectPopup.Close();
	}

	#region listeners # server

	/// <summary>
	/// Runs from the constructor and hooks every server callback, plus the per-frame OnUpdate, to
	/// this instance.
	/// </summary>
	void AddServerListeners()
	{
		DerbyNetwork.Instance.EnterGameQueueHandler += OnEnterGameQueue;
		DerbyNetwork.Instance.GameQueueTimeoutHandler += OnGameQueueTimeout;
		DerbyNetwork.Instance.JoinGameErrorHandler += OnJoinGameError;
		DerbyNetwork.Instance.EnterGameHandler += OnEnterGame;
		DerbyNetwork.Instance.GameDataUpdateHandler += OnGameDataUpdate;
		DerbyNetwork.Instance.GameStartHandler += OnGameStart;
		DerbyNetwork.Instance.GameReadyHandler += OnGameReady;
		DerbyNetwork.Instance.GameEndHandler += OnGameEnd;
		DerbyNetwork.Instance.AbortGameHandler += OnAbortGame;
		DerbyNetwork.Instance.GameRelinkHandler += OnGameRelink;
		DerbyNetwork.Instance.GameExpiredHandler += OnGameExpired;

		DerbyNetwork.Instance.OnServerKick += HandleOnServerKick;
		DerbyNetwork.Instance.OnSilentReconnectSuccess += HandleSilentReconnectSuccess;
		DerbyNetwork.Instance.ServerConnectionLostEvent += HandleServerConnectionLost;


		CoroutineUtil.AddUpdateHandler( OnUpdate );
	}

	/// <summary>
	/// Ignored when no match is active; otherwise the expired game is closed through the normal
	/// server-end path.
	/// </summary>
	private void OnGameExpired( object sender, SmartFoxEventArgs e )
	{
		if( activeGame != null )
		{
			Debug.Log( "GAME EXPIRED!!!!" );
			// handle this like a game end
			OnGameEnd( sender, e );
		}
	}

	/// <summary>
	/// Subtracts whole milliseconds each frame, so a 0.0166 s frame removes 16 ms from
	/// time_remaining.
	/// </summary>
	private void OnUpdate()
	{
		if( activeGame != null )
		{
			if( activeGame.is_started )
			{
				// count this baby down
				activeGame.time_remaining -= Mathf.FloorToInt( Time.deltaTime * 1000f );
				if( GameTimeUpdateEvent != null )
					GameTimeUpdateEvent( activeGame.SecondsRemaining );
			}
			else if( GameTimeUpdateEvent != null )
				GameTimeUpdateEvent( activeGame.round_duration_seconds );
		}
	}

	void HandleServerConnectionLost()
	{
		serverConnected = false;
	}

	/// <summary>
	/// The relink waits for the next SmartFoxConnectedAction, because the login has to finish
	/// before the game can be rejoined.
	/// </summary>
	void HandleSilentReconnectSuccess()
	{
		DerbyNetwork.Instance.SmartFoxConnectedAction += OnReLogin;
	}

	/// <summary>
	/// Unsubscribes itself so it runs once per reconnect. It sets serverConnected whatever the
	/// success flag says.
	/// </summary>
	void OnReLogin( bool success )
	{
		DerbyNetwork.Instance.SmartFoxConnectedAction -= OnReLogin;
		serverConnected = true;

		// A relink is sent only for a match that is still live. After the final score has gone
		// out, the reconnect popup handles resending instead.
		if( activeGame != null && !activeGame.aborted && !activeGame.local_player_complete)
		{
			var local_player = activeGame.players[ activeGame.localPlayerId ];
			DerbyNetwork.Instance.SendSilentGameRelink( activeGame.id, activeGame.localPlayerId, local_player.hr_total, local_player.distance_total, local_player.max_distance );
		}
	}

	/// <summary>
	/// Raises the abort event with activeGame as it stands, which may be null, and does not clear
	/// it.
	/// </summary>
	void HandleOnServerKick()
	{
		if( GameAbortEvent != null )
			GameAbortEvent( activeGame );

		CloseServerErrorPopup();
	}

	/// <summary>
	/// Stops the 35-second timeout so a match that has become ready is not aborted later.
	/// </summary>
	void OnGameReady( object sender, SmartFoxEventArgs e )
	{
		Debug.Log( "GAME READY" );

		if( timeoutRoutine != null )
			CoroutineUtil.KillRoutine( timeoutRoutine );

		activeGame.UpdateGameInfoFromServerData( e.Value.GetSFSObject( "game_data" ) );

		if( GameReadyEvent != null )
			GameReadyEvent( activeGame );

		AnalyticsManager.Track( EventNames.Multiplayer_GameStarted );
		AnalyticsManager.LogGameStart();
	}

	/// <summary>
	/// OnEnterGame rebuilds activeGame from the same game_data, reloads the stadium and starts a
	/// fresh timeout check, just as on a first entry.
	/// </summary>
	void OnGameRelink( object sender, SmartFoxEventArgs e )
	{
		// initialize the game with the new state
		activeGame = new HeadToHeadGame( e.Value.GetSFSObject( "game_data" ) );
		activeGame.SetLocalPlayer( DerbyNetwork.Instance.User.ID );

		// set the state and handle it as though we just entered as nothing changed
		OnEnterGame( sender, e );
	}

	/// <summary>
	/// Used when the server's end message never arrives. The winner is computed locally with
	/// CalculateWinner, and the victory pack is granted on the client. The null guard stops a
	/// second end once activeGame has been cleared.
	/// </summary>
	void EndGameWithLocalData()
	{
		if( activeGame == null )
			return;

		completedGame = activeGame;
		activeGame = null;

		completedGame.CalculateWinner();
		if( completedGame.LocalPlayerVictory() )
		{
			// awards the player any rewards they would have gotten for winning.  server would have awarded them in end_game message, but we aren't getting it.
			completedGame.VictoryPack = RewardManager.Instance.AddMultiplayerVictoryPack();
		}

		if( GameEndEvent != null )
			GameEndEvent( completedGame );

        AnalyticsManager.Track( EventNames.Multiplayer_GameComplete );
        AchievementsManager.Instance.EvaluateMultiplayerGameResultsFE(completedGame.LocalPlayerVictory());

		CloseServerErrorPopup();
	}

	/// <summary>
	/// Clearing activeGame stops the local countdown and the round-end polling. The stored rating
	/// changes only when the server reports a positive post_match_rating.
	/// </summary>
	void OnGameEnd( object sender, SmartFoxEventArgs e )
	{
		Debug.Log( "OnGameEnd" );

		if( activeGame == null )
			return;

		activeGame.UpdateGameInfoFromServerData( e.Value.GetSFSObject( "game_data" ) );

		completedGame = activeGame;
		activeGame = null;

		if( completedGame.GetLocalPlayer() != null && completedGame.GetLocalPlayer().post_match_rating > 0 )
			DerbyNetwork.Instance.User.Rating = completedGame.GetLocalPlayer().post_match_rating;

		completedGame.VerifyLocalWinner();
		if( completedGame.LocalPlayerVictory() )
		{
			completedGame.VictoryPack = RewardManager.Instance.AddMultiplayerVictoryPack();
		}

		if( GameEndEvent != null )
			GameEndEvent( completedGame );

        AnalyticsManager.Track( EventNames.Multiplayer_GameComplete );
        AchievementsManager.Instance.EvaluateMultiplayerGameResultsFE(completedGame.LocalPlayerVictory());

		CloseServerErrorPopup();
	}

	/// <summary>
	/// Needs activeGame to be set. An abort grants no victory pack and evaluates no achievements,
	/// unlike the end paths.
	/// </summary>
	void OnAbortGame( object sender, SmartFoxEventArgs e )
	{
		Debug.Log( "ABORT GAME!" );
		activeGame.UpdateGameInfoFromServerData( e.Value.GetSFSObject( "game_data" ) );
		activeGame.aborted = true;

		completedGame = activeGame;

		activeGame = null;

		if( GameAbortEvent != null )
			GameAbortEvent( completedGame );

		CloseServerErrorPopup();
	}

	void OnGameStart( object sender, SmartFoxEventArgs e )
	{
		// Reset so that each new round gets the full 15-second wait for the server's end message.
		roundEndTimer = 0;
		activeGame.UpdateGameInfoFromServerData( e.Value.GetSFSObject( "game_data" ) );
		if( GameStartEvent != null )
			GameStartEvent( activeGame );
	}

	void OnGameDataUpdate( object sender, SmartFoxEventArgs e )
	{
		activeGame.UpdateGameInfoFromServerData( e.Value.GetSFSObject( "game_data" ) );
		if( GameDataServerUpdateEvent != null )
			GameDataServerUpdateEvent( activeGame );
	}

	void OutputGameStats()
	{
		string output = string.Empty;
		output += "Time: " + activeGame.SecondsRemaining;
		output += "\n";
		foreach( var player in activeGame.players )
		{
			output += string.Format( "P {0}: {1} HR, {2} Tot. {3} Max", player.Key, player.Value.hr_total, player.Value.distance_total, player.Value.max_distance );
			output += "\n";
		}
	}

	/// <summary>
	/// The load start time is taken before the stadium load begins, so OnStadiumLoadComplete can
	/// enforce the minimum loading-screen time.
	/// </summary>
	void OnEnterGame( object sender, SmartFoxEventArgs evt )
	{
		// initial udpate
		Debug.Log( "OnEnterGame" );

		activeGame = new HeadToHeadGame( evt.Value.GetSFSObject( "game_data" ) );
		activeGame.SetLocalPlayer( DerbyNetwork.Instance.User.ID );

		ScreenManager.GetLoadedScreen<JoinGameScreen>( "JoinGameScreen" ).ShowGameInfo( activeGame );
		stadiumLoadStartTime = Time.time;

		DatabaseManager.ActiveUser.StadiumUsed = activeGame.stadium_id;
		CMS.Instance.LoadStadiumAssetBundle( DatabaseManager.ActiveUser.StadiumUsed, OnStadiumLoadComplete );
		timeoutRoutine = CoroutineUtil.RunRoutine( GameTimeoutCheck() );

		AnalyticsManager.Track( EventNames.Multiplayer_GameCreated );
	}

	/// <summary>
	/// After 35 seconds, a live match whose local player is not ready, or which has not started, is
	/// aborted through the server.
	/// </summary>
	IEnumerator GameTimeoutCheck()
	{
		yield return new WaitForSeconds( 35f );

		if( activeGame != null && !activeGame.aborted )
		{
			if( !activeGame.GetLocalPlayer().isReady || !activeGame.is_started )
			{
				AbortMultiplayer();
				AnalyticsManager.Track( EventNames.Multiplayer_GameTimeout );
			}
		}
	}

	float stadiumLoadStartTime;
	UnityEngine.Coroutine timeoutRoutine;

	/// <summary>
	/// Keeps the loading screen up for at least 5 seconds. A 2-second load waits 3 more seconds
	/// before LoadGameScene and hides the loading panel in the meantime; a load of 5 seconds or
	/// more proceeds at once.
	/// </summary>
	void OnStadiumLoadComplete()
	{
		float timeTaken = Time.time - stadiumLoadStartTime;
		float minTimeOnLoadScreen = 5.0f;
		if( timeTaken < minTimeOnLoadScreen )
		{
			CoroutineUtil.FireAfterDelay( LoadGameScene, minTimeOnLoadScreen - timeTaken );
			ScreenManager.GetLoadedScreen<JoinGameScreen>( "JoinGameScreen" ).HideLoadingPanel();
		}
		else
			LoadGameScene();
	}

	void LoadGameScene()
	{
		ScreenManager.GetLoadedScreen<JoinGameScreen>( "JoinGameScreen" ).ProceedToGame();
	}

	void OnJoinGameError( object sender, SmartFoxEventArgs evt )
	{
		Debug.Log( "JoinGameError!" );
		ScreenManager.ShowScreen( "MainMenu", false );

		CloseServerErrorPopup();
	}

	void OnEnterGameQueue( object sender, SmartFoxEventArgs evt )
	{
		Debug.Log( "OnEnterPlayerQueue" );
	}

	/// <summary>
	/// The popup only closes itself when dismissed, and the main menu is shown straight away
	/// without waiting for it.
	/// </summary>
	void OnGameQueueTimeout( object sender, SmartFoxEventArgs e )
	{
		Debug.Log( "OnGameQueueTimeout!" );
		// show a popup, exit the player queue
		var popup = PopupFactory.CreateModalPopup( "Unable to find an opponent.  Please try again later.", PopupButtons.OK );
		popup.GetResult( result =>
			{
				popup.Close();
			} );
		ScreenManager.ShowScreen( "MainMenu", false );
        
        AnalyticsManager.Track( EventNames.Multiplayer_GameQueueTimeout );
    }
	#endregion

	#region singleton
	/// <summary>
	/// Created lazily on first access; creating it subscribes the server listeners.
	/// </summary>
	static MultiplayerManager instance;
	public static MultiplayerManager Instance
	{
		get
		{
			if( instance == null )
				instance = new MultiplayerManager();

			return instance;
		}
	}

	public MultiplayerManager() 
	{
		AddServerListeners();
	}
		
	#endregion
}
