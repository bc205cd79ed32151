/*
 * Asks at startup whether sound should play. The answer is kept in the profile, saved, applied to
 * the audio player, and then StartupScreen goes on to the main menu.
 */
using UnityEngine;

public class SoundDialog : UIDialog
{
	private enum eButtons
	{
		BUTTON_YES = 0,
		BUTTON_NO
	}

	private StartupScreen m_screen;

	public static SoundDialog Create()
	{
		GameObject pTemp = new GameObject( "SoundDialog" );
		return (SoundDialog)pTemp.AddComponent(typeof(SoundDialog));
	}

	public override void Init( UIScreen oScreen )
	{
		base.Init( oScreen );
		m_screen = (StartupScreen)oScreen;

		CreateButton( (int)eButtons.BUTTON_YES, "yes", "yes_active" ).SetSound( string.Empty );
		CreateButton( (int)eButtons.BUTTON_NO, "no", "no_active" ).SetSound( string.Empty );
	}

	public override void OnTouchRelease( int sender )
	{
		bool soundOn = ((eButtons)sender == eButtons.BUTTON_YES);

		Game.GetGame().GetCurrentProfile().SetSoundSettings( soundOn );
		Game.GetGame().SaveProfileData();
		if( soundOn )
			Managers.AudioPlayer.EnableSounds();
		else
			Managers.AudioPlayer.DisableSounds();

		m_screen.SoundQuestionFinished();
	}
}
