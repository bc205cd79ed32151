/*
 * Builds the main menu's bubble and plain buttons, and turns each released button id into a
 * navigation call on the owning MainMenuScreen. Init must get that MainMenuScreen, because it
 * casts its argument and keeps it for OnTouchRelease. Each button id is an ordinal of
 * eMainMenuElements.
 */
using UnityEngine;

public class MainMenuDialog : UIDialog
{
	/// <summary>
	/// The ordinals matter: the ints given at creation, such as 1 for play and 8 for profile, are
	/// cast back to these members when a button is released.
	/// </summary>
	public enum eMainMenuElements
	{
		BUTTON_NONE,
		BUTTON_PLAY,
		BUTTON_STORE,
		BUTTON_OPTIONS,
		BUTTON_HELP,
		BUTTON_CREDITS,
		BUTTON_MORE_APPS,
		BUTTON_OPEN_FEINT,
		BUTTON_PROFILE,
		BUTTON_FULL_VERSION
	}

	private MainMenuScreen m_parentScreen;

	public static MainMenuDialog Create()
	{
		GameObject gameObject = new GameObject("MainMenuDialog");
		return (MainMenuDialog)gameObject.AddComponent(typeof(MainMenuDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);
		m_parentScreen = (MainMenuScreen)oScreen;
		CreateBubbleButton(1, "play", "play_active", 0);
		CreateBubbleButton(3, "options", "options_active", 0);
		CreateBubbleButton(4, "help", "help_active", 0);
		CreateBubbleButton(5, "credits", "credits_active", 0);
		CreateBubbleButton(8, "profile", "profile_active", 0);
		OLD_UIButton uIButton = CreateButton(6, "more_apps", "more_apps_active");
		// The more-apps button stays hidden whenever the profile's player pack flag is set.
		if (Game.GetGame().GetCurrentProfile().GetPlayerPack())
		{
			uIButton.Hide();
		}
		OLD_UIButton uIButton2 = base.CreateButton(7, "openfeint", "openfeint_active", 2);
		if (!Game.GetGame().GetCurrentProfile().PlayerWantsGameServices)
		{
			uIButton2.Hide();
		}
	}

	public override void OnTouchRelease(int sender)
	{
		switch ((eMainMenuElements)sender)
		{
		case eMainMenuElements.BUTTON_PLAY:
			m_parentScreen.Play();
			// The object hidden here is named by CreateBubbleButton as "bubble_" plus the inactive
			// image name.
			GetDisplayObject("bubble_play").SetUIVisible(false);
			break;
		case eMainMenuElements.BUTTON_OPEN_FEINT:
			OpenFeintController.ViewDashboard();
			break;
		case eMainMenuElements.BUTTON_OPTIONS:
			m_parentScreen.GoToOptions();
			GetDisplayObject("bubble_options").SetUIVisible(false);
			break;
		case eMainMenuElements.BUTTON_HELP:
			m_parentScreen.GoToHelp();
			GetDisplayObject("bubble_help").SetUIVisible(false);
			break;
		case eMainMenuElements.BUTTON_CREDITS:
			m_parentScreen.GoToCredits();
			GetDisplayObject("bubble_credits").SetUIVisible(false);
			break;
		case eMainMenuElements.BUTTON_PROFILE:
			m_parentScreen.GoToProfile();
			break;
		case eMainMenuElements.BUTTON_MORE_APPS:
			m_parentScreen.Inapp();
			break;
		}
	}

	/// <summary>
	/// With inactiveImageName "play", the button uses the display objects "play", "play_active",
	/// "bubble_play" and "bubble_play_active". It joins the touch container so its releases reach
	/// OnTouchRelease, and it starts with only the inactive image shown.
	/// </summary>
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
}
