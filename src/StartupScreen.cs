/*
 * Drives the startup sequence as a small state machine. Init picks the first state, and each state
 * swaps the current child dialog for a newly created one loaded from its interface path. Dialogs
 * report back through SplashFinished, SoundQuestionFinished or OpenFeintInfoDialogClosed, which
 * pick the next state or hand over to the main menu. State requests are queued by SetState and
 * carried out on the next UpdateTimed, which also drives the active dialog.
 */
using UnityEngine;

public class StartupScreen : UIScreen, OpenFeintInfoDialogListener
{
	public StartupScreen ()
	{
	}
	
	public static StartupScreen Create ()
	{
		GameObject pTemp = new GameObject( "StartupScreen" );
		return (StartupScreen)pTemp.AddComponent(typeof(StartupScreen));
	}
	
	public override void Init ()
	{
		// A profile with the Brirenix flag sees its notice only on first start; in every other case
		// the sequence starts straight at the title logo.
		if( Game.GetGame().IsFirstStart() == true )
		{
			if( Game.GetGame().GetCurrentProfile().GetBrirenix() == true )
			{
				SetState( eState.BRIRENIX );
			}
			else
			{
				SetState( eState.GIANA_LOGO );
			}
		}
		else
		{
			SetState( eState.GIANA_LOGO );
		}
	}
	
	public override void UpdateTimed( int delta, bool updateTouch )
	{
		// The queued change is applied before the dialog update, so a newly created dialog gets
		// its first update in the same tick.
		if( m_changeStates == true )
			ChangeStates();
		
		if( m_currentDialog != null )
			m_currentDialog.UpdateTimed( delta );
	}
	
	/// <summary>
	/// Only records the request; ChangeStates does the swap on the next UpdateTimed, and calling
	/// this twice before then keeps only the last state.
	/// </summary>
	private void SetState( eState newState )
	{
		m_changeStates = true;
		m_newState 	   = newState;
	}
	
	private void ChangeStates()
	{
		// Each case releases the previous dialog, creates the new one as a child of this screen's
		// GameObject and loads its layout; Init then runs once after the switch.
		switch( m_newState )
		{
		case eState.BAD_MONKEY_LOGO:
			Managers.AudioPlayer.PlayTrack("ralletec", false);
			
			ReleaseDialog();
			m_currentDialog = SplashScreenDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/startup_screens/bad_monkey_logo" );
			break;
		case eState.BAD_SPELL_BOUND_LOGO:
			ReleaseDialog();
			m_currentDialog = SplashScreenDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/startup_screens/spell_bound_logo" );
			break;
		case eState.BRIRENIX:
			ReleaseDialog();
			m_currentDialog = BrirenixDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/startup_screens/brirenix" );
			break;
			
		case eState.GIANA_LOGO:
			ReleaseDialog();
			m_currentDialog = SplashScreenDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/startup_screens/giana_logo" );
			break;
		case eState.SOUND_QUESTION:
			ReleaseDialog();
			m_currentDialog = SoundDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/startup_screens/sound_question" );
			break;
		case eState.OPEN_FEINT_INFO:
			ReleaseDialog();
			m_currentDialog = OpenFeintInfoDialog.Create();		
			m_currentDialog.transform.parent = gameObject.transform;	
			m_currentDialog.Load( "interface/open_fient/info" );
			
			// This dialog needs the listener overload of Init, so it records the state itself and
			// returns early to skip the generic Init(this) below.
			OpenFeintInfoDialog dialog = (OpenFeintInfoDialog)m_currentDialog;
			dialog.Init( this, true, this );
			
			m_state 		= m_newState;
			m_changeStates 	= false;
			return;
		default :
			break;
		}
		
		// For a state without a case, no new dialog is created and the existing one is initialised
		// again.
		m_currentDialog.Init( this );
		
		m_state 		= m_newState;
		m_changeStates 	= false;
	}
	
	public void SplashFinished()
	{
		// Advances the logo chain from BAD_MONKEY_LOGO to BAD_SPELL_BOUND_LOGO to GIANA_LOGO;
		// after the title logo the dialog is released and the game switches to the main menu, and
		// other states ignore the call.
		switch( m_state )
		{
		case eState.BAD_MONKEY_LOGO:
			SetState( eState.BAD_SPELL_BOUND_LOGO );
			break;
		case eState.BAD_SPELL_BOUND_LOGO:
			SetState( eState.GIANA_LOGO );
			break;
		case eState.GIANA_LOGO:
			ReleaseDialog();
			Game.GetGame().SetState( Game.GameState.GAME_STATE_MAINMENU );
			break;
		default :
			break;
		}
	}
	
	public void SoundQuestionFinished()
	{
		Game.GetGame().SetState( Game.GameState.GAME_STATE_MAINMENU );
	}
	
	public void OpenFeintInfoDialogClosed( bool status )
	{
		// An Brirenix profile still sees its notice after the info dialog; other profiles go
		// straight to the main menu.
		if( Game.GetGame().GetCurrentProfile().GetBrirenix() == true )
		{
			SetState( eState.BRIRENIX );		
		}
		else
		{
			Game.GetGame().SetState( Game.GameState.GAME_STATE_MAINMENU );
		}
	}
	
	private enum eState
	{
		BAD_MONKEY_LOGO = 0,
		BAD_SPELL_BOUND_LOGO = 1,
		GIANA_LOGO = 2,
		SOUND_QUESTION = 3,
		OPEN_FEINT_INFO = 4,
		BRIRENIX = 5
	}
	
	private bool		m_changeStates;
	private eState m_newState;
	private eState m_state;
}
