// The news area's scene objects in the front end: the inbox and the news feed wired as their scene holds them (lists,
// detail views, item prefabs), and the interstitial manager with its interstitial prefab.
using System.Linq;
using ObjectPersistence;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// As with the network screens, only the front end scene group is wired. The interstitial
	/// manager is a new root object, not one found in the scene.
	/// </summary>
	static partial void BuildNewsScreens(string scene)
	{
		if (scene != "FrontEndScreenGroup")
			return;
		WireInbox(Object.FindObjectsOfType<Inbox>().Last());
		WireNewsFeed(Object.FindObjectsOfType<NewsFeed>().Last());
		BuildInterstitialManager();
	}

	// Prefabs stay under an inactive holder: only their copies wake.
	private static GameObject Prefabs(GameObject owner)
	{
		// Child reuses an existing Prefabs child, so calling this twice on one owner gives the
		// same holder; for example, Prefabs on the ranking box yields Box/Prefabs.
		GameObject holder = Child(owner, "Prefabs");
		holder.SetActive(false);
		return holder;
	}

	private static void WireInbox(Inbox inbox)
	{
		GameObject list = Child(inbox.gameObject, "List");
		list.AddComponent<UIWidget>();
		// The List object carries both a UIWidget and the InboxWidget that Widget adds, and
		// listContainer holds the InboxWidget.
		Set(inbox, "listContainer", Widget(list));
		// Unread and read lists are separate children, List/Unread and List/Read, each with its
		// own empty label, scroll view and inactive row template.
		Set(inbox, "unreadMessageList", MessageList(list, "Unread"));
		Set(inbox, "readMessageList", MessageList(list, "Read"));
		Set(inbox, "unreadCountPip", Label(list, "UnreadCount", ""));

		InboxMessageBasic basic = DetailView<InboxMessageBasic>(inbox, "BasicMessage", InboxMessage.MessageType.Basic);
		DetailLabels(basic);

		InboxMessagePack pack = DetailView<InboxMessagePack>(inbox, "PackMessage", InboxMessage.MessageType.Pack);
		DetailLabels(pack);
		CardPack image = Child(pack.gameObject, "Pack").AddComponent<CardPack>();
		Set(image, "packTexture", Child(image.gameObject, "Texture").AddComponent<UITexture>());
		Set(image, "packNameLabel", Label(image.gameObject, "Name", ""));
		// activeGlow holds a bare GameObject, not a component.
		Set(image, "activeGlow", Child(image.gameObject, "Glow"));
		Set(pack, "packImage", image);
		Set(pack, "packFlare", Child(pack.gameObject, "Flare"));
		Set(pack, "rightBox", Child(pack.gameObject, "RightBox").AddComponent<UIWidget>());
		ClaimButtons(pack);

		// The interstitial view does not get DetailLabels: it gets only its expiration clock, its
		// image and the claim controls.
		InboxMessageInterstitial offer = DetailView<InboxMessageInterstitial>(inbox, "InterstitialMessage", InboxMessage.MessageType.Interstitial);
		Set(offer, "messageExpiration", Clock(offer.gameObject, "Expiration"));
		Set(offer, "interstitialGraphic", Child(offer.gameObject, "Image").AddComponent<UITexture>());
		ClaimButtons(offer);

		// The detail views are stored in the order basic, pack, interstitial.
		Set(inbox, "messageDetailViews", new InboxMessageDetail[] { basic, pack, offer });
	}

	private static InboxWidget Widget(GameObject go)
	{
		InboxWidget widget = go.AddComponent<InboxWidget>();
		// Every InboxWidget made here gets the same transitionTime of 0.25.
		Set(widget, "transitionTime", 0.25f);
		return widget;
	}

	private static InboxMessageList MessageList(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		InboxMessageList list = go.AddComponent<InboxMessageList>();
		Set(list, "emptyMessage", Label(go, "Empty", "NO MESSAGES"));
		GameObject scroll = Child(go, "Scroll");
		Set(list, "scrollView", scroll.AddComponent<UIScrollView>());
		Set(list, "messageParent", Child(scroll, "Grid").AddComponent<UIGrid>());

		// The row template ends up at, for example, List/Unread/Prefabs/Message, and stays
		// inactive.
		GameObject row = Child(Prefabs(go), "Message");
		InboxMessageView view = row.AddComponent<InboxMessageView>();
		Set(view, "titleLabel", Label(row, "Title", ""));
		Set(view, "messagePreviewLabel", Label(row, "Preview", ""));
		Set(view, "messageDate", Label(row, "Date", ""));
		Set(view, "expirationClock", Clock(row, "Expiration"));
		// The open button is a child of the row and calls the view's FireActionButtonClick;
		// actionButton keeps only its GameObject.
		Set(view, "actionButton", Button(view, "OpenButton", "FireActionButtonClick", "OPEN").gameObject);
		Set(list, "inboxMessagePrefab", row);
		return list;
	}

	private static CircleClock Clock(GameObject parent, string path)
	{
		CircleClock clock = Child(parent, path).AddComponent<CircleClock>();
		// The label child is named Time while the field is timeLabel, unlike Labels, which names
		// each child after its field.
		Set(clock, "timeLabel", Label(clock.gameObject, "Time", ""));
		return clock;
	}

	private static T DetailView<T>(Inbox inbox, string name, InboxMessage.MessageType type) where T : InboxMessageDetail
	{
		GameObject go = Child(inbox.gameObject, name);
		go.AddComponent<UIWidget>();
		Widget(go);
		// Child resolves name/CloseButton from the inbox's object, so the close button sits inside
		// the detail view, but its click calls the inbox's CloseMessage.
		Button(inbox, name + "/CloseButton", "CloseMessage", null);
		T view = go.AddComponent<T>();
		// messageType is assigned directly rather than through Set, which tells the views apart by
		// type: Basic, Pack or Interstitial.
		view.messageType = type;
		return view;
	}

	private static void DetailLabels(InboxMessageDetail view)
	{
		Set(view, "messageTitle", Label(view.gameObject, "Title", ""));
		Set(view, "messageFull", Label(view.gameObject, "Message", ""));
		Set(view, "messageDate", Label(view.gameObject, "Date", ""));
		// This is the same expiration clock shape that the interstitial view gets on its own.
		Set(view, "messageExpiration", Clock(view.gameObject, "Expiration"));
	}

	private static void ClaimButtons(InboxMessageDetail view)
	{
		Set(view, "claimButton", Button(view, "ClaimButton", "ClickClaim", "CLAIM").gameObject);
		Set(view, "claimedGraphic", Label(view.gameObject, "Claimed", "CLAIMED").gameObject);
	}

	private static void WireNewsFeed(NewsFeed feed)
	{
		GameObject prefabs = Prefabs(feed.gameObject);
		// The news panel object carries both the UIPanel and a UIGrid; the m_ fields are assigned
		// directly, and the others go through Set.
		feed.m_newsPanel = Child(feed.gameObject, "News").AddComponent<UIPanel>();
		feed.m_newsPanel.gameObject.AddComponent<UIGrid>();
		feed.m_logoPanel = Child(feed.gameObject, "Logo").AddComponent<UIPanel>();

		NewsFeedText text = Child(prefabs, "NewsText").AddComponent<NewsFeedText>();
		// Here the children are named Count, When and Body rather than after the fields they fill.
		Set(text, "m_titleNumber", Label(text.gameObject, "Count", ""));
		Set(text, "m_titleLabel", Label(text.gameObject, "When", ""));
		Set(text, "m_bodyLabel", Label(text.gameObject, "Body", ""));
		feed.m_newsTextPrefab = text.gameObject;

		MainMenuAd ad = Child(prefabs, "NewsAd").AddComponent<MainMenuAd>();
		ad.m_adTexture = Child(ad.gameObject, "Texture").AddComponent<UITexture>();
		// Child finds the Texture object made just above, so the UIButton and its AD label share
		// the object with the ad's UITexture.
		Button(ad, "Texture", "GoToAddress", "AD");
		feed.m_newsAdPrefab = ad.gameObject;

		// Set returns the Pips GameObject, and the UIGrid is added to it after it is stored.
		Set(feed, "pipContainer", Child(feed.gameObject, "Pips")).AddComponent<UIGrid>();
		InterstitialPip pip = Child(prefabs, "Pip").AddComponent<InterstitialPip>();
		Set(pip, "pipImage", Child(pip.gameObject, "Image").AddComponent<UITexture>());
		// The pip's button goes on its existing Image child, beside the UITexture that pipImage
		// holds.
		Button(pip, "Image", "ClickPip", null);
		Set(feed, "pipPrefab", pip.gameObject);
	}

	private static void BuildInterstitialManager()
	{
		InterstitialManager manager = new GameObject("InterstitialManager").AddComponent<InterstitialManager>();
		// interstitialContainer holds a bare GameObject; the manager's template sits under
		// InterstitialManager/Prefabs, which is inactive.
		Set(manager, "interstitialContainer", Child(manager.gameObject, "Container"));
		Interstitial interstitial = Child(Prefabs(manager.gameObject), "Interstitial").AddComponent<Interstitial>();
		Set(interstitial, "image", Child(interstitial.gameObject, "Image").AddComponent<UITexture>());
		Button(interstitial, "Image", "OnInterstitialClicked", null);
		Button(interstitial, "CloseButton", "OnCloseClicked", "CLOSE");
		// interstitialPrefab stores the Interstitial component, not its GameObject.
		Set(manager, "interstitialPrefab", interstitial);
	}
}
