/*
 * Picks and shows promotional interstitial images from the tunable interstitial list in
 * DatabaseManager.TunableDB, and handles the player's tap or dismissal. DisplayInterstitials
 * stores a completion callback, queues inbox messages, and hands the first entry that
 * ShouldInterstitialBeDisplayed accepts to ShowInterstitial. ShowInterstitial loads the texture by
 * download or asset bundle and passes it to DisplayInterstitial. DisplayInterstitial instantiates
 * the prefab under the container, records it in loadedInterstitials, and stamps global and per-id
 * display times in PlayerPrefs, which the frequency checks later read. The stored callback runs
 * when nothing is shown, when an image fails to load, or on selection or dismissal, and is cleared
 * after each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContentManagementSystem;
using ObjectPersistence;
using UnityEngine;

public class InterstitialManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns the most recently awoken manager and is null before any
	/// Awake.
	/// </summary>
	private static InterstitialManager instance;

	[SerializeField]
	private GameObject interstitialContainer;

	[SerializeField]
	private Interstitial interstitialPrefab;

	/// <summary>
	/// Most recently instantiated Interstitial component, overwritten on every display.
	/// </summary>
	private Interstitial interstitial;

	/// <summary>
	/// Entry whose image is loading; InterstitialCallback reads this field when the asset bundle
	/// arrives, so a later load replaces what an earlier callback will display.
	/// </summary>
	private TunableInterstitial interstitialData;

	/// <summary>
	/// Live interstitial instances keyed by Id as a string; created in Start, so
	/// DisplayInterstitial and InterstitialWasDismissed depend on Start having run.
	/// </summary>
	private Dictionary<string, Interstitial> loadedInterstitials;

	/// <summary>
	/// Set by DisplayInterstitials and cleared by FireInterstitialCompleteCallback after it is
	/// invoked.
	/// </summary>
	private Action _interstitialCompleteCallback;

	public static InterstitialManager Instance
	{
		get
		{
			return InterstitialManager.instance;
		}
	}

	private void Awake()
	{
		InterstitialManager.instance = this;
	}

	private void Start()
	{
		this.loadedInterstitials = new Dictionary<string, Interstitial>();
	}

	private void Update()
	{
	}

	/// <summary>
	/// Linear scan for an entry with the same Id before appending; e.g. with ids 3 and 7 listed,
	/// adding 7 finds a match and adds nothing.
	/// </summary>
	public void TryAddInterstitial(TunableInterstitial interstitial)
	{
		bool alreadyListed = false;
		using (List<TunableInterstitial>.Enumerator enumerator = DatabaseManager.TunableDB.TunableData.Interstitials.GetEnumerator())
		{
			// The empty body is deliberate: the condition assigns alreadyListed and stops at the
			// first matching Id.
			while (enumerator.MoveNext() && !(alreadyListed = (enumerator.Current.Id == interstitial.Id)))
			{
			}
		}
		if (!alreadyListed)
		{
			DatabaseManager.TunableDB.TunableData.Interstitials.Add(interstitial);
		}
	}

	/// <summary>
	/// Returns a new empty list when the source list is null, otherwise a new list of the entries
	/// whose IsActive is true.
	/// </summary>
	public List<TunableInterstitial> ActiveInterstitials()
	{
		if (DatabaseManager.TunableDB.TunableData.Interstitials == null)
		{
			return new List<TunableInterstitial>();
		}
		return (from interstitial in DatabaseManager.TunableDB.TunableData.Interstitials
		where interstitial.IsActive()
		select interstitial).ToList<TunableInterstitial>();
	}

	/// <summary>
	/// Uses the first entry with this id and always loads through the asset bundle by ImageName; if
	/// no entry matches, nothing happens and the completion callback is not fired.
	/// </summary>
	public void ShowInterstitialById(int id)
	{
		foreach (TunableInterstitial tunableInterstitial in DatabaseManager.TunableDB.TunableData.Interstitials)
		{
			if (tunableInterstitial.Id == id)
			{
				this.interstitialData = tunableInterstitial;
				CMS.Instance.LoadInterstitialAssetBundle(tunableInterstitial.ImageName, new Action<AssetBundleData.AssetBundleType, UnityEngine.Object>(this.InterstitialCallback));
				break;
			}
		}
	}

	/// <summary>
	/// Shows a bare image with null tunable data; the instance is not added to loadedInterstitials
	/// and no display times are stamped.
	/// </summary>
	public void ShowImageAsInterstitial(string imageName)
	{
		Action<AssetBundleData.AssetBundleType, UnityEngine.Object> callback = delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object bundleObj)
		{
			GameObject interstitialObject = NGUITools.AddChild(this.interstitialContainer, this.interstitialPrefab.gameObject);
			this.interstitial = interstitialObject.GetComponent<Interstitial>();
			this.interstitial.SetupInterstitial(null, bundleObj as Texture2D, new Action<TunableInterstitial>(this.InterstitialWasSelected), new Action<TunableInterstitial>(this.InterstitialWasDismissed));
		};
		CMS.Instance.LoadInterstitialAssetBundle(imageName, callback);
	}

	public bool InterstitialExists(int interstitialId)
	{
		using (List<TunableInterstitial>.Enumerator enumerator = DatabaseManager.TunableDB.TunableData.Interstitials.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.Id == interstitialId)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A null onImageLoaded is allowed; a loaded object that is not a Texture2D arrives as null
	/// through the as cast.
	/// </summary>
	public void GetInterstitialImage(string imageName, Action<Texture2D> onImageLoaded)
	{
		Action<AssetBundleData.AssetBundleType, UnityEngine.Object> callback = delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object bundleObj)
		{
			if (onImageLoaded != null)
			{
				onImageLoaded(bundleObj as Texture2D);
			}
		};
		CMS.Instance.LoadInterstitialAssetBundle(imageName, callback);
	}

	/// <summary>
	/// Server images are downloaded by ImageUrl; others come from the asset bundle named by
	/// ImageName.
	/// </summary>
	public void GetInterstitialImage(TunableInterstitial interstitial, Action<Texture2D> onImageLoaded)
	{
		if (interstitial.IsServerImage)
		{
			TextureLibrary.GetDownloadableTexture(interstitial.ImageUrl, onImageLoaded);
		}
		else
		{
			this.GetInterstitialImage(interstitial.ImageName, onImageLoaded);
		}
	}

	/// <summary>
	/// An unknown id still answers: onImageLoaded receives null.
	/// </summary>
	public void GetInterstitialImage(int interstitialId, Action<Texture2D> onImageLoaded)
	{
		using (List<TunableInterstitial>.Enumerator enumerator = DatabaseManager.TunableDB.TunableData.Interstitials.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TunableInterstitial interstitial = enumerator.Current;
				if (interstitial.Id == interstitialId)
				{
					this.GetInterstitialImage(interstitial, onImageLoaded);
					return;
				}
			}
		}
		if (onImageLoaded != null)
		{
			onImageLoaded(null);
		}
	}

	private void FireInterstitialCompleteCallback()
	{
		if (this._interstitialCompleteCallback != null)
		{
			this._interstitialCompleteCallback();
		}
		// Cleared after invoking, so later triggers do nothing until DisplayInterstitials stores a
		// new callback.
		this._interstitialCompleteCallback = null;
	}

	public void DisplayInterstitials(Action callback)
	{
		// Stored before the loop so a later load failure, selection or dismissal can fire it.
		this._interstitialCompleteCallback = callback;
		bool interstitialShown = false;
		if (DatabaseManager.TunableDB.TunableData.Interstitials != null && DatabaseManager.TunableDB.TunableData.Interstitials.Count > 0)
		{
			List<TunableInterstitial> interstitials = DatabaseManager.TunableDB.TunableData.Interstitials;
			for (int i = 0; i < interstitials.Count; i++)
			{
				TunableInterstitial interstitial = interstitials[i];
				// Every active entry whose items the user does not own becomes an inbox message,
				// whether or not it is shown; since UserOwnsInterstitialItems returns true for
				// other URL types, only stadiumselect and iapbundle entries qualify.
				if (interstitial.IsActive() && !this.UserOwnsInterstitialItems(interstitial))
				{
					InboxManager.Instance.AddInterstitialMessage(interstitial);
				}
				// ShouldInterstitialBeDisplayed is evaluated first, so it runs for every entry,
				// including its test-mode key deletion; only the first accepted entry is shown.
				if (this.ShouldInterstitialBeDisplayed(interstitial) && !interstitialShown)
				{
					interstitialShown = true;
					this.ShowInterstitial(interstitial);
				}
			}
		}
		// With nothing shown the callback fires at once; otherwise it waits for the display flow
		// to finish.
		if (!interstitialShown)
		{
			this.FireInterstitialCompleteCallback();
		}
	}

	private bool ShouldInterstitialBeDisplayed(TunableInterstitial interstitial)
	{
		// Test mode wipes the global and per-id timestamps so every check starts fresh.
		if (DatabaseManager.TestInterstitials)
		{
			PlayerPrefs.DeleteKey("InterstitialLastDisplayed");
			PlayerPrefs.DeleteKey("InterstitialLastDisplayed" + interstitial.Id.ToString());
		}
		// The start date is inclusive and the end date exclusive.
		bool activeNow = interstitial.Active && interstitial.DisplayStartDate <= TimeUtil.Now() && interstitial.DisplayEndDate > TimeUtil.Now();
		// Compares the enum name with CMS.platform as a string.
		bool forThisPlatform = interstitial.Platforms == TunableInterstitial.PlatformType.Any || interstitial.Platforms.ToString().Equals(CMS.platform);
		bool displaysLimitExceeded = false;
		string prefsKey = "InterstitialLastDisplayed";
		// Global gap across all interstitials; e.g. any interstitial shown at 10:00 and checked at
		// 10:10 gives 10 < 15, which blocks this one.
		int minMinutesBetween = DatabaseManager.TestInterstitials ? 0 : 15;
		if (this.TimeSinceInterstitialLastDisplayed(prefsKey).TotalMinutes < minMinutesBetween)
		{
			displaysLimitExceeded = true;
		}
		else
		{
			// The per-id history is checked only after the global gap has passed.
			prefsKey = "InterstitialLastDisplayed" + interstitial.Id.ToString();
			if (PlayerPrefs.HasKey(prefsKey))
			{
				// Once blocks as soon as any timestamp for this id exists; frequencies other than
				// Once, Daily and Boot are never limited here.
				if (interstitial.Frequency == TunableInterstitial.DisplayFrequency.Once)
				{
					displaysLimitExceeded = true;
				}
				else
				{
					TimeSpan timeSinceDisplayed = this.TimeSinceInterstitialLastDisplayed(prefsKey);
					if (interstitial.Frequency == TunableInterstitial.DisplayFrequency.Daily)
					{
						// E.g. shown at 20:00 and checked at 17:00 the next day gives 21 hours,
						// which blocks; checked at 18:00 it gives 22, which is allowed.
						if (timeSinceDisplayed.TotalHours < 22.0)
						{
							displaysLimitExceeded = true;
						}
					}
					else if (interstitial.Frequency == TunableInterstitial.DisplayFrequency.Boot && timeSinceDisplayed.TotalMinutes < 30.0)
					{
						displaysLimitExceeded = true;
					}
				}
			}
		}
		bool result;
		// Each URL prefix adds its own condition: stadiumselect requires the stadium to be
		// unowned, iapbundle a valid bundle that is not fully owned, and market, when BundleId is
		// above 0, Market.ShouldShowBundle.
		if (interstitial.Url.StartsWith("mlbhrd://stadiumselect"))
		{
			bool ownsStadium = DatabaseManager.ActiveUser.OwnsStadium(interstitial.StadiumId);
			result = (activeNow && forThisPlatform && !displaysLimitExceeded && !ownsStadium);
		}
		else if (interstitial.Url.StartsWith("mlbhrd://iapbundle"))
		{
			bool bundleOnOffer = IAPBundleManager.BundleIsValid(interstitial.BundleId) && !IAPBundleManager.UserOwnsAllBundleItems(interstitial.BundleId);
			result = (activeNow && forThisPlatform && !displaysLimitExceeded && bundleOnOffer);
		}
		else if (interstitial.Url.StartsWith("mlbhrd://market"))
		{
			bool showBundle = true;
			if (interstitial.BundleId > 0)
			{
				showBundle = Market.ShouldShowBundle(interstitial.BundleId, true);
			}
			result = (activeNow && forThisPlatform && !displaysLimitExceeded && showBundle);
		}
		else
		{
			result = (activeNow && forThisPlatform && !displaysLimitExceeded);
		}
		return result;
	}

	private bool UserOwnsInterstitialItems(TunableInterstitial interstitial)
	{
		bool result;
		if (interstitial.Url.StartsWith("mlbhrd://stadiumselect"))
		{
			result = DatabaseManager.ActiveUser.OwnsStadium(interstitial.StadiumId);
		}
		else if (interstitial.Url.StartsWith("mlbhrd://iapbundle"))
		{
			result = IAPBundleManager.UserOwnsAllBundleItems(interstitial.BundleId);
		}
		else
		{
			// Any other URL counts as owned, which keeps it out of the inbox.
			result = true;
		}
		return result;
	}

	private TimeSpan TimeSinceInterstitialLastDisplayed(string prefsKey)
	{
		// Roughly five years when no timestamp exists, which is longer than every threshold, so a
		// never-shown entry passes.
		TimeSpan result = TimeUtil.Now() - TimeUtil.Now().AddYears(-5);
		if (PlayerPrefs.HasKey(prefsKey))
		{
			string storedTime = PlayerPrefs.GetString(prefsKey);
			if (storedTime != null && storedTime.Length > 0)
			{
				// Parsed with the invariant culture to match how DisplayInterstitial writes the
				// value.
				DateTime lastDisplayed = Convert.ToDateTime(storedTime, System.Globalization.CultureInfo.InvariantCulture);
				result = TimeUtil.Now() - lastDisplayed;
			}
		}
		return result;
	}

	public void InterstitialWasDismissed(TunableInterstitial interstital)
	{
		// Only instances recorded in loadedInterstitials are destroyed; the completion callback
		// fires either way.
		if (this.loadedInterstitials.ContainsKey(interstital.Id.ToString()))
		{
			Interstitial interstitial = this.loadedInterstitials[interstital.Id.ToString()];
			this.loadedInterstitials.Remove(interstital.Id.ToString());
			UnityEngine.Object.Destroy(interstitial.gameObject);
		}
		this.FireInterstitialCompleteCallback();
	}

	public void InterstitialWasSelected(TunableInterstitial interstital)
	{
		// The first matching URL prefix wins; CardPack takes priority over BundleId, which takes
		// priority over the plain market.
		if (interstital.Url.StartsWith("mlbhrd://store") || interstital.Url.StartsWith("mlbhrd://market"))
		{
			if (!string.IsNullOrEmpty(interstital.CardPack))
			{
				Market.ShowPackDetail(interstital.CardPack);
			}
			else if (interstital.BundleId > 0)
			{
				Market.ShowBundleDetail(interstital.BundleId);
			}
			else
			{
				Market.ShowMarket();
			}
		}
		else if (interstital.Url.StartsWith("mlbhrd://playerselect"))
		{
			// A PlayerId of 0 or more wins over PlayerYear; negative values fall through to the
			// next option.
			if (interstital.PlayerId >= 0)
			{
				PlayerSelect.PlayerDeeplink(interstital.PlayerId);
			}
			else if (interstital.PlayerYear >= 0)
			{
				PlayerSelect.YearDeeplink(interstital.PlayerYear);
			}
			else
			{
				PlayerSelect.ShowPlayerSelect();
			}
		}
		else if (interstital.Url.StartsWith("mlbhrd://stadiumselect"))
		{
			if (interstital.StadiumId >= 0)
			{
				StadiumSelect.GoDirectlyToStadium(interstital.StadiumId);
			}
			else
			{
				StadiumSelect.Show();
			}
		}
		else if (interstital.Url.StartsWith("mlbhrd://iapbundle"))
		{
			this.TryPurchaseBundleItem(interstital.BundleId);
		}
		else if (interstital.Url.StartsWith("cyvera") && CanOpenURL.CanApplicationOpenURL(interstital.Url))
		{
			Application.OpenURL(interstital.Url);
		}
		else if (interstital.Url.StartsWith("http"))
		{
			Application.OpenURL(interstital.Url);
		}
		this.FireInterstitialCompleteCallback();
	}

	public void InterstitialCallback(AssetBundleData.AssetBundleType assetbundleType, UnityEngine.Object assetbundleObject)
	{
		// A null load logs and ends the flow so the caller is not left waiting.
		if (assetbundleObject != null)
		{
			this.DisplayInterstitial(this.interstitialData, assetbundleObject as Texture2D);
		}
		else
		{
			Debug.Log("InterstitialCallback called, assetbundleObject == null");
			this.FireInterstitialCompleteCallback();
		}
	}

	public void ShowInterstitial(TunableInterstitial data)
	{
		// Stored before loading; the download closure reads the field when the texture arrives.
		this.interstitialData = data;
		if (this.interstitialData.IsServerImage)
		{
			TextureLibrary.GetDownloadableTexture(this.interstitialData.ImageUrl, delegate(Texture2D image)
			{
				this.DisplayInterstitial(this.interstitialData, image);
			});
		}
		else
		{
			CMS.Instance.LoadInterstitialAssetBundle(this.interstitialData.ImageName, new Action<AssetBundleData.AssetBundleType, UnityEngine.Object>(this.InterstitialCallback));
		}
	}

	private void DisplayInterstitial(TunableInterstitial data, Texture2D image)
	{
		// A null image ends the flow without recording a display time.
		if (image == null)
		{
			Debug.Log("Interstitial image is null");
			this.FireInterstitialCompleteCallback();
		}
		else
		{
			GameObject interstitialObject = NGUITools.AddChild(this.interstitialContainer, this.interstitialPrefab.gameObject);
			this.interstitial = interstitialObject.GetComponent<Interstitial>();
			this.interstitial.SetupInterstitial(data, image, new Action<TunableInterstitial>(this.InterstitialWasSelected), new Action<TunableInterstitial>(this.InterstitialWasDismissed));
			// Dictionary.Add throws if an instance with the same Id is still registered.
			this.loadedInterstitials.Add(data.Id.ToString(), this.interstitial);
			string key = "InterstitialLastDisplayed";
			// Both keys get the same moment, in the invariant culture, so the global 15-minute gap
			// and the per-id frequency both restart from this display.
			PlayerPrefs.SetString(key, TimeUtil.Now().ToString(System.Globalization.CultureInfo.InvariantCulture));
			key = "InterstitialLastDisplayed" + data.Id.ToString();
			PlayerPrefs.SetString(key, TimeUtil.Now().ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	private void TryPurchaseBundleItem(int bundleId)
	{
		// A purchase needs both the bundle data and its IAP item; if either is missing, the error
		// popup for code 0 is shown instead.
		TunableIAPBundle bundleDataById = IAPBundleManager.GetBundleDataById(bundleId);
		BundleItem bundleIAPById = IAPBundleManager.GetBundleIAPById(bundleId);
		if (bundleDataById != null && bundleIAPById != null)
		{
			// Without a connection, the popup for error 10018 is shown and closes on any button.
			if (!DerbyNetwork.Instance.HasInternetConnection())
			{
				ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10018), PopupButtons.OK, new object[0]);
				popup.GetResult(delegate(PopupResult result)
				{
					popup.Close();
				});
			}
			else
			{
				DatabaseManager.IAPManager.TriggerPurchaseIAP(bundleIAPById, delegate(bool success)
				{
					// Only a successful purchase redeems the bundle and then refreshes tracker
					// data; failure does nothing.
					if (success)
					{
						DatabaseManager.ActiveUser.RedeemIAPBundle(bundleDataById);
						DerbyNetwork.Instance.UpdateUserTrackerData();
					}
				});
			}
		}
		else
		{
			ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(0), PopupButtons.OK, new object[0]);
			popup.GetResult(delegate(PopupResult result)
			{
				popup.Close();
			});
		}
	}
}
