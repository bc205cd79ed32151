/*
 * Shows the level-pack purchase screen and connects it to the billing plugin. Init starts billing
 * support, then loads and initialises an InappDialog whose buttons call Buy and Back. Purchase
 * results arrive through static RRInappBillingCallback events, which the screen handles only while
 * it is enabled. A successful purchase of "lvlpack_1" marks the current profile as owning the pack
 * and saves it.
 */
using UnityEngine;

public class InappScreen : UIScreen {

    public InappScreen() :
        base()
    {
    }

    public static InappScreen Create()
    {
        GameObject acGo = new GameObject("InappScreen");
        return (InappScreen)acGo.AddComponent(typeof(InappScreen));
    }

    public override void Init()
    {
        base.Init();
		
		RRInappBillingPluginKit.InitInAppBillingSupport();
		
		m_currentDialog = InappDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/inapp_screen/inapp_screen");
        m_currentDialog.Init(this);
    }

    void OnEnable()
    {
        //event for receiving a successful purchase
        RRInappBillingCallback.purchaseSuccessful += purchaseSuccessful;
		
        //event for receiving a billing error
        RRInappBillingCallback.purchaseFailed += purchaseFailed;
		
        //event for player cancelling transaction
        RRInappBillingCallback.purchaseCancelled += purchaseCancelled;			
    }

    /// <summary>
    /// The events are static, so without unsubscribing, a disabled or destroyed screen would still
    /// receive purchase callbacks.
    /// </summary>
    void OnDisable()
    {
        //remove all event handlers
        RRInappBillingCallback.purchaseSuccessful -= purchaseSuccessful;
        RRInappBillingCallback.purchaseFailed -= purchaseFailed;
        RRInappBillingCallback.purchaseCancelled -= purchaseCancelled;			
    }


    void purchaseSuccessful( string productIdentifier )
    {
        Debug.Log( "purchased product: " + productIdentifier );
		// Only the product id requested by Buy unlocks content. Any other id is only logged.
		if(productIdentifier == "lvlpack_1")
		{
			Profile acProfile = Game.GetGame().GetCurrentProfile();
			acProfile.SetPlayerPack(true);
			// Saves the profile so the unlocked pack persists after the game closes.
			acProfile.Write();			
		}
    }

    void purchaseFailed( string error )
    {
        Debug.Log( "purchaseFailed: " + error );
    }

    void purchaseCancelled( string error )
    {
        Debug.Log( "purchaseCancelled: " + error );
    }
	
	public void Buy()
	{
        // This id must match the string that purchaseSuccessful checks, or a completed purchase
        // will not unlock the pack.
        RRInappBillingPluginKit.BuyProduct("lvlpack_1");
	}

	public void Back()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
	}
}
