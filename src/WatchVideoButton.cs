/*
 * Drives a rewarded-video button. SetCurrencyReward sets the reward currency and amount, and the
 * button's look follows from them. A click asks AdManager for a video at a placement chosen by
 * currency. On completion the button raises OnVideoComplete and, if the video succeeded, credits
 * the user 1.5 seconds later, saves, and syncs when online.
 */
using System;
using System.Collections;
using UnityEngine;

public class WatchVideoButton : MonoBehaviour
{
    [SerializeField] private GameObject coinIcon;
    [SerializeField] private GameObject buckIcon;
    [SerializeField] private UILabel amountLabel;

    [SerializeField] private UISprite buttonBackground;
    [SerializeField] private Color coinColor = new Color32(198, 157, 74, 255);
    [SerializeField] private Color buckColor = new Color32(90, 161, 253, 255);

    /// <summary>
    /// These fields are set by SetCurrencyReward and are read at click time and when the reward is
    /// given, so that call must come first.
    /// </summary>
    private Currency.Type rewardCurrencyType;
    private int rewardAmount;

    /// <summary>
    /// Carries success, currency and amount, and is raised before the reward is credited.
    /// </summary>
    public event Action<bool, Currency.Type, int> OnVideoComplete;
    
    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void SetCurrencyReward(Currency.Type currencyType, int amount)
    {
        rewardCurrencyType = currencyType;
        rewardAmount = amount;
        
        bool isCoin = (currencyType == Currency.Type.Coins);
        
        var settings = GetComponent<ColorSettings>();
        // Any non-coin currency gets the buck color and icon.
        buttonBackground.color = isCoin ? coinColor : buckColor;
        
        NGUITools.SetActive(coinIcon, isCoin);
        NGUITools.SetActive(buckIcon, !isCoin);
        
        amountLabel.text = amount.ToString();
    }

    public void OnButtonClick()
    {
        // The placement is chosen from the stored currency, so it follows the last
        // SetCurrencyReward call.
        AdManager.ShowRewardVideo(VideoComplete, rewardCurrencyType == Currency.Type.Coins
            ? AdManager.Placements.MAIN_MENU_PIP_COINS
            : AdManager.Placements.MAIN_MENU_PIP_BUCKS);
    }

    void VideoComplete(bool success)
    {
        Debug.Log("OnVideoComplete: " + success);
        // Listeners are notified whether or not the video succeeded.
        OnVideoComplete?.Invoke(success, rewardCurrencyType, rewardAmount);
        if (success)
            StartCoroutine(GiveRewardAfterDelay());
    }

    IEnumerator GiveRewardAfterDelay(float delay = 1.5f)
    {
        yield return new WaitForSeconds(delay);

        // Non-coin rewards go to the SeltaLor balance.
        if (rewardCurrencyType == Currency.Type.Coins)
        {
            DatabaseManager.ActiveUser.Coins += rewardAmount;
        }
        else
        {
            DatabaseManager.ActiveUser.SeltaLor += rewardAmount;
        }

        // The balance is saved locally first, and the tracker data is only sent when an internet
        // connection is reported.
        DatabaseManager.UserDb.SaveList();
        
        if (DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.UpdateUserTrackerData();
        }
    }
}
