/*
 * Builds and maintains the main-menu news feed. The feed is a scrolling list of text entries and
 * ad slots, plus up to three interstitial pips offering bundles or stadiums. OnStart fills
 * m_feedItems from the user's stat records and stored news events. TransitionIn prunes multiplayer
 * entries that don't belong to the logged-in player, then requests fresh player messages. Adding
 * or removing an entry only sets m_updateGridNextFrame; the next OnUpdate re-sorts the list,
 * interleaves ads, renames the objects and repositions the grid.
 */
using CYVERA.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsFeed : ScreenBase
{
	public GameObject m_newsTextPrefab;
	public GameObject m_newsAdPrefab;
	public UIPanel m_newsPanel;
	public UIPanel m_logoPanel;

	//Interstitial pip variables
	[Header("InterstitialPips")]
	[SerializeField]
	private GameObject pipContainer;
	[SerializeField]
	private GameObject pipPrefab;
	/// <summary>
	/// Holds at most three pips. While the list is non-empty, ShowPips builds nothing until
	/// RebuildPips clears it.
	/// </summary>
	List<GameObject>pipObjects = new List<GameObject>();

	private List<INewsFeedItem> m_feedItems;
	/// <summary>
	/// Dirty flag set by every add, delete and destroy callback. OnUpdate consumes it, so many
	/// changes in one frame cause a single re-sort and reposition.
	/// </summary>
	private bool m_updateGridNextFrame = false;
	/// <summary>
	/// Captured at the first refresh, so the width-based shift in OnUpdate is always applied to the
	/// original x and never accumulates.
	/// </summary>
	private float? m_newsPanelBaseX = null;
	/// <summary>
	/// One ad slot follows each run of this many text items.
	/// </summary>
	private int m_showAdEveryXItems = 2;
	/// <summary>
	/// Counts of text and ad objects spawned, compared by CheckForAddNewsAd. Deletions never
	/// decrement them.
	/// </summary>
	private int m_textItemCount = 0;
	private int m_adItemCount = 0;

	//Derby Pro Pips
	public void RebuildPips()
	{
		// Clearing first is required because ShowPips returns early while any pip remains listed.
		foreach(GameObject pipObj in pipObjects)
		{
			NGUITools.Destroy(pipObj);
		}

		pipObjects.Clear();
		ShowPips();
	}

	private void ShowPips()
	{
		if (pipObjects.Count > 0)
			return;
		
		List<ObjectPersistence.TunableInterstitial> interstitials = DatabaseManager.TunableDB.TunableData.Interstitials;
		foreach (ObjectPersistence.TunableInterstitial interstitial in interstitials)
		{
			if (pipObjects.Count >= 3)
				break;
			
			// Qualifies only if flagged active, inside its UTC display window (start inclusive,
			// end exclusive), and targeted at any platform or at the platform name the CMS
			// reports.
			bool isActive = interstitial.Active && interstitial.DisplayStartDate <= DateTime.UtcNow && interstitial.DisplayEndDate > DateTime.UtcNow;
			bool isVisible = interstitial.Platforms == ObjectPersistence.InterstitialTargetPlatformType.Any ||  interstitial.Platforms.ToString().Equals (ContentManagementSystem.CMS.platform);
			//Determine if user still lacks content associated with the pip:
			bool alreadyOwnsContent = false;

			// The flag is true when the user lacks some bundle item or lacks the stadium.
			// Interstitials that are neither bundle nor stadium leave it false and never show.
			if(interstitial.IsBundle)
			{
				alreadyOwnsContent = !IAPBundleManager.UserOwnsAllBundleItems(interstitial.BundleId);
			}
			else if(interstitial.IsStadium)
			{
				alreadyOwnsContent = !DatabaseManager.ActiveUser.OwnsStadium(interstitial.StadiumId);
			}
			
			if (alreadyOwnsContent && isActive && isVisible)
			{
				GameObject pipObject = NGUITools.AddChild(pipContainer, pipPrefab);
				InterstitialPip pip = pipObject.GetComponent<InterstitialPip>();
				pip.OnPipHide += HidePip;
				pip.SetInterstitialData(interstitial, HandlePipClick);
				pipObjects.Add(pipObject);
			}
		}

		pipContainer.GetComponent<UIGrid>().Reposition();
	}

	private void HidePip(InterstitialPip pip)
	{
		// Deactivates rather than destroys, so the pip stays in pipObjects and is not recreated
		// until RebuildPips.
		NGUITools.SetActive(pip.gameObject, false);
		pipContainer.GetComponent<UIGrid>().Reposition();
	}

	private void HandlePipClick(ObjectPersistence.TunableInterstitial interstitialData)
	{
		if (interstitialData.IsBundle)
		{
			InterstitialManager.Instance.ShowInterstitial(interstitialData);
		}
		else if (interstitialData.IsStadium)
		{
			// Stadium ids of zero or below do nothing. Otherwise the game switches to arcade
			// single player before jumping to that stadium.
			if (interstitialData.StadiumId > 0)
			{
				GameMode.SetGameMode(eGameMode.Arcade);
				GameMode.SetPlayMode(ePlayMode.SinglePlayer);
				PregameUI.GoDirectlyToStadium(interstitialData.StadiumId);
			}
		}

	}

	public override void OnStart()
	{
		// Events the user gains later reach NewsEventAddedToUser and are placed on the panel at
		// once.
		DatabaseManager.ActiveUser.m_newsEventAddedCallback = new ObjectPersistence.User.OnNewsEventAdded(NewsEventAddedToUser);
			
		m_feedItems = new List<INewsFeedItem>();

		for (int i = m_newsPanel.transform.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(m_newsPanel.transform.GetChild(i).gameObject);
		}

		// Each stat type except Placed yields up to four record entries, one per combination of
		// the two GetRecord flags, passed on as the Derby/Arcade and single/multiplayer choices.
		// Score skips the pair with the first flag true. Only records above zero are listed.
		foreach (StatsTracker.eStatType statType in Enum.GetValues(typeof(StatsTracker.eStatType)))
		{
			if (statType == StatsTracker.eStatType.Placed)
			{
				continue;
			}

			if (statType != StatsTracker.eStatType.Score)
			{
				DateTime time1;
				float record1 = DatabaseManager.ActiveUser.GetRecord(statType, true, true, out time1);
				DateTime time2;
				float record2 = DatabaseManager.ActiveUser.GetRecord(statType, true, false, out time2);

				if (record1 > 0)
				{
					BuildAndAddRecordNewsText(GetRecordTypeString(statType), time1, record1, true, true);
				}
				if (record2 > 0)
				{
					BuildAndAddRecordNewsText(GetRecordTypeString(statType), time2, record2, true, false);
				}
			}

			DateTime time3;
			float record3 = DatabaseManager.ActiveUser.GetRecord(statType, false, true, out time3);
			DateTime time4;
			float record4 = DatabaseManager.ActiveUser.GetRecord(statType, false, false, out time4);

			if (record3 > 0)
			{
				BuildAndAddRecordNewsText(GetRecordTypeString(statType), time3, record3, false, true);
			}
			if (record4 > 0)
			{
				BuildAndAddRecordNewsText(GetRecordTypeString(statType), time4, record4, false, false);
			}
		}

		foreach (NewsEvent newsEvent in DatabaseManager.ActiveUser.NewsEvents)
		{
			BuildAndAddNewsText(newsEvent, false);
		}

		m_feedItems.Sort();
		// A feed shorter than m_showAdEveryXItems still gets one ad, timed 1 ms before the last
		// sorted item.
		if (m_feedItems.Count < m_showAdEveryXItems)
		{
			NewsFeedAdItem item = new NewsFeedAdItem();
			if (m_feedItems.Count != 0)
				item.Time = m_feedItems[m_feedItems.Count - 1].Time.AddMilliseconds(-1);
			m_feedItems.Add(item);
		}
		// Iterates a copy because CheckForAddNewsAd appends to m_feedItems, which would break
		// enumeration of the live list if AddToFeed leads there.
		var ts = m_feedItems.ToList();
		foreach (INewsFeedItem feedItem in ts)
		{
			feedItem.AddToFeed(this);
		}
	}

	public override void TransitionIn()
	{
		// Walks backwards because DeleteNewsFeedItem removes entries from m_feedItems.
		for (int i = m_feedItems.Count - 1; i >= 0; i--)
		{
			if (m_feedItems[i].EventType.IsMPEvent())
			{
				PlayerMessage message = PlayerMessage.CreateFromString(m_feedItems[i].MetaData.MetaData);
				// && binds tighter than ||, so an entry is deleted when the user is logged in to
				// neither account, or when its message names another player id.
				if(DerbyNetwork.Instance.IsLoggedInToCyveraAccount() == false && DerbyNetwork.Instance.IsLoggedInToFacebook() == false
				   || message.PlayerId != DerbyNetwork.Instance.User.ID)
				{
					DeleteNewsFeedItem(m_feedItems[i]);
				}
			}
		}

		if (DerbyNetwork.Instance.IsLoggedInToCyveraAccount () == true || DerbyNetwork.Instance.IsLoggedInToFacebook () == true)
		{
			if (DerbyNetwork.Instance.HasInternetConnection ()) {
				// Results arrive later in GetPlayerMessagesHandler.
				DerbyNetwork.Instance.GetPlayerMessages (GetPlayerMessagesHandler);
			}
		}
		base.TransitionIn();

		ShowPips();
		m_logoPanel.gameObject.SetActive(true);
	}
	
	public override void TransitionOut()
	{
		base.TransitionOut();
		m_logoPanel.gameObject.SetActive(false);
	}

	private void GetPlayerMessagesHandler(PlayerMessagesResponse response)
	{
		if (response.Status == NetworkLib.ResultStatus.Ok)
		{
			List<PlayerMessage> messages = response.Messages;
			if (messages != null &&
				messages.Count > 0)
			{
				foreach (PlayerMessage message in messages)
				{
					// Every message passes the metadata duplicate check, so refetching on each
					// TransitionIn does not repeat entries.
					bool addedItem = BuildAndAddNetworkNewsText(message);
					if (addedItem)
					{
						m_updateGridNextFrame = true;
					}
				}
			}
		}
	}

	public void AddCollectRewardMessage(string text, int gameID, int playerID)
	{
		// Shaped like a server message, with id 0 and local time, so it can go through
		// BuildAndAddNetworkNewsText.
		PlayerMessage message = new PlayerMessage();
		message.MessageId = 0;
		message.PlayerId = playerID;
		message.GameId = gameID;
		message.Type = NewsEvent.eEventType.MPGameComplete;
		message.Message = text;
		message.Timestamp = DateTime.Now;
		
		bool addItem = true;
		// Skips adding when a game-complete entry for the same game and player already exists,
		// even if text or time differ.
		List<INewsFeedItem> itemsWithType = m_feedItems.Where(item => item.MetaData.Type == message.Type).ToList();
		foreach (INewsFeedItem item in itemsWithType)
		{
			PlayerMessage existingMessage = PlayerMessage.CreateFromString(item.MetaData.MetaData);
			if (existingMessage.GameId == message.GameId &&
				existingMessage.PlayerId == message.PlayerId)
			{
				addItem = false;
				break;
			}
		}
		
		if (addItem)
		{
			bool addedItem = BuildAndAddNetworkNewsText(message);
			if (addedItem)
			{
				m_updateGridNextFrame = true;
			}
		}
	}
	
	public override void OnUpdate()
	{
		if (m_updateGridNextFrame == true)
		{
			m_updateGridNextFrame = false;
			RenameAllNewsFeedItems();
			m_newsPanel.GetComponent<UIGrid>().Reposition();

			Vector3 position = m_newsPanel.gameObject.transform.localPosition;
			if (!m_newsPanelBaseX.HasValue)
				m_newsPanelBaseX = position.x;
			// Shifts left by half the width beyond 480 dips, then right by 16: at 568 dips, x
			// becomes base − 44 + 16 = base − 28.
			position.x = m_newsPanelBaseX.Value - (ScreenManager.ScreenDipWidth - 480.0f) / 2.0f;
			position.x += 16.0f;
			m_newsPanel.gameObject.transform.localPosition = position;
			
			float animateTime = 999.0f;
			SpringPanel.Begin(m_newsPanel.gameObject, position, animateTime);
		}
	}
	
	//This function maintains the list sort order
	private void RenameAllNewsFeedItems()
	{
		// Text items are sorted, and the next unused ad follows every m_showAdEveryXItems-th one.
		// Names are zero-padded (newsItem0000, newsItem0001…) so name order matches list order.
		// With 5 texts, 3 ads and X = 2 the result is t0 t1 a0 t2 t3 a1 t4, and a2 is destroyed.
		List<INewsFeedItem> textItems = new List<INewsFeedItem>();
		List<INewsFeedItem> adItems = new List<INewsFeedItem>();
		//sort items
		foreach (INewsFeedItem item in m_feedItems)
		{
			if(item.EventType == NewsEvent.eEventType.Ad)
			{
				adItems.Add(item);
			}
			else
			{
				textItems.Add(item);
			}
		}
		m_feedItems.Clear();
		textItems.Sort();
		int adItemIndex = 0;
		int itemIndex = 0;
		//add all items
		for(int j = 0; j < textItems.Count; ++j)
		{
			textItems[j].NewsGameObject.name = "newsItem" + (itemIndex++).ToString("D4");
			m_feedItems.Add(textItems[j]);
			if (((j + 1) % m_showAdEveryXItems == 0) && (adItemIndex < adItems.Count))
			{
				adItems[adItemIndex].NewsGameObject.name = "newsItem" + (itemIndex++).ToString("D4");
				m_feedItems.Add(adItems[adItemIndex++]);
			}
		}
		//no ads were added
		if((adItemIndex == 0) && (adItems.Count > 0))
		{
			// With fewer texts than X the loop places no ad, so the first ad goes last: one text
			// and one ad give t0 a0.
			adItems[adItemIndex].NewsGameObject.name = "newsItem" + (itemIndex++).ToString("D4");
			m_feedItems.Add(adItems[adItemIndex++]);
		}
		//destroy extra ads
		for (;adItemIndex < adItems.Count; adItemIndex++)
		{
			// Leftover ads were already cleared from m_feedItems and are now destroyed.
			UnityEngine.Object.Destroy(adItems[adItemIndex].NewsGameObject);
		}
	}

	private void NewsEventAddedToUser(NewsEvent newsEvent)
	{	
		BuildAndAddNewsText(newsEvent, true);
	}

	private string GetRecordTypeString(StatsTracker.eStatType recordType)
	{
		// Unlisted types give an empty string.
		string typeString = string.Empty;
		switch (recordType)
		{
		case StatsTracker.eStatType.HRStreak:
			typeString = "Home Run Streak";
			break;
		case StatsTracker.eStatType.HRTotal:
			typeString = "Home Run Total";
			break;
		case StatsTracker.eStatType.LongestHR:
			typeString = "Longest Home Run";
			break;
		case StatsTracker.eStatType.Placed:
			typeString = "Placed";
			break;
		case StatsTracker.eStatType.Score:
			typeString = "Score";
			break;
		case StatsTracker.eStatType.TotalDistance:
			typeString = "Total Distance";
			break;
		}
		return typeString;
	}

	private void BuildAndAddNewsText(NewsEvent newsEvent, bool addToFeed)
	{
		// Shows only the largest nonzero unit of the event's age. Under a minute shows 1 MIN AGO,
		// 90 minutes gives 1 HOUR AGO, and 3 days 5 hours gives 3 DAYS AGO.
		TimeSpan diff = DateTime.Now - newsEvent.m_displayTime;
		string dateString = string.Empty;
		string countString = string.Empty;
		if (diff.Days == 0) // If past hour, we show diff in minutes
		{
			if (diff.Hours == 0)
			{
				int minutes = diff.Minutes < 1 ? 1 : diff.Minutes;
				countString = minutes.ToString();
				dateString = "MIN" + (minutes == 1 ? " " : "S ") + "AGO";
			}
			else
			{
				countString = diff.Hours.ToString();
				dateString = "HOUR" + (diff.Hours == 1 ? " " : "S ") + "AGO";
			}
		}
		else
		{
			countString = diff.Days.ToString();
			dateString = "DAY" + (diff.Days == 1 ? " " : "S ") + "AGO";
		}
		
		INewsFeedItem item = new NewsFeedTextItem(newsEvent, dateString, countString);
		m_feedItems.Add(item);

		// OnStart passes false and places items after sorting. Later arrivals pass true and appear
		// at once.
		if (addToFeed == true)
		{
			item.AddToFeed(this);
		}
	}

	private bool BuildAndAddNetworkNewsText(PlayerMessage message)
	{
		bool addedItem = false;
		NewsMetaData newMetaData = new NewsMetaData(message);
		// The return value tells callers whether anything new needs a grid refresh.
		if (m_feedItems.Any(item => item.MetaData.Equals(newMetaData)) == false)
		{
			string text = message.Message;
			NewsEvent newsItem = new NewsEvent(text, message.Timestamp.ToLocalTime(), newMetaData, 
			                                   message.Timestamp.ToLocalTime().AddYears(2000));
			BuildAndAddNewsText(newsItem, true);
			addedItem = true;
		}
		return addedItem;
	}

	private void BuildAndAddRecordNewsText(string recordType, DateTime timeStamp, float record, bool isAuthentic, bool isSinglePlayer)
	{
		string recordString = record.ToString();
		// Matched by display label, so only Longest Home Run gets the ft suffix.
		if (recordType == GetRecordTypeString(StatsTracker.eStatType.LongestHR))
		{
			recordString += " ft";
		}
		string gameMode = (isAuthentic) ? "Derby " : "Arcade ";
		string playMode = (isSinglePlayer) ? "Single Player " : "Multiplayer ";
		string text = gameMode + playMode + "Record for " + recordType + " : " + recordString;

		NewsEvent newsEvent = new NewsEvent(text, timeStamp, new NewsMetaData(NewsEvent.eEventType.NewRecord, string.Empty), null);
		BuildAndAddNewsText(newsEvent, false);
	}

	public GameObject AddNewsText(NewsFeedTextItem textItem)
	{
		GameObject newsObject = NGUITools.AddChild(m_newsPanel.gameObject, m_newsTextPrefab);
		newsObject.transform.localScale = Vector3.one;
		newsObject.GetComponent<NewsFeedText>().Setup(textItem, NewsFeedItemDestroyed);
		NGUITools.SetActive(newsObject, true);
		
		m_updateGridNextFrame = true;
		m_textItemCount++;
		// A new text item may bring an ad timed 1 ms before it, so the two sort together.
		CheckForAddNewsAd(textItem.Time);

		return newsObject;
	}

	public GameObject AddNewsAd(Texture2D adTexture, string link)
	{
		GameObject newsObject = GameObject.Instantiate(m_newsAdPrefab);
		newsObject.transform.parent = m_newsPanel.transform;
		newsObject.transform.localScale = Vector3.one;
		newsObject.GetComponent<MainMenuAd>().SetupAd(adTexture, link, NewsFeedItemDestroyed);
		//For some reason sometimes this localPosition.z gets reset to some value > 0?
		Vector3 position = newsObject.transform.localPosition;
		// The object is instantiated and reparented by hand, so scale is reset and z forced to 0
		// before activation.
		position.z = 0;
		newsObject.transform.localPosition = position;
		NGUITools.SetActive(newsObject, true);
		
		m_updateGridNextFrame = true;
		m_adItemCount++;

		return newsObject;
	}

	private void CheckForAddNewsAd(DateTime time)
	{
		// An ad is due when the text count is a multiple of X and the integer quotient differs
		// from the ads made. With 4 texts, 1 ad and X = 2, the quotient is 2 ≠ 1, so one is added.
		if ((m_textItemCount % m_showAdEveryXItems == 0) &&
		    (Mathf.RoundToInt(m_textItemCount / m_showAdEveryXItems) != m_adItemCount))
		{
			NewsFeedAdItem item = new NewsFeedAdItem();
			item.Time = time.AddMilliseconds(-1);
			m_feedItems.Add(item);
			item.AddToFeed(this);
		}
	}

	public void DeleteNewsFeedItem(NewsMetaData metaData)
	{
		// Unexpected counts are logged, but every match is still deleted.
		var feedItems = m_feedItems.FindAll(nfi => nfi.MetaData.Equals(metaData));
		if (feedItems.Count == 0)
		{
			Debug.LogError("Found no news feed items to delete");
		}
		else if (feedItems.Count > 1)
		{
			Debug.LogError("Found multiple news feed items to delete");
		}

		foreach (INewsFeedItem feedItem in feedItems)
		{
			DeleteNewsFeedItem(feedItem);
		}
	}

	public void DeleteNewsFeedItem(INewsFeedItem item)
	{
		GameObject.Destroy(item.NewsGameObject);
		m_feedItems.Remove(item);
		// Also asks the active user to drop the news event with this metadata.
		DatabaseManager.ActiveUser.RemoveNewsEvent(item.MetaData);
		
		m_updateGridNextFrame = true;
	}

	public void DeleteNewsFeedItemByGameId(int gameId)
	{
		// Only multiplayer entries are parsed and matched by game id.
		var feedItems = m_feedItems.FindAll(nfi => nfi.MetaData.Type.IsMPEvent() && PlayerMessage.CreateFromString(nfi.MetaData.MetaData).GameId == gameId);
		if (feedItems.Count == 0)
		{
			Debug.LogError("Found no news feed items to delete");
		}
		
		foreach (INewsFeedItem feedItem in feedItems)
		{
			DeleteNewsFeedItem(feedItem);
		}
	}

	public void DeleteNewsFeedItemByMessageId(int messageId)
	{
		// Deletes only the first item whose parsed message id matches.
		var feedItems = m_feedItems.Find(nfi => PlayerMessage.CreateFromString(nfi.MetaData.MetaData).MessageId == messageId);
		if (feedItems == null)
		{
			Debug.LogError("Found no news feed item to delete");
			return;
		}
		DeleteNewsFeedItem(feedItems);
	}

	public void DeleteCollectRewardMessage(int gameId)
	{
		// Removes every game-complete entry for the game, with no error when none exist.
		List<INewsFeedItem> itemsWithType = m_feedItems.FindAll(nfi => nfi.MetaData.Type == NewsEvent.eEventType.MPGameComplete && PlayerMessage.CreateFromString(nfi.MetaData.MetaData).GameId == gameId);
		foreach (INewsFeedItem item in itemsWithType)
		{
			DeleteNewsFeedItem(item);
		}
	}

	private void NewsFeedItemDestroyed()
	{
		// Given to spawned text and ad objects, so their destruction also schedules a refresh.
		m_updateGridNextFrame = true;
	}
}
