/*
 * Analytics backend that passes events, screen views and payments to the Flurry SDK. Every call
 * first turns its optional object-valued parameter dictionary into strings, dropping entries whose
 * key or value is null. Init chooses between the test and the live Android key and sets debug
 * logging from flags in FlurryEvents.
 */
using System.Collections.Generic;
using FlurrySDK;

namespace CYVERA.Analytics
{
    public class FlurryService : IAnalyticsService
    {
        public FlurryService()
        {
        }

        public void Init()
        {
            Flurry.Init(FlurryEvents.FLURRY_TEST ? FlurryEvents.Key_Test_Android : FlurryEvents.Key_Android, FlurryEvents.ENABLE_DEBUG);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> parms = null)
        {
            Flurry.LogEvent(eventName, ParameterStringConversion(parms));
        }

        public void TrackState(string stateName, Dictionary<string, object> parms = null)
        {
            // Screen views are logged as ordinary events with a VIEW_ prefix, so "Inbox" becomes
            // "VIEW_Inbox".
            Flurry.LogEvent("VIEW_" + stateName, ParameterStringConversion(parms));
        }

        public void TrackMonetization(string productName, string productId, int quantity, double dollarValue, string currency, string transactionId, Dictionary<string, object> parms = null)
        {
            Flurry.LogPayment(productName, productId, quantity, dollarValue, currency, transactionId, ParameterStringConversion(parms));
        }

        /// <summary>
        /// Returns an empty dictionary when parms is null, so the SDK calls never get a null
        /// parameter map.
        /// </summary>
        private Dictionary<string, string> ParameterStringConversion(Dictionary<string, object> parms)
        {
            Dictionary<string, string> stringParms = new Dictionary<string, string>();
            if (parms != null)
            {
                foreach (KeyValuePair<string, object> kVP in parms)
                {
                    if (kVP.Key != null && kVP.Value != null)
                    {
                        // Each value is turned into text with ToString, so an int 5 becomes "5"; a
                        // repeated key would keep the last value.
                        stringParms[kVP.Key] = kVP.Value.ToString();
                    }
                }
            }
            return stringParms;
        }

        public string Name { get { return "FLURRY"; } }
    }
}
