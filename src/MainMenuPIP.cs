using System;
using System.Collections.Generic;
using static ContentManagementSystem.AssetBundleData;
using ContentManagementSystem;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;

public class MainMenuPIP : MonoBehaviour
{
    [SerializeField]
    private UITexture pipTexture;
    [SerializeField]
    private GameObject notification;

    private TunableInterstitial interstitialData;

    public event Action<TunableInterstitial> OnPipClick;
    public event Action<MainMenuPIP> OnPipHide; 

    /// <summary>
    /// This method set's up the data for the interstitial and calls the CMS to load the image.
    /// </summary>
    public void SetInterstitialData(TunableInterstitial data, Action<TunableInterstitial> clickHandler = null)
    { 
        interstitialData = data;
        // Handlers accumulate. Passing the same handler on a second call adds it again, and it
        // then fires twice per click.
        if (clickHandler != null)
        {
            OnPipClick += clickHandler;
        }
        // Kept invisible until the image arrives.
        GetComponent<UIWidget>().alpha = 0f;
        CMS.Instance.LoadInterstitialAssetBundle(interstitialData.PipImageName, ShowPipTexture);
    }

    /// <summary>
    /// Load the texture and show the interstitial.
    /// If there is no image for some reason, notify listeners so the pip can be hidden.
    /// </summary>
    /// <param name="bundleType">Bundle type.</param>
    /// <param name="assetbundleObject">Assetbundle object.</param>
    private void ShowPipTexture(AssetBundleType bundleType, UnityEngine.Object assetbundleObject)
    {
        if (assetbundleObject != null)
        {
            Texture2D tex = assetbundleObject as Texture2D;
            pipTexture.mainTexture = tex;
            GetComponent<UIWidget>().alpha = 1f;
            NGUITools.SetActive(gameObject, true);
        }
        else if (OnPipHide != null)
        {
            OnPipHide(this);
        }
    }

    /// <summary>
    /// Clicking the interstitial sends the click event to the registered listeners and logs the click.
    /// </summary>
    public void ClickPip()
    {
        if (OnPipClick != null)
        {
            OnPipClick(interstitialData);
        }
        // Logged even with no click listeners. Nothing is logged if no data was set.
        LogPipClick(interstitialData);
    }

    private void LogPipClick(TunableInterstitial data)
    {
        if (data != null)
        {
            Dictionary<string, object> eventParams = new Dictionary<string, object>()
            {
                { EventNames.Interstitial_ImageName, data.ImageName }
            };

            AnalyticsManager.Track(EventNames.Interstitial_PipClick, eventParams);
        }
    }
}
