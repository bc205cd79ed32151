/*
 * The screen a PlayDialog calls back into: back, retro mode and, when the profile already holds
 * progress, the profile screen where it can be reset before a new game.
 */
using UnityEngine;

public class PlayScreen : UIScreen
{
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
