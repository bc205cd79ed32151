// Stand-in for Prime31's Google IAB plug-in (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): a store that answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0067 // events only a real store or sign-in would raise

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
}

public class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;

    internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }

    internal static void RaiseInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
    }
}

public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        Debug.Log("GoogleIAB.init: billing supported");
        // Raised at once inside init; the plug-in's events come on a later frame.
        GoogleIABManager.RaiseBillingSupported();
    }

    // Nothing was ever bought here, so the inventory owns nothing.
    public static void queryInventory(string[] skus)
    {
        Debug.Log("GoogleIAB.queryInventory(" + string.Join(",", skus) + "): no purchases");
        GoogleIABManager.RaiseInventory(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
    }

    public static void purchaseProduct(string sku)
    {
        // Only logs; the plug-in reports the outcome through a GoogleIABManager event.
        Debug.Log("GoogleIAB: purchase of " + sku + " failed: not paid");
    }
}
