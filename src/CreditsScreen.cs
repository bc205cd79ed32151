/*
 * Hosts the credits page. Init creates a CreditsDialog under this object, loads its layout and
 * initialises it with this screen, so the dialog's back button can call Back, which switches the
 * interface to the main menu.
 */
using UnityEngine;

public class CreditsScreen : UIScreen
{
    // Operations
    public CreditsScreen()
    {
    }
    
    public static CreditsScreen Create()
    {
        GameObject newGOBranch = new GameObject("CreditsScreen");
        return ((CreditsScreen)newGOBranch.AddComponent(typeof(CreditsScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = CreditsDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/credits_screen/credits_screen");
        m_currentDialog.Init(this);
    }

    public void Back()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
    }
}
