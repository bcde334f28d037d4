/*
 * Drives the season pass purchase popup. ShowPopup checks connectivity, the active season, the
 * user's progress and the three store items, then fills prices, chooses which purchase buttons to
 * show and starts the countdown clock before activating the popup. activeSeason and seasonProgress
 * are filled by ShowPopup and read by the click handlers, so those handlers expect ShowPopup to
 * have run. Each purchase click looks up its store item and hands it to PurchasePassIAP with the
 * unlock action to run on success. Any failed check goes through ShowErrorMessage, whose OK closes
 * the popup as well.
 */
using UnityEngine;
using ObjectPersistence;
using CYVERA.Analytics;
using System.Collections.Generic;


/// <summary>
/// Modal popup that is presented the Active Season Data.
/// This data will reference the season feature data, which defines what array of rewards are bundle
/// with each pass.
/// </summary>
public class SeasonPassPopup: MonoBehaviour
{
    //
    // Unity
    //

    [SerializeField] private CircleClock resetClock;

    [Header( "Buttons" )]
    [SerializeField] private UIButton passButton;
    [SerializeField] private UIButton premiumButton;
    [SerializeField] private UIButton upgradeButton;

    [SerializeField] private UILabel passPriceLabel;
    [SerializeField] private UILabel premiumPriceLabel;
    [SerializeField] private UILabel upgradePriceLabel;

    [Header( "Line item labels" )]
    [SerializeField] private UILabel lineItemPassOne;
    [SerializeField] private UILabel lineItemPassTwo;
    [SerializeField] private UILabel lineItemPassThree;
    [SerializeField] private UILabel lineItemPassPlusOne;
    [SerializeField] private UILabel lineItemPassPlusTwo;
    [SerializeField] private UILabel lineItemPassPlusThree;

    /// <summary>
    /// Raised after a successful purchase has been unlocked and saved, just before the popup
    /// closes.
    /// </summary>
    public event System.Action OnPassPurchased;

    //
    // Data
    //
    private Season activeSeason = null;
    /// <summary>
    /// Assigned only after activeSeason is found, so a non-null value here means activeSeason is
    /// set too; the click handlers rely on that.
    /// </summary>
    private SeasonProgress seasonProgress = null;

    #region Presentation
    /// <summary>
    /// Shows the popup, which sets up the pricing, and verifies all the necessary information.
    /// </summary>
    public void ShowPopup()
    {
        if( !DerbyNetwork.Instance.HasInternetConnection() )
        {
            ShowErrorMessage( DatabaseManager.ErrorDb.PostError( 10018 ) );
            return;
        }

        activeSeason = SeasonPassManager.GetActiveSeason();
        if( activeSeason == null )
        {
            ShowErrorMessage( string.Empty );
            return;
        }

        seasonProgress = DatabaseManager.ActiveUser.GetProgressForSeason( activeSeason );
        // With both passes owned there is nothing to sell, so the popup stops before any store
        // lookup.
        if( seasonProgress.premiumPlusPurchased && seasonProgress.premiumPurchased )
        {
            ShowErrorMessage( "All passes have been purchased for this season." );
            return;
        }

        SeasonPassItem passItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.Pass );
        SeasonPassItem premiumItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.PassPlus );
        SeasonPassItem upgradeItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.PassUpgrade );

        // All three items must exist because all three price labels are filled, even when only
        // some of the buttons are shown.
        if( passItem == null || premiumItem == null || upgradeItem == null )
        {
            ShowErrorMessage( string.Empty );
            return;
        }

        passPriceLabel.text = passItem.DisplayPrice;
        premiumPriceLabel.text = premiumItem.DisplayPrice;
        upgradePriceLabel.text = upgradeItem.DisplayPrice;

        // With neither pass owned, Pass and Pass Plus are offered; with only Pass owned, just the
        // upgrade is offered. The remaining case, Pass Plus owned without Pass, is treated as
        // fully purchased.
        if( !seasonProgress.premiumPlusPurchased && !seasonProgress.premiumPurchased )
        {
            passButton.gameObject.SetActive( true );
            premiumButton.gameObject.SetActive( true );
            upgradeButton.gameObject.SetActive( false );
        }
        else if( !seasonProgress.premiumPlusPurchased && seasonProgress.premiumPurchased )
        {
            passButton.gameObject.SetActive( false );
            premiumButton.gameObject.SetActive( false );
            upgradeButton.gameObject.SetActive( true );
        }
        else
        {
            ShowErrorMessage( "All passes have been purchased for this season." );
            return;
        }

        // Both columns read the same three localization keys.
        lineItemPassOne.text = Localization.instance.Get( "$SeasonPass_PopupItem1" );
        lineItemPassTwo.text = Localization.instance.Get( "$SeasonPass_PopupItem2" );
        lineItemPassThree.text = Localization.instance.Get( "$SeasonPass_PopupItem3" );
        lineItemPassPlusOne.text = Localization.instance.Get( "$SeasonPass_PopupItem1" );
        lineItemPassPlusTwo.text = Localization.instance.Get( "$SeasonPass_PopupItem2" );
        lineItemPassPlusThree.text = Localization.instance.Get( "$SeasonPass_PopupItem3" );

        // The clock gets the season's full length and the time left until its end date.
        resetClock.SetTimeRemaining( TimeUtil.TotalTime( activeSeason.startDate, activeSeason.endDate ), TimeUtil.TimeRemaining( activeSeason.endDate ) );
        gameObject.SetActive( true );
    }

    /// <summary>
    /// Deactivates the game object.
    /// </summary>
    public void ClosePopup()
    {
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Popup listener, which is tied to the UIButton to trigger the Pass Expiration Information to be shown.
    /// </summary>
    public void OnExpireInfoClick()
    {
        string t = Localization.instance.Get( "$SeasonPass_ExpireInfo_Title" );
        string m = Localization.instance.Get( "$SeasonPass_ExpireInfo" );

        ModalPopup infoPopup = PopupFactory.CreateModalPopup( m, t, PopupButtons.OK );
        // The OK result only closes the info popup; this popup stays open.
        infoPopup.GetResult( ( PopupResult result ) =>
        {
            infoPopup.Close();
        } );
    }
    #endregion

    #region Purchase
    /// <summary>
    /// Used to consolidate passpurchase logic - triggers the in-app-store plugin, ensures that there's internet connectvity
    /// presents user with error popup if the transaction fails, etc.
    /// </summary>
    /// <param name="iapItem">IAP item.</param>
    /// <param name="purchaseAction">Purchase action.</param>
    private void PurchasePassIAP( SeasonPassItem iapItem, System.Action purchaseAction )
    {
        // The result arrives in a callback. On success the unlock runs before SaveAllUserData so
        // the new pass state is what gets saved, then listeners are notified, the popup closes and
        // the purchase is tracked with its season id and pass type.
        DatabaseManager.IAPManager.TriggerPurchaseIAP( iapItem, ( bool success ) =>
          {
              if( success )
              {
                  if( purchaseAction != null )
                  {
                      purchaseAction();
                  }

                  DatabaseManager.ActiveUser.SaveAllUserData();

                  if( OnPassPurchased != null )
                  {
                      OnPassPurchased();
                  }

                  ClosePopup();
                  AnalyticsManager.Track( EventNames.Market_BuySeasonPass, new Dictionary<string, object>
                   {
                       { EventNames.SeasonID, iapItem.SeasonId },
                       { EventNames.PassType, iapItem.PassType }
                   } );
              }
              else
              {
                  // An unsuccessful purchase only shows an error; this popup stays open so the
                  // user can try again.
                  ModalPopup popup = PopupFactory.CreateModalErrorPopup( DatabaseManager.ErrorDb.PostError( 10010 ), PopupButtons.OK );
                  popup.GetResult( ( PopupResult result ) =>
                  {
                      popup.Close();
                  } );
              }
          } );
    }

    /// <summary>
    /// Click event to trigger when Pass purchase button is interacted with.
    /// </summary>
    public void ClickPurchasePass()
    {
        // seasonProgress stays null until ShowPopup gets past its checks, so a click before that
        // shows the generic error.
        if( seasonProgress == null )
        {
            ShowErrorMessage( string.Empty );
            return;
        }
        if( seasonProgress.premiumPurchased )
        {
            ShowErrorMessage( "This pass has already been purchased for the current season." );
        }

        SeasonPassItem iapItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.Pass );

        if( iapItem == null )
        {
            ShowErrorMessage( DatabaseManager.ErrorDb.PostError( 0 ) );
            return;
        }

        // A Pass purchase unlocks premium, while both the Pass Plus purchase and the upgrade
        // unlock premium plus.
        PurchasePassIAP( iapItem, DatabaseManager.ActiveUser.UnlockSeasonPremium );
    }

    /// <summary>
    /// Click event to trigger when Pass Plus purchase button is interacted with.
    /// </summary>
    public void ClickPurchasePremium()
    {
        if( seasonProgress == null )
        {
            ShowErrorMessage( string.Empty );
            return;
        }
        if( seasonProgress.premiumPlusPurchased )
        {
            ShowErrorMessage( "This pass has already been purchased for the current season." );
        }

        SeasonPassItem iapItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.PassPlus );

        if( iapItem == null )
        {
            ShowErrorMessage( DatabaseManager.ErrorDb.PostError( 0 ) );
            return;
        }

        PurchasePassIAP( iapItem, DatabaseManager.ActiveUser.UnlockSeasonPremiumPlus );
    }

    /// <summary>
    /// Click event to trigger when Pass Plus upgrade button is interacted with.
    /// </summary>
    public void ClickPurchaseUpgrade()
    {
        if( seasonProgress == null )
        {
            ShowErrorMessage( string.Empty );
            return;
        }
        if( seasonProgress.premiumPlusPurchased )
        {
            ShowErrorMessage( "This pass has already been purchased for the current season." );
        }

        SeasonPassItem iapItem = IAPSeasonPassManager.GetPassItemByIdAndType( activeSeason.id, SeasonPassItem.SeasonIAPType.PassUpgrade );

        if( iapItem == null )
        {
            ShowErrorMessage( DatabaseManager.ErrorDb.PostError( 0 ) );
            return;
        }

        // The upgrade grants the same premium plus unlock as buying Pass Plus outright; only the
        // store item and its price differ.
        PurchasePassIAP( iapItem, DatabaseManager.ActiveUser.UnlockSeasonPremiumPlus );
    }
    #endregion

    /// <summary>
    /// Puts up a modal that informs player that some error has happened, and the season pass popup will close.
    /// </summary>
    /// <param name="message">Message.</param>
    private void ShowErrorMessage( string message = "" )
    {
        // Null or empty messages, including the string.Empty calls above, are replaced by a
        // generic text.
        if( string.IsNullOrEmpty( message ) )
        {
            message = "An unexpected error occurred.";
        }

        ModalPopup error = PopupFactory.CreateModalErrorPopup( message, PopupButtons.OK );
        error.GetResult( ( PopupResult result ) =>
        {
            error.Close();
            // Every error ends the popup session, whether it came from ShowPopup or from a click
            // handler.
            ClosePopup();
        } );
    }
}
