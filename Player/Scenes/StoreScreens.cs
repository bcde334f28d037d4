// The store's screens and prefabs, as their scene and prefab files hold them: the market (the "Store" screen), the
// player hub, item select and player collection screens with their card templates, the currency store's items, and
// the pack open popup (a Resources prefab). Templates a screen clones sit active under its inactive "Prefabs" object.
using System;
using System.Reflection;
using ObjectPersistence;
using UnityEngine;

public static partial class Scenes
{
	static partial void BuildStoreScreens(string scene)
	{
		if (scene == "Master")
		{
			CurrencyStoreScreen(ScreenObject<CurrencyStore>("CurrencyStore"));
			Resources.Register(Market.PACK_OPEN_POPUP, PackOpenPopupPrefab);
			return;
		}
		MarketScreen(ScreenObject<Market>("Store"));
		PlayerHubScreen(ScreenObject<PlayerHub>("PlayerHub"));
		ItemSelectScreen(ScreenObject<ItemSelect>("ItemSelect"));
		PlayerSelectScreen(ScreenObject<PlayerSelect>("PlayerSelect"));
		PregameStates(ScreenObject<PregameUI>("PregameUI"));
	}

	private static T ScreenObject<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name) ?? new GameObject(name);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A part of a prefab: a child with the component, its own serialized references filled with parts in turn.</summary>
	private static T Part<T>(GameObject parent, string path) where T : Component
	{
		return (T)Part(typeof(T), parent, path, 0);
	}

	private static Component Part(Type type, GameObject parent, string path, int depth)
	{
		return On(type, Child(parent, path), depth);
	}

	/// <summary>A part whose references the builder sets first; Fill gives it the rest.</summary>
	private static T Bare<T>(GameObject parent, string path) where T : Component
	{
		return (T)On(typeof(T), Child(parent, path), int.MaxValue);
	}

	/// <summary>The component on the object itself, with the parts and sibling components the prefab gives it.</summary>
	private static Component On(Type type, GameObject go, int depth)
	{
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is RarityBanner || c is JerseyCard) go.AddMissingComponent<UISprite>();
		if (c is ItemSelectCard || c is ConsumableSelectCard || c is JerseyCard || c is ItemGrid) go.AddMissingComponent<UIWidget>();
		if (c is MessageAnimationTrigger) Clips(go).Add("ShowMessageEffects", "AnimComplete", 1f);
		if (c is PackRevealAnimation) Clips(go).Add("IsCardDealt", "RevealAnimationComplete", 1f).Add("SkipToFullReveal", null, 0f).Add("IsCardLeaving", "LeaveAnimationComplete", 0.5f);
		if (c is CardPackAnim)
		{
			Set(c, "animator", go.AddMissingComponent<Animator>());
			Clips(go).Add("OpenPack", "PackOpenAnimationComplete", 1.5f).Add("SkipOpen", null, 0f);
		}
		Fill(c, depth);
		return c;
	}

	private static ClipEvents Clips(GameObject go)
	{
		go.AddMissingComponent<Animator>();
		return go.AddMissingComponent<ClipEvents>();
	}

	private static void Fill(Component c, int depth)
	{
		string assembly = c.GetType().Assembly.GetName().Name;
		if (depth > 8 || assembly == "UnityEngine" || assembly == "Plugins") return;
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
				Type ft = f.FieldType;
				object value = f.GetValue(c);
				if (value is UnityEngine.Object o && o) continue;
				if (ft == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) f.SetValue(c, ft == typeof(Transform) ? Child(c.gameObject, f.Name).transform : Part(ft, c.gameObject, f.Name, depth + 1));
				else if (ft.IsArray && typeof(Component).IsAssignableFrom(ft.GetElementType()) && value is Array array)
					for (int i = 0; i < array.Length; i++)
						if (!(array.GetValue(i) is UnityEngine.Object e && e)) array.SetValue(Part(ft.GetElementType(), c.gameObject, f.Name + i, depth + 1), i);
			}
	}

	private static void Wire(Component button, MonoBehaviour target, string method)
	{
		UIButton b = button.gameObject.AddMissingComponent<UIButton>();
		EventDelegate.Add(b.onClick, new EventDelegate(target, method));
	}

	private static GameObject Prefabs(Component screen)
	{
		GameObject holder = Child(screen.gameObject, "Prefabs");
		holder.SetActive(false);
		return holder;
	}

	private static void MarketScreen(Market market)
	{
		GameObject prefabs = Prefabs(market);
		MarketItem item = Part<MarketItem>(prefabs, "MarketItem");
		Wire(item, item, "ClickItem");
		Label(Field<GameObject>(item, "soldOverlay"), "Label", "SOLD");
		foreach (string block in new[] { "bundleBlock", "dailyCardBlock", "packBlock", "coinBlock", "buckBlock" })
		{
			MarketBlock marketBlock = Set(market, block, Bare<MarketBlock>(market.gameObject, block));
			Set(marketBlock, "marketItemPrefab", item.gameObject);
			Fill(marketBlock, 0);
		}

		PackDetailPopup detail = Set(market, "packDetailPopup", Part<PackDetailPopup>(market.gameObject, "PackDetailPopup"));
		Button(detail, "PurchaseButton", "ClickPurchaseButton", "BUY");
		Button(detail, "CloseButton", "Hide", "CLOSE");
		Button(detail, "OddsButton", "ClickOddsLink", "ODDS");

		Set(market, "packSummary", SummaryTemplate(prefabs));
		Fill(market, 0);
		Button(market, "BackButton", "OnBackClicked", "BACK");
	}

	private static PackSummaryScreen SummaryTemplate(GameObject prefabs)
	{
		PackSummaryScreen summary = Child(prefabs, "PackSummary").AddComponent<PackSummaryScreen>();
		Set(summary, "playerCardPrefab", Part<PackSummaryCardPlayer>(prefabs, "SummaryPlayerCard").gameObject);
		Set(summary, "equipmentCardPrefab", Part<PackSummaryCardEquipment>(prefabs, "SummaryEquipmentCard").gameObject);
		Set(summary, "boostCardPrefab", Part<PackSummaryCardBoost>(prefabs, "SummaryBoostCard").gameObject);
		Set(summary, "currencyCardPrefab", Part<PackSummaryCardCurrency>(prefabs, "SummaryCurrencyCard").gameObject);
		Fill(summary, 0);
		Wire(Set(summary, "completeButton", Button(summary, "CompleteButton", "HideSummary", "DONE")), summary, "HideSummary");
		return summary;
	}

	private static void PlayerHubScreen(PlayerHub hub)
	{
		Fill(hub, 0);
		foreach (var card in new[] { ("batCard", "OnBatButtonClick"), ("gloveCard", "OnGloveButtonClick"), ("cleatCard", "OnCleatButtonClick"),
			("passiveBoostCard", "OnPassivesButtonClick"), ("activeBoostCard", "OnActivesButtonClick"), ("jerseyCard", "OnJerseyButtonClick") })
			Wire(Field<Component>(hub, card.Item1), hub, card.Item2);
		PlayerButtonCard player = Field<PlayerButtonCard>(hub, "playerButton");
		Wire(player, player, "FireButtonClick");
		SetRarityFrames(hub.gameObject);
	}

	/// <summary>An info popup's buttons (field, handler), each with the label of its own the popup writes in (field).</summary>
	private static void PopupButtons(MonoBehaviour popup, params (string button, string method, string label)[] buttons)
	{
		foreach (var b in buttons)
		{
			UIButton button = Set(popup, b.button, Button(popup, b.button, b.method, b.label == null ? b.method.Replace("Player", "").Replace("Item", "").ToUpper() : null));
			if (b.label != null) Set(popup, b.label, Label(button.gameObject, "Label", string.Empty));
		}
	}

	private static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
	}

	private static void ItemSelectScreen(ItemSelect select)
	{
		GameObject prefabs = Prefabs(select);
		ItemGrid grid = Bare<ItemGrid>(select.gameObject, "ItemGrid");
		select.m_itemGrid = grid;
		grid.scroller = Part<UIScrollView>(grid.gameObject, "Scroller");
		grid.scroller.gameObject.AddMissingComponent<UIPanel>();
		grid.scroller.gameObject.AddMissingComponent<UICenterOnChild>();
		grid.loadingWheel = Part<LoadingWheel>(grid.gameObject, "LoadingWheel");
		grid.loadingWheel.gameObject.AddMissingComponent<UIWidget>().alpha = 0f;
		ItemSelectCard equipment = Part<ItemSelectCard>(prefabs, "EquipmentCard");
		Wire(equipment, equipment, "ClickItem");
		grid.equipmentCardPrefab = equipment.gameObject;
		ConsumableSelectCard boost = Part<ConsumableSelectCard>(prefabs, "BoostCard");
		Wire(Set(boost, "cardButton", boost.gameObject.AddComponent<UIButton>()), boost, "ClickCard");
		grid.boostCardPrefab = boost.gameObject;
		JerseyCard jersey = Part<JerseyCard>(prefabs, "JerseyCard");
		Wire(jersey, jersey, "ClickUniform");
		grid.jerseyCardPrefab = jersey.gameObject;
		PantToggle pants = Part<PantToggle>(prefabs, "PantToggle");
		Wire(pants, pants, "ClickPantToggle");
		grid.pantTogglePrefab = pants.gameObject;

		grid.gearNavigation = Part<TabGroup>(grid.gameObject, "GearTabs");
		grid.boostNavigation = Part<TabGroup>(grid.gameObject, "BoostTabs");
		ItemGrid.GridItemType[] types = { ItemGrid.GridItemType.Bat, ItemGrid.GridItemType.Glove, ItemGrid.GridItemType.Cleat, ItemGrid.GridItemType.Jersey,
			ItemGrid.GridItemType.Pants, ItemGrid.GridItemType.PassiveBoost, ItemGrid.GridItemType.ActiveBoost };
		grid.tabButtons = Array.ConvertAll(types, type =>
		{
			TabGroup group = type >= ItemGrid.GridItemType.PassiveBoost ? grid.boostNavigation : grid.gearNavigation;
			TabButton tab = Part<TabButton>(group.gameObject, type.ToString());
			tab.gameObject.AddComponent<UIButton>();
			Label(tab.gameObject, "Label", type.ToString().ToUpper());
			return new ItemGrid.GridTabButton { itemType = type, button = tab };
		});
		Fill(grid, 0);

		ItemInfoPopup info = Set(select, "itemInfoPopup", Bare<ItemInfoPopup>(select.gameObject, "ItemInfoPopup"));
		PopupButtons(info, ("buyButton", "PurchaseItem", "buyAmountLabel"), ("equipButton", "EquipItem", "equippedLabel"),
			("upgradeButton", "UpgradeItem", "upgradeAmountLabel"), ("unlockButton", "UnlockItem", null));
		Fill(info, 0);
		Button(info, "CloseButton", "Close", "CLOSE");
		Fill(select, 0);
		Button(select, "BackButton", "OnBackButtonClick", "BACK");
		SetRarityFrames(select.gameObject);
	}

	private static void PlayerSelectScreen(PlayerSelect select)
	{
		PlayerSelectList list = Set(select, "playerList", Part<PlayerSelectList>(select.gameObject, "PlayerList"));
		list.listGrid.gameObject.AddComponent<UICenterOnChild>();
		UIToggle toggle = list.listItemTemplate.AddComponent<UIToggle>();
		PlayerSelectListItem item = list.listItemTemplate.AddComponent<PlayerSelectListItem>();
		item.label = Label(item.gameObject, "Label", string.Empty);
		EventDelegate.Add(toggle.onChange, new EventDelegate(item, "HandleSelect"));
		PlayerInfoPopup info = Set(select, "infoPopup", Bare<PlayerInfoPopup>(select.gameObject, "PlayerInfoPopup"));
		PopupButtons(info, ("buyButton", "PurchasePlayer", "buckBuyAmountLabel"), ("equipButton", "EquipPlayer", "equippedLabel"),
			("upgradeButton", "UpgradePlayer", "coinUpgradeAmountLabel"), ("unlockButton", "UnlockPlayer", null), ("infoButton", "OnInfoClick", null), ("closeButton", "Hide", null));
		Fill(info, 0);
		On(typeof(MessageAnimationTrigger), Field<Animator>(info, "efxAnimator").gameObject, 0);
		Fill(select, 0);
		Button(select, "BackButton", "OnBackClicked", "BACK");
	}

	private static void CurrencyStoreScreen(CurrencyStore store)
	{
		foreach (var page in new[] { ("coinUiItems", "coinPageRoot", "Coin"), ("buckUiItems", "buckPageRoot", "Buck"), ("ticketUiItems", "ticketPageRoot", "Ticket") })
		{
			GameObject root = Set(store, page.Item2, Child(store.gameObject, page.Item3 + "Page"));
			CurrencyStoreItem[] items = new CurrencyStoreItem[4];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = Part<CurrencyStoreItem>(root, page.Item3 + "Item" + i);
				Wire(items[i], items[i], "OnPurchaseClicked");
				items[i].gameObject.SetActive(false);
			}
			Set(store, page.Item1, items);
		}
		Fill(store, 0);
		foreach (var tab in new[] { ("coinTab", "ShowCoins"), ("buckTab", "ShowBucks"), ("ticketTab", "ShowTickets") })
			Wire(Field<Component>(store, tab.Item1), store, tab.Item2);
		Button(store, "FreeStuffButton", "OnGetFreeStuffClicked", "FREE");
	}

	private static GameObject packOpenPopupTemplate;

	/// <summary>The pregame screen's player, item and preview states (each with its transition) and the cards they clone.</summary>
	private static void PregameStates(PregameUI pregame)
	{
		GameObject prefabs = Prefabs(pregame);
		PlayerSelectState players = Set(pregame, "playerSelectState", State<PlayerSelectState>(pregame, "PlayerSelectState"));
		UIScrollView years = Set(players, "yearScroll", Part<UIScrollView>(players.gameObject, "YearScroll"));
		years.gameObject.AddMissingComponent<UIPanel>();
		years.gameObject.AddMissingComponent<UICenterOnChild>();
		PlayerSelectCard card = Part<PlayerSelectCard>(prefabs, "PlayerSelectCard");
		Wire(Field<PlayerButtonCard>(card, "playerCard"), Field<PlayerButtonCard>(card, "playerCard"), "FireButtonClick");
		PlayerYearGroup group = Part<PlayerYearGroup>(prefabs, "PlayerYearGroup");
		Set(group, "cardPrefab", card.gameObject);
		Set(players, "yearGroupPrefab", group.gameObject);
		PlayerSelectBottomBar bar = Set(players, "bottomBar", Part<PlayerSelectBottomBar>(players.gameObject, "BottomBar"));
		Set(bar.gameObject.AddComponent<ColorSettings>(), "colors", new System.Collections.Generic.List<ColorSettings.NamedColor>(
			Array.ConvertAll(new[] { "ConsumableLocked", "ConsumableLabelLocked", "ConsumableUnlocked", "ConsumableLabelUnlocked" }, n => new ColorSettings.NamedColor { name = n })));
		Fill(players, 0);
		Button(players, "PlayButton", "PlayClick", "PLAY");

		ItemSelectState items = Set(pregame, "itemSelectState", State<ItemSelectState>(pregame, "ItemSelectState"));
		UIScrollView scroll = Set(items, "scrollParent", Part<UIScrollView>(items.gameObject, "Scroll"));
		scroll.gameObject.AddMissingComponent<UIPanel>();
		scroll.gameObject.AddMissingComponent<UIGrid>();
		ItemSelectCard item = Part<ItemSelectCard>(prefabs, "ItemSelectCard");
		Set(items, "itemPreviewPrefab", item.gameObject);
		ConsumableSelectCard boost = Part<ConsumableSelectCard>(prefabs, "ConsumableSelectCard");
		Wire(Set(boost, "cardButton", boost.gameObject.AddComponent<UIButton>()), boost, "ClickCard");
		Set(items, "consumablePreviewPrefab", boost.gameObject);
		Fill(items, 0);

		Fill(Set(pregame, "itemPreviewState", State<ItemPreviewState>(pregame, "ItemPreviewState")), 0);
		SetRarityFrames(pregame.gameObject);
	}

	private static T State<T>(PregameUI pregame, string name) where T : PregameUIState
	{
		T state = Bare<T>(pregame.gameObject, name);
		state.gameObject.AddMissingComponent<PregameUITransition>();
		return state;
	}

	/// <summary>The pack open popup, made once as an inactive template that lasts the session; the game clones it for each pack.</summary>
	private static UnityEngine.Object PackOpenPopupPrefab()
	{
		if (packOpenPopupTemplate != null)
			return packOpenPopupTemplate;
		GameObject holder = packOpenPopupTemplate = new GameObject(Market.PACK_OPEN_POPUP);
		UnityEngine.Object.DontDestroyOnLoad(holder);
		holder.SetActive(false);

		PackOpenPopup popup = holder.AddComponent<PackOpenPopup>();
		popup.gameObject.AddComponent<UIPanel>();
		UIButton next = Button(popup, "NextCardButton", "HandleNextClick", null);
		Set(popup, "nextCardButton", next.gameObject);
		Set(popup, "buttonText", Label(next.gameObject, "Label", string.Empty));
		Set(popup, "upgradePackButton", Button(popup, "UpgradePackButton", "OnPackUpgradeClick", "UPGRADE").gameObject);
		foreach (var reveal in new[] { ("playerReveal", typeof(PlayerCardReveal), "playerCardAnimator"), ("equipmentReveal", typeof(EquipmentCardReveal), "equipmentCardAnimator"),
			("boostReveal", typeof(BoostCardReveal), "boostCardAnimator"), ("currencyReveal", typeof(CurrencyCardReveal), "currencyCardAnimator"), ("jerseyReveal", typeof(JerseyCardReveal), "jerseyCardAnimator") })
		{
			Component card = Part(reveal.Item2, popup.gameObject, reveal.Item1, 0);
			Set(popup, reveal.Item1, card);
			Set(popup, reveal.Item3, (PackRevealAnimation)On(typeof(PackRevealAnimation), card.gameObject, 0));
		}
		Fill(popup, 0);
		SetRarityFrames(holder);
		return popup.gameObject;
	}

	/// <summary>Card frames a prefab names by rarity and size ("common-small"), as the art sets them.</summary>
	private static void SetRarityFrames(GameObject root)
	{
		foreach (JerseyCard card in root.GetComponentsInChildren<JerseyCard>(true))
		{
			Field<UISprite>(card, "rarityFrame").spriteName = "common-small";
		}
	}
}
