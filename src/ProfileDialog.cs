/*
 * Builds the player's profile dialog: Create attaches the component to a new GameObject, Init
 * creates four buttons and fills the name, score and achievement-count labels from the current
 * profile, and OnTouchRelease turns a released button's id into navigation on the parent
 * ProfileScreen or the OpenFeint dashboard. Init must run before any touch, because it sets the
 * parent screen used by three of the handlers.
 */
using UnityEngine;

public class ProfileDialog : UIDialog
{
	//------------------------------------------------------
	
	private enum eButtons
	{
		BUTTON_BACK,
		BUTTON_RESET,
		BUTTON_OPEN_FEINT,
		BUTTON_ACHIVEMENTS,
	}
	private ProfileScreen m_parentScreen;
	
	//------------------------------------------------------
	
	public ProfileDialog(){}
	
	//------------------------------------------------------
	
	public static ProfileDialog Create()
	{
		GameObject diallog_object = new GameObject("ProfileDialog");
		return (ProfileDialog)diallog_object.AddComponent(typeof(ProfileDialog));
	}
    //------------------------------------------------------

    public override void Init(UIScreen oScreen)
	{	
		base.Init(oScreen);
		// The cast throws if the dialog is attached to any screen other than a ProfileScreen.
		m_parentScreen = (ProfileScreen)oScreen;

		OLD_UIButton oBack = CreateButton((int)eButtons.BUTTON_BACK,"back","back_active");
		oBack.SetSound("bubble_burst_soft");
		
		OLD_UIButton oReset = CreateButton((int)eButtons.BUTTON_RESET, "delete", "delete_active");
		oReset.SetSound("bubble_burst_soft");

		OLD_UIButton oAchivBttn = CreateButton((int)eButtons.BUTTON_ACHIVEMENTS, "achievements_off", "achievements_on");
		oAchivBttn.SetSound("bubble_burst_soft");

        OLD_UIButton oOpenFeint = CreateButton((int)eButtons.BUTTON_OPEN_FEINT, "online", "online_active");
        oOpenFeint.SetSound("bubble_burst_soft");


        // Labels are found by scene object name, then by component type name.
        OLD_UILabel profName = (OLD_UILabel)GetObject("profile_name").GetComponent("OLD_UILabel");
        OLD_UILabel profScore = (OLD_UILabel)GetObject("score").GetComponent("OLD_UILabel");
        OLD_UILabel profAchivs = (OLD_UILabel)GetObject("achievements").GetComponent("OLD_UILabel");

		string prof_stuff = Game.GetGame().GetCurrentProfile().GetName();
        profName.SetText(prof_stuff);

		prof_stuff = Game.GetGame().GetCurrentProfile().GetGameProgress().GetScore().ToString();
		profScore.SetText(prof_stuff);

		prof_stuff = Game.GetGame().GetCurrentProfile().GetUnlockedAchievementsNumber().ToString();
		profAchivs.SetText(prof_stuff);
		
		// Both branches hide the name label and the "name" object; only the "OpenFeit" object's
		// visibility follows the game-services preference.
		if(!Game.GetGame().GetCurrentProfile().PlayerWantsGameServices)
        {
            profName.SetVisible(false);
			GetDisplayObject("name").SetUIVisible(false);
			GetDisplayObject("OpenFeit").SetUIVisible(false);
        }
        else
        {
			profName.SetVisible(false);
			GetDisplayObject("name").SetUIVisible(false);
			GetDisplayObject("OpenFeit").SetUIVisible(true);
		}
		
		// turn off the openfeint button if we're disconnected
		if (!Game.GetGame().GetCurrentProfile().PlayerWantsGameServices)
		{
			oOpenFeint.Hide();
		}
	}
	//---------------------------------------------------
	
	public override void OnTouchRelease(int sender)
	{
         // An id outside the enum matches no case, so nothing happens.
         eButtons eTouchButton = (eButtons)sender;
		switch(eTouchButton)
		{
			case eButtons.BUTTON_BACK:
				m_parentScreen.Back();
			break;
			
			case eButtons.BUTTON_RESET:
				m_parentScreen.GoToProfileResetScreen();
			break;

            case eButtons.BUTTON_OPEN_FEINT:
                OpenFeintController.ViewDashboard();
            break;

			case eButtons.BUTTON_ACHIVEMENTS:
				m_parentScreen.GoToAchivementsScreen();
			break;
			
		}
		
	}
	//---------------------------------------------------
	
	public override void UpdateTimed(int deltat)
	{
		// Timed updates go only to the base dialog.
		base.UpdateTimed(deltat);
	}
}
