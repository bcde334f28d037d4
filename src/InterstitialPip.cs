/*
 * Shows a small clickable thumbnail for an interstitial. SetInterstitialData loads the thumbnail
 * image from an asset bundle and makes the object visible once it arrives. If the load returns
 * nothing, it raises OnPipHide so the owner can remove it. A click raises OnPipClick with the
 * stored data and logs an analytics event.
 */
using ContentManagementSystem;
using CYVERA.Analytics;
using ObjectPersistence;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InterstitialPip : MonoBehaviour
{
	[SerializeField]
	private UITexture pipImage;

	private TunableInterstitial interstitialData;

	public event Action<TunableInterstitial> OnPipClick;

	public event Action<InterstitialPip> OnPipHide;

	/// <summary>
	/// Each call adds clickHandler to OnPipClick again, so calling twice with the same handler runs
	/// it twice per click.
	/// </summary>
	public void SetInterstitialData(TunableInterstitial data, Action<TunableInterstitial> clickHandler = null)
	{
		this.interstitialData = data;
		if (clickHandler != null)
		{
			this.OnPipClick += clickHandler;
		}
		CMS.Instance.LoadInterstitialAssetBundle(this.interstitialData.PipImageName, new Action<AssetBundleData.AssetBundleType, UnityEngine.Object>(this.ShowPipTexture));
	}

	private void ShowPipTexture(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object assetbundleObject)
	{
		if (assetbundleObject != null)
		{
			this.pipImage.mainTexture = assetbundleObject as Texture2D;
			NGUITools.SetActive(base.gameObject, true);
		}
		else if (this.OnPipHide != null)
		{
			this.OnPipHide(this);
		}
	}

	public void ClickPip()
	{
		if (this.OnPipClick != null)
		{
			this.OnPipClick(this.interstitialData);
		}
		// The click is logged even when no handler is subscribed.
		this.LogPipClick(this.interstitialData);
	}

	private void LogPipClick(TunableInterstitial data)
	{
		if (data != null)
		{
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			eventData.Add(EventNames.Interstitial_ImageName, data.ImageName);
			AnalyticsManager.Track(EventNames.Interstitial_PipClick, eventData);
		}
	}
}
