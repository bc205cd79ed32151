/*
 * Owns the main menu. Init loads the fullscreen toggle textures, then creates, loads and activates
 * the MainMenuDialog. That dialog's button handlers call back into the navigation methods here,
 * and each of those switches the global interface to one screen.
 */
using UnityEngine;

public class MainMenuScreen : UIScreen
{
	private UIDialog m_mainDialog;

	public Texture btnTexture_on;

	public Texture btnTexture_off;

	public static MainMenuScreen Create()
	{
		GameObject gameObject = new GameObject("MainMenuScreen");
		return (MainMenuScreen)gameObject.AddComponent(typeof(MainMenuScreen));
	}

	public override void Init()
	{
		btnTexture_on = (Texture)Resources.Load("dpad/full_screen_down", typeof(Texture));
		btnTexture_off = (Texture)Resources.Load("dpad/full_screen_up", typeof(Texture));
		m_mainDialog = MainMenuDialog.Create();
		m_mainDialog.transform.parent = base.transform;
		// The layout is loaded before Init because the dialog's Init looks up display objects by
		// name.
		m_mainDialog.Load("interface/main_menu/main_menu");
		m_mainDialog.Init(this);
		m_currentDialog = m_mainDialog;
	}

	public void Play()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_PLAY);
	}

	public void Inapp()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_INAPP);
	}

	public void GoToOptions()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_OPTIONS);
	}

	public void GoToHelp()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_HELP);
	}

	public void GoToCredits()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_CREDITS);
	}

	public void GoToProfile()
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_PROFILE);
	}

	public void OnGUI()
	{
		// Only the Mac desktop player draws the toggle, a 50-pixel square at the top-left corner.
		// Its texture shows the current mode, and a click flips Screen.fullScreen.
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			if (Screen.fullScreen)
			{
				if (GUI.Button(new Rect(10f, 10f, 50f, 50f), btnTexture_on, GUIStyle.none))
				{
					Screen.fullScreen = false;
				}
			}
			else if (GUI.Button(new Rect(10f, 10f, 50f, 50f), btnTexture_off, GUIStyle.none))
			{
				Screen.fullScreen = true;
			}
		}
	}
}
