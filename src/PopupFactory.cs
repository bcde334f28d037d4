/*
 * Builds popups in code rather than from prefabs. Each one is a new GameObject with a UIPanel and
 * the popup component, plus child objects for its widgets. Private serialized fields are filled by
 * reflection through SetSerialized, or FillSerialized for whole components. Build is the shared
 * path for ModalPopup and its subclasses, and AddChild, AddLabel and AddButton supply the pieces.
 * The class also opens card packs one after another through Market and closes label popups in
 * bulk.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public static class PopupFactory
{
	/// <summary>
	/// The backing size for overloads that take no size, also used to scale the rate-app backing.
	/// </summary>
	private static readonly Vector2 DefaultSize = new Vector2(300f, 200f);
	private static bool modalActive;

	public static bool IsModalPopupActive
	{
		// True when the flag is set or any ModalPopup exists in the scene; the setter changes only
		// the flag, and every read searches the scene.
		get { return modalActive || UnityEngine.Object.FindObjectOfType(typeof(ModalPopup)) != null; }
		set { modalActive = value; }
	}

	public static bool IsLabelPopupActive
	{
		// Searches the scene on each read.
		get { return UnityEngine.Object.FindObjectOfType(typeof(LabelPopup)) != null; }
	}

	public static ModalPopup CreateModalPopup(string text, PopupButtons buttons, params object[] args)
	{
		return CreateModalPopup(text, string.Empty, DefaultSize, buttons, args);
	}

	public static ModalPopup CreateModalPopup(string text, string title, PopupButtons buttons, params object[] args)
	{
		return CreateModalPopup(text, title, DefaultSize, buttons, args);
	}

	public static ModalPopup CreateModalPopup(string text, string title, Vector2 size, PopupButtons buttons, params object[] args)
	{
		return Build<ModalPopup>("ModalPopup", text, title, size, buttons, args);
	}

	public static ModalPopup CreateModalErrorPopup(string text, PopupButtons buttons, params object[] args)
	{
		return CreateModalPopup(text, "Error", DefaultSize, buttons, args);
	}

	public static ModalPopup CreateModalErrorPopup(string text, Vector2 size, PopupButtons buttons, params object[] args)
	{
		return CreateModalPopup(text, "Error", size, buttons, args);
	}

	public static ModalPopup CreateLocalizedPopup(string titleKey, string textKey, PopupButtons buttons)
	{
		// Both keys are localized with no format arguments.
		return CreateModalPopup(Localization.Localize(textKey), Localization.Localize(titleKey), buttons);
	}

	public static ChallengePopup CreateChallengePopup(string text, string title, string facebookId, Vector2 size)
	{
		// Passing null args makes Build use the text exactly as given.
		ChallengePopup popup = Build<ChallengePopup>("ChallengePopup", text, title, size, PopupButtons.OKCancel, null);
		popup.facebookId = facebookId;
		return popup;
	}

	public static DailyRewardPopup CreateDailyRewardPopup(int day)
	{
		// The title counts from one: day 0 shows "DAY 1".
		DailyRewardPopup popup = Build<DailyRewardPopup>("DailyRewardPopup", "Come back each day for a bigger reward!", "DAY " + (day + 1), DefaultSize, PopupButtons.OK, null);
		popup.day = day;
		popup.okButton.GetComponentInChildren<UILabel>().text = "COLLECT";
		List<TunableReward> rewards = DatabaseManager.TunableDB.TunableData.DailyReward;
		// One icon is added for each tunable reward, with children named Day1, Day2 and so on.
		for (int i = 0; i < rewards.Count; i++)
		{
			DailyRewardIcon icon = AddChild(popup.gameObject, "Day" + (i + 1)).AddComponent<DailyRewardIcon>();
			// Empty serialized fields on the icon get children before SetupRewardIcon uses them.
			FillSerialized(icon);
			// The current icon is at index min(day, count - 1): with 7 rewards and day 9, index 6
			// is current and every index passes i < day.
			icon.SetupRewardIcon(rewards[i], i == Math.Min(day, rewards.Count - 1), i < day, false, i, false);
		}
		return popup;
	}

	/// <summary>Yes watches a video; the second button, "No Thanks", answers Later.</summary>
	public static ModalPopup CreateDoubleRewardsPopup()
	{
		ModalPopup popup = CreateModalPopup("Watch a video to double your rewards?", "Double Rewards", PopupButtons.YesNo);
		// The default No handler is cleared so that only OnLaterClicked runs, and the button now
		// reports Later.
		popup.noButton.onClick.Clear();
		EventDelegate.Add(popup.noButton.onClick, new EventDelegate(popup, "OnLaterClicked"));
		SetSerialized(popup.noButton.GetComponent<PopupButton>(), "result", PopupResult.Later);
		popup.noButton.GetComponentInChildren<UILabel>().text = "No Thanks";
		return popup;
	}

	/// <summary>The not-enough-currency popup, as the market shows it.</summary>
	public static void ShowCurrencyError(Currency.Type currencyType, Action onClose)
	{
		Market.ShowCurrencyError(currencyType, onClose);
	}

	public static void OpenCardPacks(string packName, Action onComplete)
	{
		OpenCardPacks(new List<string> { packName }, onComplete);
	}

	/// <summary>Deals each named pack and opens it in the pack open popup, one after the other; onComplete runs after the last.</summary>
	public static void OpenCardPacks(List<string> packNames, Action onComplete = null)
	{
		// An empty list ends the chain by calling onComplete, if one was given.
		if (packNames.Count == 0)
		{
			if (onComplete != null)
				onComplete();
			return;
		}
		PackData packData = CardPackManager.Instance.GetPackConfigByName(packNames[0]);
		// Taken before the lookup so that the chain can continue either way; a single-item list
		// leaves an empty remainder.
		List<string> rest = packNames.GetRange(1, packNames.Count - 1);
		// An unknown pack is logged and skipped, and the remaining packs still open.
		if (packData == null)
		{
			Debug.LogError("PopupFactory: no pack named " + packNames[0]);
			OpenCardPacks(rest, onComplete);
			return;
		}
		// The next pack opens only from Market's completion callback: for ["a", "b"], a opens,
		// then b, then onComplete runs.
		Market.OpenPack(packData, CardPackManager.Instance.GeneratePack(packData), () => OpenCardPacks(rest, onComplete));
	}

	/// <summary>The purchase popup offering to skip an objective for its skip cost (buy, cancel, or a video for currency).</summary>
	public static PurchasePopup CreateSkipObjectivePopup(ObjectiveDataGroup objective)
	{
		GameObject go = new GameObject("PurchasePopup");
		go.AddComponent<UIPanel>();
		PurchasePopup popup = go.AddComponent<PurchasePopup>();
		// These names must match PurchasePopup's fields exactly; an unknown name makes
		// SetSerialized throw.
		foreach (string sprite in new[] { "backing", "itemIcon", "genericIcon" })
			SetSerialized(popup, sprite, AddChild(go, sprite).AddComponent<UISprite>());
		foreach (string root in new[] { "statRoot", "multiPurchaseRoot" })
			SetSerialized(popup, root, AddChild(go, root));
		foreach (string label in new[] { "nameLabel", "descriptionLabel", "costLabel" })
			SetSerialized(popup, label, AddLabel(go, label, string.Empty));
		UIButton buy = AddButton(go, "PurchaseButton", "BUY", popup, "OnButtonClicked", PopupResult.OK);
		// The buy button's sprite and label are stored as the popup's purchase button root and
		// label.
		SetSerialized(popup, "purchaseButtonRoot", buy.GetComponent<UISprite>());
		SetSerialized(popup, "purchaseButtonLabel", buy.GetComponentInChildren<UILabel>());
		AddButton(go, "CancelButton", "CANCEL", popup, "OnButtonClicked", PopupResult.Cancel);
		// The ad button gets no text here; only its label is kept on the popup.
		SetSerialized(popup, "adButtonLabel", AddButton(go, "AdButton", string.Empty, popup, "OnAdButtonClicked", PopupResult.Ad).GetComponentInChildren<UILabel>());
		// Called last, once every field it may read has been assigned.
		popup.SetUpForSkipObjective(objective);
		return popup;
	}

	/// <summary>The rate-app popup: rate now (OK), not now (Later), never (Cancel).</summary>
	public static RateAppPopup CreateRateAppPopup(string text)
	{
		GameObject go = new GameObject("RateAppPopup");
		go.AddComponent<UIPanel>();
		RateAppPopup popup = go.AddComponent<RateAppPopup>();
		popup.backing = AddChild(go, "Backing").AddComponent<UISprite>();
		// Sized through the transform's scale, not through widget width and height as Build does.
		popup.backing.transform.localScale = new Vector3(DefaultSize.x, DefaultSize.y, 1f);
		popup.popupImage = AddChild(go, "Image").AddComponent<UISprite>();
		popup.textLabel = AddLabel(go, "Text", string.Empty);
		popup.Text = text;
		popup.rateAppButton = AddButton(go, "RateAppButton", "RATE NOW", popup, "OnButtonClicked", PopupResult.OK);
		popup.notNowButton = AddButton(go, "NotNowButton", "NOT NOW", popup, "OnButtonClicked", PopupResult.Later);
		popup.neverButton = AddButton(go, "NeverButton", "NEVER", popup, "OnButtonClicked", PopupResult.Cancel);
		return popup;
	}

	/// <summary>The data-use agreement: the terms of service's header and scrolling text; OK agrees, Cancel declines.</summary>
	public static DataUseAgreementPopup CreateDataUseAgreementPopup()
	{
		GameObject go = new GameObject("DataUseAgreementPopup");
		go.AddComponent<UIPanel>();
		DataUseAgreementPopup popup = go.AddComponent<DataUseAgreementPopup>();
		SetSerialized(popup, "headerText", AddLabel(go, "Header", string.Empty));
		UIScrollView scrollView = AddChild(go, "ScrollView").AddComponent<UIScrollView>();
		SetSerialized(popup, "scrollView", scrollView);
		// The text is parented under the scroll view so that it scrolls.
		SetSerialized(popup, "scrollingText", AddLabel(scrollView.gameObject, "Text", string.Empty));
		SetSerialized(popup, "okButton", AddButton(go, "OkButton", "I AGREE", popup, "OnOkayClick", PopupResult.OK));
		SetSerialized(popup, "cancelButton", AddButton(go, "CancelButton", "DECLINE", popup, "OnCancelClick", PopupResult.Cancel));
		return popup;
	}

	public static void ShowVideoAdError(Action callback)
	{
		ModalPopup popup = CreateModalPopup("No video is available right now. Please try again later.", "Video", PopupButtons.OK);
		// Any result closes the popup before the optional callback runs.
		popup.GetResult(result =>
		{
			popup.Close();
			if (callback != null)
				callback();
		});
	}

	public static LabelPopup CreateLabelPopup(string text, float timeout, string timeoutMessage)
	{
		return CreateLabelPopup(text, timeout, timeoutMessage, null, false);
	}

	public static LabelPopup CreateLabelPopup(string text, float timeout, string timeoutMessage, Action<string> onTimeout)
	{
		return CreateLabelPopup(text, timeout, timeoutMessage, onTimeout, false);
	}

	/// <summary>A "please wait" popup; showWheel adds a loading wheel.</summary>
	public static LabelPopup CreateLabelPopup(string text, float timeout, string timeoutMessage, Action<string> onTimeout, bool showWheel)
	{
		GameObject go = new GameObject("LabelPopup");
		go.AddComponent<UIPanel>();
		LabelPopup popup = go.AddComponent<LabelPopup>();
		popup.textLabel = AddLabel(go, "Text", text);
		popup.timeout = timeout;
		popup.timeoutMessage = timeoutMessage;
		popup.onTimeout = onTimeout;
		if (showWheel)
			AddLoadingWheel(go);
		return popup;
	}

	/// <summary>A popup that blocks input while something loads, with no text of its own unless given.</summary>
	public static LabelPopup CreateLoadingBlocker(string text, float timeout, bool showWheel)
	{
		// A blocker has no timeout message and no timeout callback.
		LabelPopup popup = CreateLabelPopup(text, timeout, string.Empty, null, showWheel);
		popup.gameObject.name = "LoadingBlocker";
		return popup;
	}

	public static void CloseAllLabelPopups()
	{
		// Closes every LabelPopup in the scene, blockers included.
		foreach (LabelPopup popup in UnityEngine.Object.FindObjectsOfType<LabelPopup>())
			popup.Close();
	}

	public static DownloadPopup CreateDownloadPopup(string text, bool slowWarning)
	{
		GameObject go = new GameObject("DownloadPopup");
		go.AddComponent<UIPanel>();
		DownloadPopup popup = go.AddComponent<DownloadPopup>();
		popup.textLabel = AddLabel(go, "Text", text);
		popup.progressLabel = AddLabel(go, "Progress", "0%");
		// The label starts with the popup's own warning text and is then shown or hidden according
		// to slowWarning.
		popup.slowWarningLabel = AddLabel(go, "SlowWarning", popup.slowWarningText);
		popup.progressBar = new GameObject("ProgressBar").AddComponent<UIProgressBar>();
		popup.progressBar.transform.parent = go.transform;
		if (slowWarning)
			popup.ShowSlowWarning(string.Empty);
		else
			popup.HideSlowWarning();
		return popup;
	}

	public static OnboardingPopup CreateOnboardingPopup(string title, string message)
	{
		return CreateOnboardingPopup(title, message, null);
	}

	public static OnboardingPopup CreateOnboardingPopup(string title, string message, Action callback)
	{
		GameObject go = new GameObject("OnboardingPopup");
		go.AddComponent<UIPanel>();
		OnboardingPopup popup = go.AddComponent<OnboardingPopup>();
		SetSerialized(popup, "titleLabel", AddLabel(go, "Title", string.Empty));
		SetSerialized(popup, "messageBody", AddLabel(go, "Message", string.Empty));
		AddButton(go, "OkButton", "OK", popup, "OkClick", PopupResult.OK);
		// Runs after both labels exist, since ShowMessage fills them.
		popup.ShowMessage(title, message, callback);
		return popup;
	}

	/// <summary>
	/// The shared builder for modal popups: a panel, a backing sized by truncating the size to int
	/// (300.7 becomes 300), title and text labels, and the chosen buttons. The text is passed
	/// through string.Format only when args has entries, so "Lost {0}" with {3} becomes "Lost 3",
	/// while text with braces but no args is kept as it is and does not throw.
	/// </summary>
	private static T Build<T>(string name, string text, string title, Vector2 size, PopupButtons buttons, object[] args) where T : ModalPopup
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UIPanel>();
		T popup = go.AddComponent<T>();
		popup.backing = new GameObject("Backing").AddComponent<UISprite>();
		popup.backing.transform.parent = go.transform;
		popup.backing.width = (int)size.x;
		popup.backing.height = (int)size.y;
		popup.titleLabel = AddLabel(go, "Title", title ?? string.Empty);
		popup.textLabel = AddLabel(go, "Text", args != null && args.Length > 0 ? string.Format(text, args) : text);
		// Each case assigns only its own button fields, and a value outside the four cases adds no
		// buttons.
		switch (buttons)
		{
			case PopupButtons.OK:
				popup.okButton = AddButton(go, "OKButton", "OK", popup, "OnOKClicked", PopupResult.OK);
				break;
			case PopupButtons.Cancel:
				popup.cancelButton = AddButton(go, "CancelButton", "Cancel", popup, "OnCancelClicked", PopupResult.Cancel);
				break;
			case PopupButtons.OKCancel:
				popup.okButton = AddButton(go, "OKButton", "OK", popup, "OnOKClicked", PopupResult.OK);
				popup.cancelButton = AddButton(go, "CancelButton", "Cancel", popup, "OnCancelClicked", PopupResult.Cancel);
				break;
			case PopupButtons.YesNo:
				popup.yesButton = AddButton(go, "YesButton", "Yes", popup, "OnYesClicked", PopupResult.Yes);
				popup.noButton = AddButton(go, "NoButton", "No", popup, "OnNoClicked", PopupResult.No);
				break;
		}
		return popup;
	}

	private static GameObject AddChild(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	private static UILabel AddLabel(GameObject parent, string name, string text)
	{
		UILabel label = AddChild(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Builds a clickable button child: a sprite, a UIButton whose onClick calls the handler method
	/// by name, a PopupButton carrying the result, a sound component and a text label.
	/// </summary>
	private static UIButton AddButton(GameObject parent, string name, string text, MonoBehaviour handler, string method, PopupResult result)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<UISprite>();
		UIButton button = go.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, new EventDelegate(handler, method));
		SetSerialized(go.AddComponent<PopupButton>(), "result", result);
		go.AddComponent<UIAudioSFX>();
		AddLabel(go, "Label", text);
		return button;
	}

	private static void AddLoadingWheel(GameObject parent)
	{
		GameObject go = new GameObject("LoadingWheel");
		go.transform.parent = parent.transform;
		LoadingWheel wheel = go.AddComponent<LoadingWheel>();
		// The wheel spins the sprite on its own object.
		wheel.m_spinningObject = go.AddComponent<UISprite>();
		wheel.m_loadingText = AddLabel(go, "Label", "Loading...");
	}

	/// <summary>Gives each empty serialized widget or object field a child of its own, as the popup's prefab would.</summary>
	private static void FillSerialized(MonoBehaviour component)
	{
		// Looks only at non-public instance fields marked SerializeField that are still null.
		foreach (System.Reflection.FieldInfo field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
		{
			if (!field.IsDefined(typeof(SerializeField), false) || field.GetValue(component) != null)
				continue;
			GameObject child = AddChild(component.gameObject, field.Name);
			// A GameObject field takes the child itself, and a Component field gets a new
			// component of its type on the child; for any other type the child is still added but
			// left unassigned.
			if (field.FieldType == typeof(GameObject))
				field.SetValue(component, child);
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
				field.SetValue(component, child.AddComponent(field.FieldType));
			// Filled behaviours are filled in turn, except UIWidgets, whose fields are left as
			// they are.
			if (field.GetValue(component) is MonoBehaviour inner && !(inner is UIWidget))
				FillSerialized(inner);
		}
	}

	/// <summary>Sets a serialized private field as a prefab would hold it.</summary>
	private static void SetSerialized(object component, string field, object value)
	{
		// Public and non-public instance fields are both searched; a name that matches no field
		// makes GetField return null, and SetValue then throws.
		component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(component, value);
	}
}
