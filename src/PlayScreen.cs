/*
 * Hosts the play selection. Init creates a PlayDialog under this object, loads its layout and
 * initialises it with this screen; the dialog calls back for back, retro mode and, when the
 * profile already holds progress, the profile screen where it can be reset before a new game.
 */
using UnityEngine;

public class PlayScreen : UIScreen
{
    public static PlayScreen Create()
    {
        GameObject newGOBranch = new GameObject("PlayScreen");
        return ((PlayScreen)newGOBranch.AddComponent(typeof(PlayScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = PlayDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/play_screen/play_screen");
        m_currentDialog.Init(this);
    }

    public void Back()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
    }

    public void GoToPlayRetroScreen()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_PLAY_RETRO);
    }

    /// <summary>
    /// The profile screen holds the reset (delete) button, so a new game over saved progress
    /// goes there first.
    /// </summary>
    public void GoToResetProfileDialog()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_PROFILE);
    }
}
