/*
 * Connects the GoogleIAB billing plugin to the game. Start subscribes to the billing-supported
 * event and initialises the plugin. Once billing is supported, the shop is marked usable,
 * inventory and purchase results are subscribed to, and owned products are queried. Owned
 * level-pack products unlock their pack in the current profile. Purchase results are passed on
 * through the static OnShopResponse event, and the other handlers raise OnRestoreResponse and
 * OnRefund.
 */
using UnityEngine; 
using System;
using System.Collections.Generic;


public class ShopManager : MonoBehaviour {
	
	public static string AIRPORT_CODE_COLOGNE = "terminal";
	private bool m_initialized = false;
	/// <summary>
	/// Static, so other code can check it without a ShopManager instance.
	/// </summary>
	public static bool m_canuseshop = false;
	

	public delegate void ShopEvent(bool success, string message);
	public static event ShopEvent OnShopResponse;

	public delegate void RestoreEvent(bool success, string message);
	public static event RestoreEvent OnRestoreResponse;

	public delegate void RefundEvent(string itemid);
	public static event RefundEvent OnRefund;

	
	// Use this for initialization 
	void Start () 
	{
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		
		
		GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );

		m_initialized = true;
		
		
	}

	void OnDisable()
	{
	}

	public static void Buy(string itemid)
	{
		Debug.Log("Buying " + itemid);
		GoogleIAB.purchaseProduct("lvlpack_1");
		
	}

	public static void Restore()
	{
		GoogleIAB.queryInventory(new string[]{"lvlpack_1"} );
	}

	void OnBillingSupported()
	{
		m_initialized = true;
		ShopManager.m_canuseshop = true;
		
		GoogleIABManager.queryInventorySucceededEvent += OnInventoryFinished;
		GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccess;
		
		
		GoogleIAB.queryInventory(new string[]{"lvlpack_1"} );
		
		
		
	}
	
	void OnInventoryFinished(List<GooglePurchase> p, List<GoogleSkuInfo> s)
	{
		foreach(GooglePurchase k in p)
		{
			if(k.productId.Contains("lvlpack"))
			{
				// "lvlpack_1" splits into ["lvlpack", "1"], giving pack 1. Any id containing
				// "lvlpack" must have a number after an underscore, or this throws.
				string[] temp = k.productId.Split('_');
				int levelpackid = Convert.ToInt16(temp[1]);
			 	Game.GetGame().GetCurrentProfile().UnlockLevelpack( levelpackid );
			}
		}
	}
	
	void OnPurchaseSuccess(GooglePurchase p)
	{
		// An event with no subscribers is null, hence the check before each Invoke.
		if (OnShopResponse != null)
		{
			OnShopResponse.Invoke(true, p.productId);
		}
		
		
	}
	
	void OnPurchaseFailed(string itemid)
	{
		if (OnShopResponse != null)
		{
			OnShopResponse.Invoke(false, "Error");
		}
		
	}
	
	
	void OnRestoreFinished()  
	{
		if (OnRestoreResponse != null)
		{
			OnRestoreResponse.Invoke(true, string.Empty);
		}
	}

	void OnRestoreFailed(string reason) // Failed Restoring Transactions.
	{
		if (OnRestoreResponse != null)
		{
			OnRestoreResponse.Invoke(false, reason);
		}
		
	}


	void OnPurchaseRefunded(string itemid) 
	{
		if (OnRefund != null)
		{
			OnRefund(itemid);
		}
	}

	
	/// <summary>
	/// Becomes true at the end of Start, whether or not billing turns out to be supported.
	/// </summary>
	public bool IsInitialized
	{
		get { return m_initialized; }
	}

}
