/*
 * Shows one startup logo: it fades in, stays for SHOW_TIME ms, fades out and then tells the
 * StartupScreen once through SplashFinished, which moves on to the next logo or the main menu.
 */
using UnityEngine;

public class SplashScreenDialog : UIDialog
{
	private const int SHOW_TIME = 2000;

	private StartupScreen m_screen;
	private int m_shownTime;
	private bool m_finished;

	public static SplashScreenDialog Create()
	{
		GameObject pTemp = new GameObject( "SplashScreenDialog" );
		return (SplashScreenDialog)pTemp.AddComponent(typeof(SplashScreenDialog));
	}

	public override void Init( UIScreen oScreen )
	{
		base.Init( oScreen );
		m_screen = (StartupScreen)oScreen;
		m_shownTime = 0;
		m_finished = false;
		FadeIn();
	}

	public override void UpdateTimed( int delta )
	{
		base.UpdateTimed( delta );

		if( m_finished || FadeFinished() == false )
			return;

		if( FadeingIn() )
		{
			// Shown fully: wait, then fade out.
			m_shownTime += delta;
			if( m_shownTime >= SHOW_TIME )
				FadeOut();
		}
		else
		{
			// SplashFinished may release this dialog, so nothing runs after it.
			m_finished = true;
			m_screen.SplashFinished();
		}
	}
}
