/*
 * Shows one main-menu ad image. SetupAd must run first to supply the texture, the link and a
 * callback that fires when the ad object is destroyed. GoToAddress sends an ad-click analytics
 * event with the texture name and link, then opens the link.
 */
using CYVERA.Analytics;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuAd : MonoBehaviour
{
  public UITexture m_adTexture;
  public string m_WWWAddress;
  private MainMenuAd.DestroyCallback m_destroyCallback;

  private void OnDestroy()
  {
    if (this.m_destroyCallback == null)
      return;
    // Lets the owner learn that this ad object is gone.
    this.m_destroyCallback();
  }

  public void SetupAd(Texture2D texture, string link, MainMenuAd.DestroyCallback destroyCallback)
  {
    this.m_WWWAddress = link;
    this.m_adTexture.mainTexture = texture;
    this.m_adTexture.MakePixelPerfect();
    this.m_destroyCallback = destroyCallback;
  }

  public void GoToAddress()
  {
    Dictionary<string, object> params_dict = new Dictionary<string, object>()
    {
      {
        EventNames.Ad_Clicked_PName,
        this.m_adTexture.mainTexture.name
      },
      {
        EventNames.Ad_Clicked_PAddress,
        this.m_WWWAddress
      }
    };
    AnalyticsManager.Track(EventNames.Ad_Clicked, params_dict);
    Application.OpenURL(this.m_WWWAddress);
  }

  public delegate void DestroyCallback();
}
