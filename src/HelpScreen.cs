/*
 * Hosts the help page. Init creates a HelpDialog under this object, loads its layout and
 * initialises it with this screen; the dialog then calls Back, which switches the interface to the
 * main menu.
 */
using UnityEngine;

public class HelpScreen : UIScreen
{
    // Operations
    public HelpScreen()
    {
    }
    
    public static HelpScreen Create()
    {
        GameObject newGOBranch = new GameObject("HelpScreen");
        return ((HelpScreen)newGOBranch.AddComponent(typeof(HelpScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = HelpDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/help_screen/help_screen");
        m_currentDialog.Init(this);        
    }

    public void Back()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
    }
}
