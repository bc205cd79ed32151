/*
 * Shows the Brirenix notice with a single silent button; releasing it ends the startup sequence by
 * sending StartupScreen to the main menu.
 */
using UnityEngine;

public class BrirenixDialog : UIDialog 
{
	public BrirenixDialog()
	{
	}
	
	private enum eButtons
	{
		BUTTON_OK = 0
	}
	
	private StartupScreen m_screen;
	
	public static BrirenixDialog Create()
	{		
		GameObject pTemp = new GameObject( "BrirenixDialog" );
		return (BrirenixDialog)pTemp.AddComponent(typeof(BrirenixDialog));
	}
	
	public override void Init( UIScreen oScreen )
	{
		base.Init( oScreen );
		// The cast requires the owning screen to be a StartupScreen; any other screen type throws
		// InvalidCastException here.
		m_screen = (StartupScreen)oScreen;
		
		OLD_UIButton pButton = null;
		
		pButton = CreateButton( (int)eButtons.BUTTON_OK, "no", "no_active" );
		pButton.SetSound( string.Empty );
	}
	
	public override void OnTouchRelease( int sender )
	{
		eButtons button = (eButtons)sender;
		
		m_screen.SoundQuestionFinished();
	}
}
