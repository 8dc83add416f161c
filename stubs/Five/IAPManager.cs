// Stand-in for Five.IAPManager (the app store): there is no store, so a purchase answers unpaid and grants nothing.
using System;
using Albeza;
using UnityEngine;

namespace Five
{
    public class IAPManager : Singleton<IAPManager>
    {
        public event Action<string> onReceiptValidated;

        public void Purchase(string id)
        {
            Debug.Log("IAP: " + id + ": the store stand-in answers unpaid; nothing granted");
        }

        /// <summary>The store's localized price; the stand-in has none to give.</summary>
        public string GetProductCompletePrice(string id)
        {
            return string.Empty;
        }

        /// <summary>Treats a receipt for id as validated. Only tests call it; the stand-in store never does.</summary>
        public void ValidateReceipt(string id)
        {
            Tracker.Instance.Log("iap.purchase", Tracker.PayloadBasic(), Tracker.PayloadIAP(id));
            if (onReceiptValidated != null) onReceiptValidated(id);
        }
    }
}
