// Stand-in for the "RR" in-app billing plug-in (RRInappBillingPluginKit, RRInappBillingCallback): a store that answers unpaid.
using System;
using UnityEngine;
#pragma warning disable CS0067 // events only a real store or sign-in would raise

/// <summary>
/// BuyProduct logs, then raises purchaseFailed with the product id; success and cancel never fire.
/// </summary>
public class RRInappBillingCallback
{
    public static event Action<string> purchaseSuccessful;
    public static event Action<string> purchaseFailed;
    public static event Action<string> purchaseCancelled;

    internal static void RaisePurchaseFailed(string reason) { if (purchaseFailed != null) purchaseFailed(reason); }
}

public static class RRInappBillingPluginKit
{
    public static void InitInAppBillingSupport() { Debug.Log("RRInappBilling: InitInAppBillingSupport"); }

    public static void BuyProduct(string productId)
    {
        Debug.Log("RRInappBilling: purchase of " + productId + " failed: not paid");
        RRInappBillingCallback.RaisePurchaseFailed(productId);
    }
}
