/*
 * Checks a Google Play purchase locally: it needs an order ID, a purchase token, a package name
 * equal to the app's identifier and a non-empty type. It logs the result and reports it to the
 * optional callback.
 */
using System;
using Prime31;
using UnityEngine;

namespace CYVERA.Analytics
{
    public class PurchaseValidator
    {
        public void ValidateReceipt(GooglePurchase purchase, string type, string price, string currency, Action<bool> callback)
        {
            bool valid = purchase != null
                && !string.IsNullOrEmpty(purchase.orderId)
                && !string.IsNullOrEmpty(purchase.purchaseToken)
                && purchase.packageName == Application.identifier
                && !string.IsNullOrEmpty(type);
            // Price and currency appear only in this log line and play no part in the check.
            Debug.Log(string.Format("PurchaseValidator: {0} {1} {2} {3}: {4}", purchase, type, price, currency, valid ? "valid" : "invalid"));
            if (callback != null)
                callback(valid);
        }
    }
}
