/*
 * Sends the game's analytics calls to the Adobe mobile SDK. Init starts a lifecycle object that
 * lasts across scenes, event and state calls pass straight through, and purchases become an action
 * plus a lifetime-value increase. For purchases, tunable data supplies the Canadian dollar
 * conversion and picks which key layout encodes the product.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;

namespace CYVERA.Analytics
{
    /// <summary>
    ///  This is the class for Adobe Analytics service.
    /// </summary>
    public class AdobeAnalyticsService : IAnalyticsService
    {
        public AdobeAnalyticsService()
        {
        }

        #region Public methods

        /// <summary>
        /// Call this before tracking anything. Create ignores repeat calls, so calling Init again
        /// only switches debug logging off again.
        /// </summary>
        public void Init()
        {
            AdobeLifetimeManager.Create();   
            com.adobe.mobile.ADBMobile.SetDebugLogging(false);
        }

        public void TrackEvent(string eventName , Dictionary<string, object> parms = null)
        {
            com.adobe.mobile.ADBMobile.TrackAction(eventName,parms);
        }

        public void TrackState(string stateName,Dictionary<string , object> parms = null)
        {
            com.adobe.mobile.ADBMobile.TrackState(stateName,parms);
        }

#pragma warning disable CS0612
        /// <summary>
        /// The same parameters go to both SDK calls. A null parms is passed on as is.
        /// </summary>
        public void TrackMonetization(double dollarValue, Dictionary<string , object> parms = null)
        {
            com.adobe.mobile.ADBMobile.TrackLifetimeValueIncrease(dollarValue, parms);
            com.adobe.mobile.ADBMobile.TrackAction(EventNames.PURCHASE, parms );
        }

        public void TrackMonetization(string productName, string productId ,int quantity ,  
            double dollarValue, string currency , string transactionId, Dictionary<string, object> parms = null)
        {
            // The branches below add keys, so a new dictionary is needed here. A caller's
            // dictionary is changed in place and must not already hold those keys, because
            // Dictionary.Add throws on a duplicate.
            if( parms == null )
                parms = new Dictionary<string , object>() ;

           if( currency == "US" || 
               currency == "USD" || 
               currency == "CAD" )       
           {
                // Only CAD is scaled. For example, 2.00 CAD with a factor of 0.75 becomes 1.5, and
                // that value goes into both the product string and the lifetime increase.
                if( currency == "CAD" )
                    dollarValue *= DatabaseManager.TunableDB.TunableData.CanadianDollarConversion;   
                TunableData.RevenueTrackingFormat format = DatabaseManager.TunableDB.TunableData.revenueTrackingFormat;

                // The formats differ only in whether the keys have the && prefix and whether the
                // event is purchase or iap-purchase. A format other than A to D tracks no action,
                // but lifetime value still increases below.
                if( format == TunableData.RevenueTrackingFormat.A )
                {
                    parms.Add( "&&events", "purchase"); 
                    // Builds category;id;quantity;value, so gem_pack with quantity 2 and value 1.5
                    // gives IAP;gem_pack;2;1.5.
                    parms.Add( "&&products", String.Format("{0};{1};{2};{3}", 
                        "IAP", productId , quantity , dollarValue ) );
                    com.adobe.mobile.ADBMobile.TrackAction( EventNames.PURCHASE, parms);
                }
                else if( format == TunableData.RevenueTrackingFormat.B )
                {
                    parms.Add( "&&events", "iap-purchase"); 
                    parms.Add( "&&products", String.Format("{0};{1};{2};{3}", 
                        "IAP", productId , quantity , dollarValue ) );
                    com.adobe.mobile.ADBMobile.TrackAction( EventNames.PURCHASE, parms);
                }
                else if( format == TunableData.RevenueTrackingFormat.C )
                {
                    parms.Add( "events", "purchase"); 
                    parms.Add( "products", String.Format("{0};{1};{2};{3}", 
                        "IAP", productId , quantity , dollarValue ) );
                    com.adobe.mobile.ADBMobile.TrackAction( EventNames.PURCHASE, parms);
                }
                else if( format == TunableData.RevenueTrackingFormat.D )
                {
                    parms.Add( "events", "iap-purchase"); 
                    parms.Add( "products", String.Format("{0};{1};{2};{3}", 
                        "IAP", productId , quantity , dollarValue ) );
                    com.adobe.mobile.ADBMobile.TrackAction( EventNames.PURCHASE, parms);
                }
            }
            else
            {
                // Other currencies are sent unconverted, under plain keys, as a separate action.
                parms.Add("productId", productId );
                parms.Add("dollarValue", dollarValue );
                parms.Add("currency", currency);
                com.adobe.mobile.ADBMobile.TrackAction("ForeignCurrencyPurchase", parms );
            }
            // Runs for every currency and uses the value after any conversion.
            com.adobe.mobile.ADBMobile.TrackLifetimeValueIncrease(dollarValue, parms);
        }
#pragma warning restore CS0612

        #endregion

        public string Name => "ADOBE";
    }
}
