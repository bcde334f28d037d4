/*
 * Contract for an analytics backend that tracks generic events, named screen states and money
 * purchases, each with optional extra parameters.
 */
using System.Collections.Generic;

namespace CYVERA.Analytics
{
    public interface IAnalyticsService
    {
        void TrackEvent(string eventName, Dictionary<string, object> parms = null);

        void TrackState(string stateName, Dictionary<string, object> parms = null);

        void TrackMonetization(string productName, string productId, int quantity, double dollarValue, string currency, string transactionId, Dictionary<string, object> parms = null);
    }
}
