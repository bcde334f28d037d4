/*
 * Keeps the player's inbox as one in-memory list of InboxMessage objects and stores it as XML.
 * InitFromXml fills the list, and it has to run before any other member that reads m_allMessages,
 * because that field stays null until then. Messages enter through TryAddMessage, which checks for
 * duplicates, and UpdateInbox drops messages that are out of their active window or were read more
 * than 30 days ago. Deleting a message only flags it, but its interstitial id is remembered so it
 * is not added again. Changes are saved through DatabaseManager.UserDb.SaveList.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class InboxManager
	{
		public static readonly string OLD_INBOX_ELEMENT = "InboxMessages";
		public static readonly string INBOX_ELEMENT = "Inbox";
		/// <summary>
		/// XML element names; ToXml and InitFromXml must agree on them so a saved inbox loads back.
		/// </summary>
		public static readonly string DELETED_INTERSTIAL_IDS_ELEMENT = "DeletedInterstitialIds";
		public static readonly string MESSAGE_ELEMENT = "Message";
		
		/// <summary>
		/// Created on first access. The constructor loads nothing, so the message list is still
		/// null until InitFromXml is called.
		/// </summary>
		private static InboxManager instance;
		public static InboxManager Instance
		{
			get {
				if (instance == null)
				{
					instance = new InboxManager();
				}

				return instance;
			}
		}

		/// <summary>
		/// Interstitial ids of messages the player deleted. They are persisted so
		/// ShouldInterstitialBeAddedToInbox keeps refusing them.
		/// </summary>
		private List<int> deletedInterstitialIds = new List<int>();
		private List<InboxMessage> m_allMessages;
		/// <summary>
		/// Builds a new list on each call. Changing the list does not change the inbox, but the
		/// message objects are the same ones the inbox holds.
		/// </summary>
		public List<InboxMessage> CurrentMessages { get { return m_allMessages.Where(message => !message.deleted).ToList(); } }
		
		/// <summary>
		/// Does not call UpdateInbox first, so unread messages outside their active window are
		/// still counted until the next prune.
		/// </summary>
		public int UnreadMassageCount()
		{
			int count = 0;
			foreach (InboxMessage message in m_allMessages)
			{
				if (!message.deleted && message.unread)
				{
					count++;
				}
			}

			return count;
		}
		
		/// <summary>
		/// Uses the same test as UnreadMassageCount but stops at the first match.
		/// </summary>
		public bool HasUnreadMessages()
		{
			foreach (InboxMessage message in m_allMessages)
			{
				if (!message.deleted && message.unread)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Deleted messages are marked too. MarkAsRead keeps the existing ReadDate of messages that
		/// were already read, so their 30-day timers are not restarted.
		/// </summary>
		public void MarkAllMessagesAsRead()
		{
			foreach (InboxMessage message in m_allMessages)
			{
				message.MarkAsRead();
			}
			
			DatabaseManager.UserDb.SaveList();
		}
		
		/// <summary>
		/// Handles only the legacy packReward field. It returns true once the reward popup is
		/// requested and does not set collected itself. Messages built by the XML constructor
		/// always have packReward None, so for them this returns false.
		/// </summary>
		public bool CollectMessageReward(InboxMessage message)
		{
			if (message.packReward != PackData.PackType.None && message.collected == false)
			{		
				RewardManager.Instance.ShowPackReward(message.packReward, message.packName, null);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Removal happens in a second pass because removing from m_allMessages while enumerating
		/// it would throw InvalidOperationException.
		/// </summary>
		public void UpdateInbox()
		{
			List<InboxMessage> toRemove = new List<InboxMessage>();
			foreach (InboxMessage message in m_allMessages)
			{
				if (!message.IsActive() || message.ReadPeriodExpired())
				{
					toRemove.Add(message);
				}
			}

			foreach (InboxMessage message in toRemove)
			{
				m_allMessages.Remove(message);
			}
		}

		/// <summary>
		/// Prunes before filtering so expired messages are never returned.
		/// </summary>
		public List<InboxMessage> UnreadMessages()
		{
			UpdateInbox();
			return m_allMessages.Where(message => !message.deleted && message.unread).ToList();
		}

		public List<InboxMessage> ReadMessages()
		{
			UpdateInbox();
			return m_allMessages.Where(message => !message.deleted && !message.unread).ToList();
		}

		//Make sure we don't add any dulpicate interstital messages
		private bool InterstitialMessageExists(InboxMessage message)
		{
			// Deleted messages also match, so a deleted interstitial is not added again while it
			// is still in the list.
			InboxMessage currentInterstitialMessage = m_allMessages.FirstOrDefault(m => m.interstitialId == message.interstitialId);
			return currentInterstitialMessage != null;
		}

		//Make sure we don't add any dulpicate server messages base on serverId
		private bool ServerMessageExists(InboxMessage message)
		{
			// Only called for server messages, whose serverId is at least 0, so the -1 default of
			// local messages never matches.
			InboxMessage currentInterstitialMessage = m_allMessages.FirstOrDefault(m => m.serverId == message.serverId);
			return currentInterstitialMessage != null;
		}
		
		/// <summary>
		/// A negative id marks a new message (every Add method and ParseFromSFS set -1). It is
		/// deduplicated by interstitialId or serverId and skips the id lookup. A basic or pack
		/// message with id -1 is always inserted, with no active check. A message with an id of 0
		/// or more is added only if it is active and no message with the same id exists.
		/// </summary>
		public void TryAddMessage(InboxMessage message)
		{
			if (message.id < 0)
			{
				if (message.messageType == InboxMessage.MessageType.Interstitial && InterstitialMessageExists(message))
				{
					return;
				}

				//Don't need duplicate serverMessage
				if (message.IsServerMessage())
				{
					// A server message that is not yet active, or has ended, is dropped rather
					// than stored for later.
					if (ServerMessageExists(message) || !message.IsActive())
					{
						return;
					}
				}
				
				// Inserting at index 0 keeps the newest messages first.
				m_allMessages.Insert(0, message);
			}
			else if (message.IsActive())
			{
				InboxMessage currentMessage = m_allMessages.FirstOrDefault(m => m.id == message.id);
				if (currentMessage == null)
				{
					// If it's an interstitial, don't show the inbox card
					// if the interstitial has not reached its display date yet
					if (message.messageType == InboxMessage.MessageType.Interstitial && !InterstitialManager.Instance.InterstitialExists(message.interstitialId))
					{
						return;
					}

					m_allMessages.Insert(0, message);
				}
			}
		}

		/// <summary>
		/// messageType stays Basic and the dates keep their open defaults, so the message is active
		/// and TryAddMessage always inserts it.
		/// </summary>
		public void AddBasicMessage(string title, string message)
		{
			InboxMessage inboxMessage = new InboxMessage();
			inboxMessage.title = title;
			inboxMessage.message = message;
			inboxMessage.id = -1;
			TryAddMessage(inboxMessage);
		}

		public void AddPackMessage(string pack, string title, string message)
		{
			AddPackMessage(new List<string>() { pack }, title, message);
		}

		/// <summary>
		/// When title is empty, packs must hold at least one entry because packs[0] is read.
		/// Example with no title: ["Drip Pack"] gives "You've earned a free pack!", and three packs
		/// give "You've earned 3 packs!".
		/// </summary>
		public void AddPackMessage(List<string> packs, string title, string message)
		{
			InboxMessage inboxMessage = new InboxMessage();
			inboxMessage.messageType = InboxMessage.MessageType.Pack;
			inboxMessage.id = -1;

			if (!string.IsNullOrEmpty(title))
			{
				inboxMessage.title = title;
			} 
			else if (packs.Count > 1)
			{
				inboxMessage.title = string.Format("You've earned {0} packs!", packs.Count);
			}
			else
			{
				inboxMessage.title = string.Format("You've earned a {0} pack!", packs[0].Replace(" Pack", string.Empty).Replace("Drip", "free"));
			}
				
			inboxMessage.message = message;
			inboxMessage.packs = packs;
			TryAddMessage(inboxMessage);			
			BottomNav.RefreshAllButtons();
		}

		/// <summary>
		/// Returns true only when no stored message has this interstitialId and the player never
		/// deleted one with it.
		/// </summary>
		public bool ShouldInterstitialBeAddedToInbox(int interstitialId)
		{
			bool interstitialExists = m_allMessages.Exists(x => x.interstitialId == interstitialId);	// If the inbox message already exists, we do not need to add it again
			bool interstitialDeleted = deletedInterstitialIds.Contains(interstitialId);
			return !(interstitialExists || interstitialDeleted);
		}
		
		/// <summary>
		/// Copies the interstitial's display window into StartDate and EndDate, so IsActive and
		/// UpdateInbox follow that window.
		/// </summary>
		public InboxMessage AddInterstitialMessage(TunableInterstitial interstitial)
		{
			InboxMessage inboxMessage = new InboxMessage 
			{ 
				id = -1, 
				messageType = InboxMessage.MessageType.Interstitial, 
				title = interstitial.DisplayTitle, 
				message = string.Empty, 
				interstitialId = interstitial.Id,
				StartDate = interstitial.DisplayStartDate,
				EndDate = interstitial.DisplayEndDate
			};
		
			TryAddMessage(inboxMessage);
			return inboxMessage;
		}

		public InboxMessage AddInterstitialMessage(int interstitialId, string title, string message)
		{
			InboxMessage inboxMessage = new InboxMessage 
			{ 
				id = -1, 
				messageType = InboxMessage.MessageType.Interstitial,
				title = title, 
				message = message, 
				interstitialId = interstitialId,
				ReadDate = TimeUtil.Now()
			};
			
			TryAddMessage(inboxMessage);
			return inboxMessage;
		}
		
		/// <summary>
		/// Each branch needs the message type. Interstitial shows the interstitial and runs the
		/// callback at once. Pack opens the card packs, first showing an OK popup when there is
		/// text. Any other type shows a popup and runs the callback without waiting for OK.
		/// </summary>
		public void PerformMessageAction(InboxMessage message, Action callback = null)
		{
			if (message.messageType == InboxMessage.MessageType.Interstitial)
			{
				if (InterstitialManager.Instance != null)
				{
					InterstitialManager.Instance.ShowInterstitialById(message.interstitialId);
				}
				if (callback != null)
				{
					callback();
				}
			}
			else if (message.messageType == InboxMessage.MessageType.Pack)
			{
				Action ShowPacks = () =>
				{
					// Set inside ShowPacks, so when a text popup is shown first, collected changes
					// only after OK is pressed.
					message.collected = true;
					if (message.packs != null && message.packs.Count > 0)
					{
						// The message is deleted only once the card-pack popup finishes, and only
						// when there are packs to open.
						PopupFactory.OpenCardPacks(message.packs, () => DeleteMessage(message));
					}

					if (callback != null)
					{
						callback();
					}
				};

				if (string.IsNullOrEmpty(message.message))
				{
					ShowPacks();
				}
				else
				{
					var popup = PopupFactory.CreateModalPopup(message.message, message.title, PopupButtons.OK);
					popup.GetResult((result) =>
					{
						popup.Close();
						ShowPacks();
					});
				}
			}
			else
			{
				var popup = PopupFactory.CreateModalPopup(message.message, message.title, PopupButtons.OK);
				popup.GetResult((result) =>
				{
					popup.Close();
				});

				if (callback != null)
				{
					callback();
				}
			}
			
			// This save runs before any popup result arrives. State changed inside the popup
			// callbacks is written by a later save, such as the one in DeleteMessage.
			DatabaseManager.UserDb.SaveList();
		}
		
		/// <summary>
		/// The collected flag stops a second opening. Nothing is saved or deleted here.
		/// </summary>
		public bool TryCollectPackReward(InboxMessage message)
		{
			if (!message.collected)
			{
				message.collected = true;
				PopupFactory.OpenCardPacks(message.packs, () => { });
				return true;
			}

			return false;
		}
		/// <summary>
		/// Soft delete: the message stays in m_allMessages and in the XML with deleted set to 1
		/// until UpdateInbox prunes it. Its interstitial id is recorded only if the message is in
		/// the list and has an id other than -1, and each id is recorded at most once.
		/// </summary>
		public void DeleteMessage(InboxMessage message)
		{
			message.deleted = true;
			if (m_allMessages.Contains(message))
			{
				if(message.interstitialId != -1)
				{
					if(!deletedInterstitialIds.Contains(message.interstitialId))
					{
						deletedInterstitialIds.Add(message.interstitialId);
					}
				}
			}
			DatabaseManager.UserDb.SaveList();
		}

		/// <summary>
		/// A null element gives an empty inbox. If there is no DeletedInterstitialIds element, the
		/// ids already in memory are kept.
		/// </summary>
		public void InitFromXml(XElement xmlElement)
		{
			m_allMessages = new List<InboxMessage>();
			if (xmlElement != null)
			{
				XElement deletedInterstitialIdsElem = xmlElement.Element(DELETED_INTERSTIAL_IDS_ELEMENT);
				if (deletedInterstitialIdsElem != null)
				{
					string deletedInterstitialIdsStr = deletedInterstitialIdsElem.Value;
					// Expects comma-separated integers, as ToXml writes them. "3,7" becomes [3,
					// 7]. int.Parse throws on any other text, including an empty value.
					string[] strArr = deletedInterstitialIdsStr.Split(',');
					deletedInterstitialIds = strArr.Select(int.Parse).ToList();
				}

				IEnumerable<XElement> messages = xmlElement.Elements(MESSAGE_ELEMENT);
				foreach (XElement message in messages)
				{
					m_allMessages.Add(InboxMessage.FromXML(message));
				}
			}
			// Prunes right after loading so stale saved messages are dropped at once.
			UpdateInbox();
		}
		
		public XElement ToXml()
		{
			XElement xml = new XElement(INBOX_ELEMENT);
			// The ids element is written only when the list is non-empty, which InitFromXml treats
			// the same as a missing element.
			if(deletedInterstitialIds.Count > 0)
			{
				xml.Add(new XElement(DELETED_INTERSTIAL_IDS_ELEMENT, string.Join(",", Array.ConvertAll(deletedInterstitialIds.ToArray(), x => x.ToString()))));
			}
			foreach (InboxMessage message in m_allMessages)
			{
				xml.Add(message.ToXml());
			}
			
			return xml;
		}
	}

	/// <summary>
	/// A plain data record. Its fields are public and set directly by InboxManager and the parsers.
	/// </summary>
	[Serializable]
	public class InboxMessage
	{
		public enum MessageType
		{
			Basic,
			Pack,
			Interstitial
		}
		
		public MessageType messageType;
		public int id;
		public string title;
		public string message;	
		public bool deleted;

		public PackData.PackType packReward;
		public bool collected;

		/// <summary>
		/// -1 means the message did not come from the server (see IsServerMessage).
		/// </summary>
		public int serverId = -1;
		public bool unread = true;
		public string packName = string.Empty;
		public List<string> packs = new List<string>();
		public DateTime MessageDate = TimeUtil.Now();
		/// <summary>
		/// MinValue until MarkAsRead sets it.
		/// </summary>
		public DateTime ReadDate = DateTime.MinValue;
		/// <summary>
		/// With the default dates a message counts as active: MinValue is before now and MaxValue
		/// is never before now.
		/// </summary>
		public DateTime StartDate = DateTime.MinValue;
		public DateTime EndDate = DateTime.MaxValue;

		// Used by Interstitial type messages
		public int interstitialId = -1;

		public InboxMessage()
		{

		}

		/// <summary>
		/// Missing attributes fall back to the field defaults, except that a missing messageDate
		/// becomes the load time. id, serverId and interstitialId use int.Parse, so non-numeric
		/// values throw. Dates are parsed with the invariant culture, matching ToXml.
		/// </summary>
		public InboxMessage(XElement elem)
		{
			id = elem.Attribute("id") == null ? -1 : int.Parse(elem.Attribute("id").Value);
			serverId = elem.Attribute("serverId") == null ? -1 : int.Parse(elem.Attribute("serverId").Value);
			messageType = elem.Attribute("messageType") == null ? MessageType.Basic : (MessageType)Enum.Parse(typeof(MessageType), elem.Attribute("messageType").Value);
			title = elem.Attribute("title") == null ? string.Empty : elem.Attribute("title").Value;
			message = elem.Attribute("message") == null ? string.Empty : elem.Attribute("message").Value;
			unread = elem.Attribute("unread") == null ? true : elem.Attribute("unread").Value == "1";
			deleted = elem.Attribute("deleted") == null ? false : elem.Attribute("deleted").Value == "1";
			packReward = elem.Attribute("packReward") == null ? PackData.PackType.None : PackData.ParsePackLevel(elem.Attribute("packReward").Value);
			packName = elem.Attribute("packName") == null? string.Empty : elem.Attribute("packName").Value;
			packs = elem.Attribute("packs") == null ? new List<string>() : Utilities.ParseList(elem.Attribute("packs").Value);

			// For backwards compatibility with the legacy "Pack Reward" format
			if (packReward != PackData.PackType.None)
			{
				// A Custom reward adds its packName; any other reward adds its enum name.
				// packReward is then cleared, so the legacy reward is carried only in packs.
				packs.Add(packReward == PackData.PackType.Custom ? packName : packReward.ToString());
				packReward = PackData.PackType.None;
				packName = string.Empty;
			}

			collected = elem.Attribute("collected") == null ? false : elem.Attribute("collected").Value == "1";
			interstitialId = elem.Attribute("interstitialId") == null ? -1 : int.Parse(elem.Attribute("interstitialId").Value);
			StartDate = elem.Attribute("start") == null ? DateTime.MinValue : DateTime.Parse(elem.Attribute("start").Value, CultureInfo.InvariantCulture);
			EndDate = elem.Attribute("end") == null ? DateTime.MaxValue : DateTime.Parse(elem.Attribute("end").Value, CultureInfo.InvariantCulture);
			MessageDate = elem.Attribute("messageDate") == null ? TimeUtil.Now() : DateTime.Parse(elem.Attribute("messageDate").Value, CultureInfo.InvariantCulture);
			ReadDate = elem.Attribute("readDate") == null ? DateTime.MinValue : DateTime.Parse(elem.Attribute("readDate").Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Clears the legacy reward as well, so CollectMessageReward returns false afterwards.
		/// </summary>
		public void SetCollected()
		{
			packReward = PackData.PackType.None;
			collected = true;
		}
		
		public bool IsServerMessage()
		{
			return serverId >= 0;
		}

		/// <summary>
		/// The start is exclusive and the end inclusive: a message that starts exactly now is not
		/// active yet, and one that ends exactly now still is.
		/// </summary>
		public bool IsActive()
		{
			return (DateTime.Compare(StartDate, TimeUtil.Now()) < 0) && !(DateTime.Compare(EndDate, TimeUtil.Now()) < 0);
		}

		/// <summary>
		/// True only when both bounds are set. A message with just an end date returns false.
		/// </summary>
		public bool HasExpiration()
		{
			return (DateTime.Compare(StartDate, DateTime.MinValue) > 0) && (DateTime.Compare(EndDate, DateTime.MaxValue) < 0);
		}

		/// <summary>
		/// Negative once EndDate has passed. With the default MaxValue it is a very large span.
		/// </summary>
		public TimeSpan TimeRemaining()
		{
			return EndDate.Subtract(TimeUtil.Now());
		}
		public TimeSpan ActiveTimePeriod()
		{
			return EndDate.Subtract(StartDate);
		}

		/// <summary>
		/// ReadDate is set only on the first read, so later calls do not extend the 30-day window.
		/// </summary>
		public void MarkAsRead()
		{
			if (unread)
			{
				unread = false;
				ReadDate = TimeUtil.Now();
			}
		}

		/// <summary>
		/// Example: a message read on day 0 expires once the time passes day 30. The next
		/// UpdateInbox then removes it. Unread messages never expire this way.
		/// </summary>
		public bool ReadPeriodExpired()
		{
			return !unread && DateTime.Compare(ReadDate.AddDays(30), TimeUtil.Now()) < 0;
		}

		public override string ToString()
		{
			return string.Format("[InboxMessage type: {0}, title: {1}, message: {2}, isActive: {3}]", messageType.ToString(), title, message, IsActive());
		}

		/// <summary>
		/// Uses the same attribute names the XML constructor reads. Every field is written,
		/// including the cleared legacy packReward.
		/// </summary>
		public XElement ToXml()
		{
			XElement xml = new XElement(InboxManager.MESSAGE_ELEMENT);
			xml.SetAttributeValue("id", id.ToString());
			xml.SetAttributeValue("serverId", serverId.ToString());
			xml.SetAttributeValue("messageType", messageType.ToString());
			xml.SetAttributeValue("title", title);
			xml.SetAttributeValue("message", message);
			xml.SetAttributeValue("unread", unread ? "1" : "0");
			xml.SetAttributeValue("deleted", deleted ? "1" : "0");
			xml.SetAttributeValue("packReward", packReward.ToString());
			xml.SetAttributeValue("packName", packName);
			xml.SetAttributeValue("packs", Utilities.ToCSV<string>(packs));
			xml.SetAttributeValue("collected", collected ? "1" : "0");
			xml.SetAttributeValue("interstitialId", interstitialId.ToString());
			xml.SetAttributeValue("start", StartDate.ToString(CultureInfo.InvariantCulture));
			xml.SetAttributeValue("end", EndDate.ToString(CultureInfo.InvariantCulture));
			xml.SetAttributeValue("messageDate", MessageDate.ToString(CultureInfo.InvariantCulture));
			xml.SetAttributeValue("readDate", ReadDate.ToString(CultureInfo.InvariantCulture));
			return xml;
		}

		public static InboxMessage FromXML(XElement elem)
		{
			return new InboxMessage(elem);
		}

		// Parse From SFS
		public static InboxMessage ParseFromSFS(Sfs2X.Entities.Data.ISFSObject sfsObject)
		{
			if (sfsObject == null)
				return null;

			InboxMessage inboxMessage = new InboxMessage();
			inboxMessage.id = -1;
			inboxMessage.serverId = sfsObject.GetInt("serverId");
			inboxMessage.messageType = sfsObject.GetUtfString("messageType") == null ? InboxMessage.MessageType.Basic : (InboxMessage.MessageType)Enum.Parse(typeof(InboxMessage.MessageType), sfsObject.GetUtfString("messageType"));
			inboxMessage.title = sfsObject.GetUtfString("title");
			inboxMessage.message = sfsObject.GetUtfString("message");
			inboxMessage.packs = sfsObject.GetUtfStringArray("packs") == null? new List<string>() : sfsObject.GetUtfStringArray("packs").ToList();
			string sDate = sfsObject.GetUtfString("StartDate");
			string eDate = sfsObject.GetUtfString("EndDate");
			inboxMessage.StartDate = String.IsNullOrEmpty(sDate) ? DateTime.MinValue : Convert.ToDateTime(sDate);
			inboxMessage.EndDate = String.IsNullOrEmpty(eDate) ? DateTime.MaxValue : Convert.ToDateTime(eDate);

			// Every server message arrives as fresh: unread, not deleted, not collected, and dated
			// at the time of parsing.
			inboxMessage.unread = true;
			inboxMessage.deleted = false;
			inboxMessage.collected = false;
			inboxMessage.interstitialId = sfsObject.GetInt("interstitialId");
			inboxMessage.MessageDate = TimeUtil.Now();
			inboxMessage.ReadDate = DateTime.MinValue;

			return inboxMessage;
		}
	}
}
