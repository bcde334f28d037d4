using System;
using UnityEngine;

// The ads stand-in: no ad network is reached. A rewarded video is always available, plays nothing and reports at once
// that it was watched to its end; the news feed's ad is a blank placeholder image with a name and a link; no offer wall.
public class AdManager
{
    /// <summary>
    /// Placement names callers pass in; the calls below ignore them.
    /// </summary>
    public static class Placements
    {
        public const string PACK_UPGRADE = "pack_upgrade";
        public const string PACK_TIMER_REDUCTION = "pack_timer_reduction";
        public const string DOUBLE_REWARDS = "double_rewards";
        public const string OBJECTIVE_SKIP = "objective_skip";
        public const string MAIN_MENU_PIP_COINS = "main_menu_pip_coins";
        public const string MAIN_MENU_PIP_BUCKS = "main_menu_pip_bucks";
    }

    public class ClickableAd
    {
        public Texture2D m_texture;
        public string m_link = string.Empty;
    }

    /// <summary>
    /// Public and static, so callers can read or change the reward amounts.
    /// </summary>
    public static int adRewardCoins = 400;
    public static int adRewardSeltaLor = 1;

    private static readonly AdManager instance = new AdManager();

    public static AdManager Instance { get { return instance; } }

    public static bool IsRewardedVideoAvailable(string placement = "")
    {
        return true;
    }

    public static bool OfferWallAvailable()
    {
        return false;
    }

    /// <summary>
    /// The callback runs before this returns, always with true. A null callback is allowed.
    /// </summary>
    public static void ShowRewardVideo(Action<bool> callback, string placement = "")
    {
        Debug.Log("AdManager: rewarded video for " + placement + " watched to its end");
        if (callback != null)
            callback(true);
    }

    public static void DisplayNoAdsAvailablePopup()
    {
        ModalPopup popup = PopupFactory.CreateModalPopup("No videos are available right now. Please try again later.", "No Videos", PopupButtons.OK);
        popup.GetResult(result => popup.Close());
    }

    public ClickableAd GetNewsFeedAd()
    {
        // Every call makes a new 2x2 texture.
        return new ClickableAd { m_texture = new Texture2D(2, 2) { name = "news_feed_ad" }, m_link = "http://localhost/ads/news_feed_ad" };
    }
}
