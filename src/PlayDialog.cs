/*
 * Builds the play-selection buttons and acts on their release. It calls back into the PlayScreen
 * for back, retro mode and the reset-profile prompt, and into the Game singleton to start a level
 * or open the map. Which buttons show depends on the current profile: the player pack flag
 * controls new worlds, and the saved progress decides which continue button appears.
 */
using UnityEngine;

public class PlayDialog : UIDialog
{
	private enum eButtons
	{
		BUTTON_BACK,
		BUTTON_PLAY,
		BUTTON_PLAY_RETRO,
		BUTTON_CONTINUE,
		BUTTON_CONTINUE_DISABLED,
		BUTTON_NEW_WORLDS
	}

	private PlayScreen m_parentScreen;

	public static PlayDialog Create()
	{
		GameObject gameObject = new GameObject("PlayDialog");
		return (PlayDialog)gameObject.AddComponent(typeof(PlayDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);
		m_parentScreen = (PlayScreen)oScreen;
		// The ids 0 to 5 passed here match the eButtons ordinals that OnTouchRelease switches on.
		OLD_UIButton uIButton = CreateButton(0, "back", "back_active");
		uIButton.SetSound("bubble_burst_soft");
		uIButton = CreateBubbleButton(1, "new_game", "new_game_active", 0);
		uIButton.SetSound("bubble_burst_soft");
		OLD_UIButton uIButton2 = CreateBubbleButton(2, "play_retro_game", "play_retro_game_active", 0);
		uIButton2.SetSound("bubble_burst_soft");
		OLD_UIButton uIButton3 = CreateButton(3, "continue", "continue_active");
		uIButton3.SetSound("bubble_burst_soft");
		OLD_UIButton uIButton4 = CreateButton(4, "continue_disabled", "continue_disabled_active");
		uIButton4.SetSound("bubble_burst_soft");
		OLD_UIButton uIButton5 = CreateButton(5, "newworlds", "newworlds_active");
		uIButton5.SetSound("bubble_burst_soft");
		// New worlds is shown only when the player pack flag is set, the reverse of the main
		// menu's more-apps button.
		if (!Game.GetGame().GetCurrentProfile().GetPlayerPack())
		{
			uIButton5.Hide();
		}
		// Exactly one of continue and continue_disabled stays visible. The disabled one has no
		// case in OnTouchRelease, so releasing it does nothing.
		if (Game.GetGame().GetCurrentProfile().GetGameProgress().IsProfileEmpty())
		{
			uIButton3.Hide();
		}
		else
		{
			uIButton4.Hide();
		}
		GetDisplayObject("play_retro_game_disabled").SetUIVisible(false);
	}

	public OLD_UIButton CreateBubbleButton(int id, string inactiveImageName, string activeImageName, int flags)
	{
		UIBubbleButton uIBubbleButton = UIBubbleButton.Create("BubbleButton_" + inactiveImageName);
		uIBubbleButton.transform.parent = base.transform;
		uIBubbleButton.Init(this, id, flags, inactiveImageName, activeImageName, "bubble_" + inactiveImageName, "bubble_" + activeImageName);
		m_touchContainer.Add(uIBubbleButton);
		GetDisplayObject(activeImageName).SetUIVisible(false);
		GetDisplayObject(inactiveImageName).SetUIVisible(true);
		return uIBubbleButton;
	}

	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
		case eButtons.BUTTON_BACK:
			m_parentScreen.Back();
			break;
		case eButtons.BUTTON_PLAY:
		{
			Game game = Game.GetGame();
			game.isOtherWorld = false;
			// A fresh profile is marked used and saved before the first level starts. Any other
			// profile opens the screen's reset-profile dialog instead.
			if (game.GetCurrentProfile().GetGameProgress().IsProfileEmpty())
			{
				game.GetCurrentProfile().GetGameProgress().SetProfileEmpty(false);
				game.SaveProfileData();
				game.StartLevel("giana_start", "0-0", 0, false);
			}
			else
			{
				m_parentScreen.GoToResetProfileDialog();
			}
			break;
		}
		case eButtons.BUTTON_PLAY_RETRO:
			m_parentScreen.GoToPlayRetroScreen();
			break;
		case eButtons.BUTTON_CONTINUE:
			// isOtherWorld is left unchanged here, so the map keeps whichever world choice was
			// last set.
			Game.GetGame().GoToMap();
			break;
		case eButtons.BUTTON_NEW_WORLDS:
			Game.GetGame().isOtherWorld = true;
			Game.GetGame().GoToMap();
			break;
		}
	}
}
