/*
 * Shows one interstitial image and reports its view and click to analytics, then hands selection
 * and dismissal to the callbacks given in SetupInterstitial. That setup must run before either
 * button handler. A click calls the selected callback and then always goes through the close path.
 */
using System;
using System.Collections.Generic;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;

public class Interstitial : MonoBehaviour
{
	[SerializeField]
	private UITexture image;

	private TunableInterstitial interstitialData;

	private Action<TunableInterstitial> onSelected;

	private Action<TunableInterstitial> onDismissed;

	public void SetupInterstitial(TunableInterstitial data, Texture2D texture, Action<TunableInterstitial> selectedCallback, Action<TunableInterstitial> dismissedCallback)
	{
		interstitialData = data;
		onSelected = selectedCallback;
		onDismissed = dismissedCallback;
		image.mainTexture = texture;
		NGUITools.SetActive(gameObject, true);
		if (data != null)
		{
			// Null data still shows the image but tracks no view.
			AnalyticsManager.Track(EventNames.Interstitial_View, new Dictionary<string, object> { { EventNames.Interstitial_ImageName, data.ImageName } });
		}
	}

	public void OnInterstitialClicked()
	{
		if (interstitialData != null)
		{
			AnalyticsManager.Track(EventNames.Interstitial_Click, new Dictionary<string, object>
			{
				{ EventNames.Interstitial_ImageName, interstitialData.ImageName },
				{ EventNames.Interstitial_URL, interstitialData.Url }
			});
			if (onSelected != null)
			{
				onSelected(interstitialData);
			}
		}
		OnCloseClicked();
	}

	public void OnCloseClicked()
	{
		// When there is data and a dismiss callback, the callback is left to remove this object;
		// in every other case the object destroys itself.
		if (interstitialData != null && onDismissed != null)
		{
			onDismissed(interstitialData);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
