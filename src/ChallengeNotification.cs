/*
 * A Unity component that tracks the logged-in user's multiplayer challenge games, keeps per-mode
 * counts of games awaiting the user, and announces new challenges in a popup. Awake publishes the
 * component through a static instance. Update polls login state each frame: with no cached user
 * and an active login it calls GetGamesForUser, and on logout it resets all cached data.
 * GetGamesForUser marks a query pending and restarts a 30-second timer that Update expires, and
 * ForceRefreshGames acts only while no query is pending. Accepting the popup switches to
 * multiplayer play and requests login, then chooses a screen by the result.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using CYVERA.Network;

public class ChallengeNotification : MonoBehaviour
{
	#region public events
	
	public delegate void DataLoadedHandler();
	public event DataLoadedHandler OnDataLoadedHandler = null;
	
	#endregion

	#region private data
	
	/// <summary>
	/// Once the counter passes this many seconds, Update clears the pending-query flag so
	/// ForceRefreshGames can act again.
	/// </summary>
	private const float kRequestTimeoutAfterSeconds = 30f;
	
	private static ChallengeNotification instance = null;
	
	private bool m_dataLoaded;
	private bool m_showPopupWhenReady = false;
	
	/// <summary>
	/// -1 means no user is cached; Update reloads on it and ShowPopup returns early on it.
	/// </summary>
	private int m_cachedUserId = -1;
	
	private bool m_getAllUserGamesCalled = false;
	private float m_queryCounter = 0f;
	
	List<GameInfo>	m_allGamesForUser = new List<GameInfo>();
	List<GameInfo>	m_newGamesForUser = new List<GameInfo>();
	/// <summary>
	/// Only logout in Update clears this, so ForceRefreshGames keeps already-announced games from
	/// being announced again.
	/// </summary>
	List<int>		m_userNotifiedGames = new List<int>(); // Private List used to track which games the User has been notified about.
	
	/// <summary>
	/// Indexed by the integer value of eGameMode.
	/// </summary>
	int[]			m_yourTurnGamesByMode = new int[3];
				
	#endregion
	
	#region public properties
	
	public static ChallengeNotification Instance
	{
		get { return instance; }
	}
	
	public bool DataLoaded
	{
		get { return m_dataLoaded; }
	}
	
	public bool ShowPopupWhenReady
	{
		set
		{
			m_showPopupWhenReady = value;
		}
	}
	
	#endregion

	#region unity interface
	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		// Calling GetGamesForUser caches the user ID, so this branch stops firing once an ID other
		// than -1 is cached.
		if (m_cachedUserId == -1)
		{
			// We should be logged in at this point, find out who we are.
			if (DerbyNetwork.Instance.IsLoggedInToCyveraAccount() || DerbyNetwork.Instance.IsLoggedInToFacebook())
				GetGamesForUser();
		}
		else
		{
			// Check to see if we're still a valid logged in user, if not, reset member data.
			if (m_cachedUserId != -1 && !DerbyNetwork.Instance.IsLoggedInToCyveraAccount() && !DerbyNetwork.Instance.IsLoggedInToFacebook())
			{
				m_dataLoaded = false;
				m_cachedUserId = -1;
				
				m_allGamesForUser.Clear();
				m_newGamesForUser.Clear();
				m_userNotifiedGames.Clear();
				Array.Clear(m_yourTurnGamesByMode, 0, m_yourTurnGamesByMode.Length);
			}
		}
		
		// Update game query timeout event.
		m_queryCounter += Time.deltaTime;

		// Check for game query timeout. Re-enable query called event.
		if (m_getAllUserGamesCalled && m_queryCounter > kRequestTimeoutAfterSeconds)
			m_getAllUserGamesCalled = false;
	}
	#endregion


	#region public methods
	
	/// <summary>
	/// Resetting the cached user makes the next Update reload if the user is still logged in.
	/// </summary>
	public void ForceRefreshGames(bool clearStoredGames)
	{
		if (!m_getAllUserGamesCalled)
		{
			m_cachedUserId = -1;
			
			if (clearStoredGames)
			{
				m_allGamesForUser.Clear();
				m_newGamesForUser.Clear();
				
				Array.Clear(m_yourTurnGamesByMode, 0, m_yourTurnGamesByMode.Length);
			}
		}
	}
	
	/// <summary>
	/// The lookup must run before the RemoveAll below, or the count would never be decremented; any
	/// mode other than Authentic decrements the Live slot.
	/// </summary>
	public void RemoveGame(int gameId)
	{
		m_newGamesForUser.RemoveAll(x => x.GameID == gameId);
		
		GameInfo gameInfo = m_allGamesForUser.Find(x => x.GameID == gameId);
		if (gameInfo != null)
		{
			if (gameInfo.TurnID == DerbyNetwork.Instance.User.ID || gameInfo.IsGameCompleteForOpponent)
			{
				if (gameInfo.GameMode == eGameMode.Authentic)
					m_yourTurnGamesByMode[(int)eGameMode.Authentic]--;
				else
					m_yourTurnGamesByMode[(int)eGameMode.Live]--;			
			}
		}
		
		m_allGamesForUser.RemoveAll(x => x.GameID == gameId);
	}
	
	/// <summary>
	/// Only the count changes; the game lists are left untouched.
	/// </summary>
	public void AddGame(GameInfo gameInfo)
	{
		m_yourTurnGamesByMode[(int)gameInfo.GameMode]++;
	}

	/// <summary>
	/// For example, with 5 cached and the user now 7, the lists are cleared and 7 is cached; a user
	/// ID of -1 stays uncached, so Update calls again next frame.
	/// </summary>
	public void GetGamesForUser()
	{
		// Determine if we need to refresh games data.
		if (DerbyNetwork.Instance.User.ID != m_cachedUserId || DerbyNetwork.Instance.User.ID == -1)
		{
			m_cachedUserId = -1;
			m_dataLoaded = false;
			m_allGamesForUser.Clear();
			m_newGamesForUser.Clear();
		}
		
		if (m_cachedUserId == -1)
		{
			m_cachedUserId = DerbyNetwork.Instance.User.ID;
			if ( DerbyNetwork.Instance.HasInternetConnection() )
			{
				// Without a connection the user is still cached but no query is marked pending.
				m_getAllUserGamesCalled = true;
				m_queryCounter = 0f;
			}
		}
	}

	/// <summary>
	/// When data is not loaded the request is only recorded in the flag rather than shown.
	/// </summary>
	public void ShowChallengesPopup(bool showWhenReady)
	{
		if (!m_dataLoaded)
			m_showPopupWhenReady = true;
		else
			ShowPopup();
	}
	
	public int GetYourTurnCountByMode(eGameMode gameMode)
	{
		return m_yourTurnGamesByMode[(int)gameMode];
	}
	
	public string GetCountDisplayStr(int gamesCount)
	{
		return gamesCount.ToString();
	}
	
	#endregion

	#region private methods
	
	private void ShowPopup()
	{		
		m_showPopupWhenReady = false;
		
		if (m_cachedUserId == -1)
			return;

		int authenticGamesForUser	= 0;
		int liveGamesForUser		= 0;
		bool isThereNewGameData		= false;
		
		// Every new game is counted, even ones already announced; only unseen ones set the flag.
		foreach (GameInfo x in m_newGamesForUser)
		{
			if (x.GameMode == eGameMode.Authentic)
				authenticGamesForUser++;
			else
				liveGamesForUser++;
			
			// Before notifying User, check to see if the User has already been notified about this game.
			if (!m_userNotifiedGames.Contains(x.GameID))
			{
				m_userNotifiedGames.Add(x.GameID);
				isThereNewGameData = true;
			}
		}
		
		// For example, three new games with one unseen give the title "3 NEW CHALLENGES!" and the
		// message naming one player "and 2 others".
		if (isThereNewGameData)
		{
			int gamesForUser = authenticGamesForUser + liveGamesForUser;
			
			// Name and picture come from the first new game, switched to the opponent's when the
			// current user created it.
			string userName = m_newGamesForUser[0].UserName;
			// FB Profile pictures.
			string fbId = m_newGamesForUser[0].User.FacebookID;
			if (m_newGamesForUser[0].UserID == DerbyNetwork.Instance.User.ID)
			{
				userName = m_newGamesForUser[0].OpponentName;
				fbId = m_newGamesForUser[0].Opponent.FacebookID;
			}
			
			string messageStr = "";

			if (gamesForUser > 1)
				messageStr = string.Format("{0} and {1} others have challenged you.", userName, gamesForUser-1);
			else
				messageStr = string.Format("{0} has challenged you.", userName);

			string titleStr = "";

			if (gamesForUser == 1)
				titleStr = string.Format("{0} NEW CHALLENGE!", gamesForUser);
			else
				titleStr = string.Format("{0} NEW CHALLENGES!", gamesForUser);
			
			ChallengePopup popup = PopupFactory.CreateChallengePopup(messageStr, titleStr, fbId, new Vector2(300f, 100f));
			popup.GetResult((result) =>
			{
				if(result == PopupResult.OK)
					GoToMultiplayer();

				popup.Close();
			});
		}// End - Is there new data.
	}
	
	private void GoToMultiplayer()
	{
		GameMode.SetPlayMode(ePlayMode.MultiPlayer);
		DerbyNetwork.Instance.RequestLogin( OnLoginResult, false );
	}
	
	/// <summary>
	/// Success picks the previous SelectGameMode screen, then YearSelect on first boot, then
	/// MainMenu; Cancel goes to MainMenu and Failure shows a modal popup.
	/// </summary>
	private void OnLoginResult(LoginResult result)
	{
		switch ( result )
		{
		case LoginResult.Success:
			
			if (ScreenManager.GetPreviousScreenName() == "SelectGameMode")
				ScreenManager.ShowScreen("SelectGameMode", false);
			else if (DatabaseManager.ActiveUser.FirstBoot)
				ScreenManager.ShowScreen("YearSelect", false);
			else
				ScreenManager.ShowScreen("MainMenu", false);
			
			break;

		case LoginResult.Cancel:

			ScreenManager.ShowScreen( "MainMenu", false );
			break;

		case LoginResult.Failure:
			
			ModalPopup mp = PopupFactory.CreateModalPopup( "Failed to access server.", "Failure", new Vector2(200f,200f), PopupButtons.OK);
			mp.GetResult((popupResult) =>
			{
				mp.Close();
			});
			
			break;
		}
	}
	
	#endregion
}
