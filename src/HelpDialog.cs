/*
 * Builds the help page from a back button, which plays a soft bubble sound, and a help text view.
 * A release of the back button goes to the owning HelpScreen, which returns to the main menu. Init
 * must run first so that the parent screen is stored.
 */
using UnityEngine;

public class HelpDialog : UIDialog
{
    // Attributes
    private enum eButtons
    {
        BUTTON_BACK = 0
    }
    private HelpScreen m_parentScreen;

    // Operations
    public HelpDialog()
    {
    }
    
    public static HelpDialog Create()
    {
        GameObject newGOBranch = new GameObject("HelpDialog");
        return ((HelpDialog)newGOBranch.AddComponent(typeof(HelpDialog)));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);

        m_parentScreen = (HelpScreen)oScreen;
        
        OLD_UIButton button = CreateButton((int)eButtons.BUTTON_BACK, "back", "back_active");
        button.SetSound("bubble_burst_soft");
        CreateTextView(-1, "help");
    }

    public override void OnTouchRelease(int sender)
    {
        eButtons eSender = (eButtons)sender;
        switch (eSender)
        {
            case eButtons.BUTTON_BACK:
                m_parentScreen.Back();
                break;
        }
    }
}
