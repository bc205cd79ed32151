/*
 * Hosts the profile page. Init creates a ProfileDialog under this object, loads its layout and
 * initialises it with this screen; the dialog calls back for back, the profile reset and the
 * achievements list of the game services.
 */
using UnityEngine;

public class ProfileScreen : UIScreen
{
    public static ProfileScreen Create()
    {
        GameObject newGOBranch = new GameObject("ProfileScreen");
        return ((ProfileScreen)newGOBranch.AddComponent(typeof(ProfileScreen)));
    }

    public override void Init()
    {
        base.Init();

        m_currentDialog = ProfileDialog.Create();
        m_currentDialog.transform.parent = transform;
        m_currentDialog.Load("interface/profile_screen/profile_screen");
        m_currentDialog.Init(this);
    }

    /// <summary>
    /// Hidden at once: the page opened again after a reset is built in the frame this one waits
    /// for its end-of-frame destroy, and GameObject.Find passes over inactive objects.
    /// </summary>
    public override void Release()
    {
        gameObject.SetActive(false);
        base.Release();
    }

    public void Back()
    {
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
    }

    /// <summary>
    /// Resets the profile (settings, controls, progress and achievements; saved at once) and
    /// opens this screen again so it shows the cleared score and achievement count.
    /// </summary>
    public void GoToProfileResetScreen()
    {
        Game.GetGame().GetCurrentProfile().Reset();
        UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_PROFILE);
    }

    public void GoToAchivementsScreen()
    {
        Game.GetGame().GetGS().ShowAchievements();
    }
}
