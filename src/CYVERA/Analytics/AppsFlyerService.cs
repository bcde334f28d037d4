/*
 * Registers the AppsFlyer SDK and forwards events to it as rich events whose parameter values are
 * turned into strings. Init creates a persistent callback GameObject, sets the key and app id,
 * starts the SDK and requests conversion data. State changes are sent as events with a prefixed
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYVERA.Analytics
{
    public class AppsFlyerService : IAnalyticsService
    {
        private static readonly string SDK_KEY = "YOUR_APPSFLYER_DEV_KEY";
        private static readonly string IOS_APP_ID = "YOUR_IOS_APP_ID";
        private static readonly string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";


        public AppsFlyerService()
        {
        }

        /// <summary>
        /// init and createValidateInAppListener receive the same literal as the GameObject's name,
        /// so all three must change together. DontDestroyOnLoad keeps the object alive across scene
        /// loads.
        /// </summary>
        public void Init()
        {
            GameObject appsFlyerObject = new GameObject("AppsFlyerTrackerCallbacks");
            appsFlyerObject.AddComponent<AppsFlyerTrackerCallbacks>();
            UnityEngine.Object.DontDestroyOnLoad(appsFlyerObject);

            AppsFlyer.setAppsFlyerKey(SDK_KEY);

            AppsFlyer.setAppID(ANDROID_APP_ID);

            AppsFlyer.init(SDK_KEY, "AppsFlyerTrackerCallbacks");

            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");

            AppsFlyer.getConversionData();
        }

        public void TrackEvent(string eventName, Dictionary<string, object> parms = null)
        {
            // A null dictionary becomes an empty one, so trackRichEvent gets an empty map instead
            // of the null that ParameterStringConversion would return.
            if (parms == null)
            {
                parms = new Dictionary<string, object>();
            }
            AppsFlyer.trackRichEvent(eventName, ParameterStringConversion(parms));
        }

        public void TrackState(string stateName, Dictionary<string, object> parms = null)
        {
            // For example, "Menu" is sent as the event "StateChange_Menu".
            stateName = "StateChange_" + stateName;
            this.TrackEvent(stateName, parms);
        }

        public void TrackMonetization(string productName, string productId, int quantity, double dollarValue, string currency, string transactionId, Dictionary<string, object> parms = null)
        {
        }

        /// <summary>
        /// Skips entries with a null key or value and calls ToString on the rest, so 7 becomes "7".
        /// </summary>
        private Dictionary<string, string> ParameterStringConversion(Dictionary<string, object> parms)
        {
            if (parms == null)
            {
                return null;
            }
            Dictionary<string, string> stringParms = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> kVP in parms)
            {
                if (kVP.Key != null && kVP.Value != null)
                {
                    stringParms.Add(kVP.Key, kVP.Value.ToString());
                }
            }
            return stringParms;
        }

        public string Name { get { return "APPS_FLYER"; } }
    }
}
