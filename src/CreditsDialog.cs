/*
 * Builds the credits page from a back button and a credits text view, and passes a release of the
 * back button to the owning CreditsScreen, which returns to the main menu. Init must run before
 * any touch arrives, because it stores that parent screen.
 */
using UnityEngine;

public class CreditsDialog : UIDialog
{
    // Attributes
    private enum eButtons
    {
        BUTTON_BACK = 0,
        BUTTON_MORE_APPS
    }

    private CreditsScreen m_parentScreen;

    // Operations
    public CreditsDialog()
    {
    }
    
    public static CreditsDialog Create()
    {
        GameObject newGOBranch = new GameObject("CreditsDialog");
        return ((CreditsDialog)newGOBranch.AddComponent(typeof(CreditsDialog)));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);

        m_parentScreen = (CreditsScreen)oScreen;
        
        OLD_UIButton button = CreateButton((int)eButtons.BUTTON_BACK, "back", "back_active");
        CreateTextView(-1, "credits");
    }

    public override void OnTouchRelease(int sender)
    {
        eButtons eSender = (eButtons)sender;
        switch (eSender)
        {
            // Only the back button has a case here; releases from any other id do nothing.
            case eButtons.BUTTON_BACK:
                m_parentScreen.Back();
                break;
        }
    }
}
