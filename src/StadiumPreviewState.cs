/*
 * Drives the pregame stadium preview screen for one StadiumDBData held in m_stadiumData, which
 * every method reads. SetupPreview fills the texture, name, logo, owned count, ticker, sale block
 * and action button. ShowState then calls AnimateInDrawer, which opens the purchase rewards drawer
 * for an unowned stadium or the objectives drawer for an owned one in Arcade mode. The action
 * button either buys through IAPManager, whose success path unlocks the stadium and may load its
 * bundle, or proceeds to the game once the stadium is cached or a connection exists.
 */
using CYVERA.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;


public class StadiumPreviewState : PregameUIState
{
    // Anchors
    [Header("Anchors")]
    [SerializeField]
    private GameObject previewCenterAnchorObject;

    [SerializeField]
    private GameObject bottomDetailsAnchorObject;

    // Stadium Details
    [Header("Stadium Details")]
    [SerializeField]
    private UITexture stadiumPreviewTexture;

    [SerializeField]
    private UISprite stadiumAsgLogo;

    [SerializeField]
    private UISprite bottomDetailsContainer;

    [SerializeField]
    private UILabel stadiumNameLabel;

    [SerializeField]
    private UILabel ownedLabel;

    [SerializeField]
    private UILabel actionButtonText;

    [SerializeField]
    private ScrollingTextHorizontalTicker stadiumInfoTicker;

    // Buttons
    [Header("Buttons")]
    [SerializeField]
    private UIButton buyButton;

    [SerializeField]
    private UIButton playButton;

    // Objectives
    [Header("Objectives")]
    [SerializeField]
    private UISprite objectiveDrawer;

    [SerializeField]
    private List<StadiumObjectiveRow> objectiveRows;

    // Purchase Rewards
    [Header("PurchaseRewards")]
    [SerializeField]
    private UISprite purchaseRewardDrawer;

    [SerializeField]
    private UILabel purchaseBuckRewardLabel;

    [SerializeField]
    private UILabel purchaseCoinRewardLabel;

    // Sale Items
    [Header("Sale Items")]
    [SerializeField]
    private SaleBlock saleBlock;

    private const string OWNED_TEMPLATE_TEXT = "[FFFFFF]{0}[-] [656565]OF[-] [FFFFFF]{1}[-] [656565]OWNED[-]";

    private const string SELECT_STADIUM = "SELECT STADIUM";

    private const string PURCHASE_STADIUM_TEMPLATE = "PURCHASE STADIUM FOR {0}";

    /// <summary>
    /// Null until the first ShowState or SetupPreview, and kept between shows.
    /// </summary>
    private ObjectPersistence.StadiumDBData m_stadiumData;

    public override void Rebuild()
    {
        ShowState();
    }

    public override void ShowState(Action OnShowCallback = null)
    {
        // Only when no stadium has been set does it fall back to the user's StadiumUsed; later
        // shows keep the stadium SetupPreview last received.
        if(m_stadiumData == null)
        {
            m_stadiumData = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            SetupPreview(m_stadiumData);
        }

        // The wrapper passes a null callback through harmlessly; AnimateInDrawer runs as soon as
        // base.ShowState returns, whenever the callback fires.
        base.ShowState(() =>
        {
            if (OnShowCallback != null)
            {
                OnShowCallback();
            }
        });

        AnimateInDrawer();
    }

    public override void HideState(bool animate = false, Action OnHideCallback = null)
    {
        // Closing the drawers before hiding means the next show starts with none open, and
        // AnimateInDrawer chooses again.
        HideAllDrawers();
        base.HideState(animate, OnHideCallback);
    }

    public void SetupPreview()
    {
        if(m_stadiumData != null)
        {
            SetupPreview(m_stadiumData);
        }
    }

    public void SetupPreview(ObjectPersistence.StadiumDBData stadiumData)
    {
        m_stadiumData = stadiumData;

        FindAndSetTexture();

        stadiumNameLabel.text = m_stadiumData.Name.ToUpper();
        stadiumAsgLogo.spriteName = string.Format("ASGLogo{0}", Utilities.GetYearForStadium(m_stadiumData.Id));
        // Reads the static text set by StadiumSelectState, so it reflects that list's last
        // BuildState.
        ownedLabel.text = StadiumSelectState.CurrentOwnedText;

        // Drawers stay closed here; they reopen only through AnimateInDrawer on show or after an
        // unlock.
        HideAllDrawers();
        SetupActionButton();
        SetupNewsTicker(stadiumData);

        bool stadiumOwned = DatabaseManager.ActiveUser.OwnsStadium(m_stadiumData.Id);

        // The sale banner shows only for an LTOActive stadium the user does not own.
        if(m_stadiumData.LTOActive && !stadiumOwned)
        {
            saleBlock.ShowSaleData
            (
                m_stadiumData.GetLTOMinutesRemaining(),
                "ON SALE!"
            );
        }
        else
        {
            saleBlock.Hide();
        }
    }

    private void SetupActionButton()
    {
        if (DatabaseManager.ActiveUser.OwnsStadium(m_stadiumData.Id))
        {
            actionButtonText.text = SELECT_STADIUM;
            NGUITools.SetActive(buyButton.gameObject, false);
            NGUITools.SetActive(playButton.gameObject, true);
        }
        else
        {
            // Find returns null when no IAP entry has this StadiumID, and that case shows the
            // fixed default price instead.
            ObjectPersistence.StadiumItem siData = 
                DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == m_stadiumData.Id);

            if (siData != null && siData.DisplayPrice != null)
            {
                if (siData.DisplayPrice != null)
                {
                    actionButtonText.text = string.Format(PURCHASE_STADIUM_TEMPLATE, siData.DisplayPrice);
                }
            }
            else
            {
                actionButtonText.text = string.Format(PURCHASE_STADIUM_TEMPLATE, "$4.99");
            }
            
            NGUITools.SetActive(buyButton.gameObject, true);
            NGUITools.SetActive(playButton.gameObject, false);
        }
    }

    private void ShowPurchaseRewardItems()
    {
        ObjectPersistence.StadiumItem siData =
                DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == m_stadiumData.Id);

        // The drawer needs a matching IAP entry, but the amounts come from the stadium record and
        // are formatted N0 with group separators, e.g. 2500 becomes 2,500 in an en-US culture.
        if (siData != null)
        {
            purchaseBuckRewardLabel.text = m_stadiumData.MLBuckReward.ToString("N0");
            purchaseCoinRewardLabel.text = m_stadiumData.CoinReward.ToString("N0");

            NGUITools.SetActive(purchaseRewardDrawer.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(purchaseRewardDrawer.gameObject, false);
        }        
    }

    private void ShowObjectiveDrawer(int stadiumId)
    {
        NGUITools.SetActive(objectiveDrawer.gameObject, true);

        ObjectPersistence.ObjectiveDataGroup easyObj = 
            DatabaseManager.ObjectivesDB
            .GetActiveObjective(ArcadeObjectivesManager.Difficulty.e_Easy, stadiumId);

        ObjectPersistence.ObjectiveDataGroup mediumObj = 
            DatabaseManager.ObjectivesDB
            .GetActiveObjective(ArcadeObjectivesManager.Difficulty.e_Medium, stadiumId);

        ObjectPersistence.ObjectiveDataGroup hardObj = 
            DatabaseManager.ObjectivesDB
            .GetActiveObjective(ArcadeObjectivesManager.Difficulty.e_Hard, stadiumId);

        // Rows map by index to easy, medium and hard, so objectiveRows needs at least three
        // entries or this throws.
        objectiveRows[0].SetObjectiveData(easyObj);
        objectiveRows[1].SetObjectiveData(mediumObj);
        objectiveRows[2].SetObjectiveData(hardObj);
    }

    private void HideRewardsAndShowObjectives()
    {
        ShowObjectiveDrawer(m_stadiumData.Id);
        NGUITools.SetActive(purchaseRewardDrawer.gameObject, false);
    }

    private void HideAllDrawers()
    {
        NGUITools.SetActive(objectiveDrawer.gameObject, false);
        NGUITools.SetActive(purchaseRewardDrawer.gameObject, false);
    }

    private void AnimateInDrawer()
    {
        bool stadiumOwned = DatabaseManager.ActiveUser.OwnsStadium(m_stadiumData.Id);

        // An unowned stadium always shows purchase rewards; an owned one shows objectives only in
        // Arcade, and in other modes no drawer opens.
        if(!stadiumOwned)
        {
            ShowPurchaseRewardItems();
        }
        else if(GameMode.GetGameMode() == eGameMode.Arcade)
        {
            ShowObjectiveDrawer(m_stadiumData.Id);
        }
    }

    private void SetupNewsTicker(ObjectPersistence.StadiumDBData stadiumData)
    {
        stadiumInfoTicker.ClearItems();

        // Strips newlines and tabs, then splits on "- " so each dash-led bullet becomes a ticker
        // item; "- Big wall\n- Short porch" yields "", "Big wall" and "Short porch", because None
        // keeps the empty first part.
        string formattedDesc = stadiumData.Desc.Replace("\n", string.Empty).Replace("\t", string.Empty);
        string[] descItems = formattedDesc.Split(new string[] { "- " }, System.StringSplitOptions.None);

        foreach(string item in descItems)
        {
            stadiumInfoTicker.AddTextItem(item);
        }
    }

    private void FindAndSetTexture()
    {
        // Loads the "full" variant, while list tiles use "preview"; when no texture is found, the
        // previous one stays visible.
        Texture2D texture = ContentManagementSystem.CMS_Stadium.GetStadiumTexture(m_stadiumData.Id, "full");
        if (texture != null)
        {
            stadiumPreviewTexture.mainTexture = texture;
        }
    }

    private void HideObjectiveDrawer()
    {
        NGUITools.SetActive(objectiveDrawer.gameObject, false);
    }

    private void SelectStadium()
    {
        bool stadiumCached = ContentManagementSystem.CMS.Instance.IsStadiumCached(m_stadiumData.Id);
        // An uncached stadium needs a connection to download its bundle, so being offline shows an
        // error popup and the screen stays put.
        if (!stadiumCached && !DerbyNetwork.Instance.HasInternetConnection())
        {
            string noInternetError = Localization.instance.Get("$Bundle_NoStadium");
            ModalPopup conErrPopup = PopupFactory.CreateModalErrorPopup(noInternetError, PopupButtons.OK);
            conErrPopup.GetResult(result =>
            {
                conErrPopup.Close();
            });
        }
        else
        {
            // The choice is saved before moving to player select, and only after that does the
            // bundle load start for an uncached stadium.
            DatabaseManager.ActiveUser.StadiumUsed = m_stadiumData.Id;
            DatabaseManager.UserDb.SaveList();
            PregameUI.Instance.ShowPlayerSelectState();

            if(GameMode.GetGameMode() == eGameMode.Arcade)
            {
                AnalyticsManager.Track(EventNames.StadiumSelectArcade);
            }
            else
            {
                AnalyticsManager.Track(EventNames.StadiumSelectDerby);
            }

            if (!stadiumCached)
            {
                ContentManagementSystem.CMS.Instance.LoadStadiumAssetBundle(m_stadiumData.Id);
            }
        }
    }

    private void TryPurchaseStadium()
    {
        // Refreshes the IAP list first; on failure, or when no item matches this stadium, nothing
        // happens and no message is shown.
        DatabaseManager.IAPManager.GetIAPs((success) =>
        {
            if (success)
            {
                ObjectPersistence.StadiumItem siData =
                    DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == m_stadiumData.Id);

                if (siData == null)
                {
                    return;
                }

                DatabaseManager.IAPManager.TriggerPurchaseIAP(siData, UnlockStadium);
            }
        }, true, false);
    }

    /// <summary>
    /// Runs as the purchase callback; on success the button switches to select and play, and the
    /// objective drawer replaces the reward drawer.
    /// </summary>
    private void UnlockStadium(bool success)
    {
        if (!success)
        {
            return;
        }

        SetupActionButton();
        HideRewardsAndShowObjectives();

        // With UseCMS enabled, the newly owned stadium's bundle starts loading right away.
        if(ContentManagementSystem.CMS.Instance.UseCMS)
        {
            ContentManagementSystem.CMS.Instance.LoadStadiumAssetBundle(m_stadiumData.Id);
        }
    }

    public void HandleActionButtonClick()
    {
        // Ownership is checked at click time, so after an unlock the same button plays without a
        // rebuild.
        if (DatabaseManager.ActiveUser.OwnsStadium(m_stadiumData.Id))
        {
            OnPlayButtonClick();
        }
        else
        {
            TryPurchaseStadium();
        }
    }

    public void OnPlayButtonClick()
    {
        bool stadiumCached = ContentManagementSystem.CMS.Instance.IsStadiumCached(m_stadiumData.Id);
        // This is the same cache and connection gate as SelectStadium, but the success path goes
        // straight to the game instead of player select.
        if (!stadiumCached && !DerbyNetwork.Instance.HasInternetConnection())
        {
            string noInternetError = Localization.instance.Get("$Bundle_NoStadium");
            ModalPopup conErrPopup = PopupFactory.CreateModalErrorPopup(noInternetError, PopupButtons.OK);
            conErrPopup.GetResult(result =>
            {
                conErrPopup.Close();
            });
        }
        else
        {
            if (!stadiumCached)
            {
                ContentManagementSystem.CMS.Instance.LoadStadiumAssetBundle(m_stadiumData.Id);
            }

            DatabaseManager.ActiveUser.StadiumUsed = m_stadiumData.Id;
            DatabaseManager.UserDb.SaveList();

            PregameUI.Instance.ProceedToGame();
        }        
    }
}
