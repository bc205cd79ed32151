/*
 * Builds the purchase dialog for InappScreen. Create attaches the component to a new GameObject,
 * Init creates a buy button and a back button, and OnTouchRelease forwards their presses to the
 * parent screen's Buy or Back.
 */
using UnityEngine;

public class InappDialog : UIDialog
{
    private InappScreen m_parentScreen;

    public InappDialog() :
        base()
    {
    }

    public static InappDialog Create()
    {
        GameObject acGo = new GameObject("InappDialog");
        return (InappDialog)acGo.AddComponent(typeof(InappDialog));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);
		
		// The cast throws if the screen passed in is not an InappScreen. OnTouchRelease relies on
		// this field, so Init must run before any button is pressed.
		m_parentScreen = (InappScreen) oScreen;

		OLD_UIButton acButtonMoreApps = CreateButton((int)eButtons.BUTTON_BUY, "more_apps_active", "more_apps");
		acButtonMoreApps.SetSound("bubble_burst_soft");  
		
		OLD_UIButton acButtonBack = CreateButton((int)eButtons.BUTTON_BACK, "back", "back_active");
		acButtonBack.SetSound("bubble_burst_soft");  
	}

    public override void OnTouchRelease(int iSender)
    {    
		// Sender ids are the eButtons values given to CreateButton in Init. Any other id matches
		// no case and is ignored.
		eButtons eButton = (eButtons)iSender;
		switch(eButton)
		{
		case eButtons.BUTTON_BUY:		
			m_parentScreen.Buy();
			break;
		case eButtons.BUTTON_BACK:		
			m_parentScreen.Back();
			break;				
		}
    }

    private enum eButtons
    {
        BUTTON_BUY,
		BUTTON_BACK
    }
}
