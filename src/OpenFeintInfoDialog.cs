/*
 * Tells the player about the online services. Asked for approval, it offers yes and no, and the
 * answer becomes the profile's game-services choice (saved); otherwise its one button closes it
 * with status true. Either way the listener gets OpenFeintInfoDialogClosed(status).
 */
using UnityEngine;

public class OpenFeintInfoDialog : UIDialog
{
	private enum eButtons
	{
		BUTTON_YES = 0,
		BUTTON_NO
	}

	private OpenFeintInfoDialogListener m_listener;
	private bool m_askApproval;

	public static OpenFeintInfoDialog Create()
	{
		GameObject pTemp = new GameObject( "OpenFeintInfoDialog" );
		return (OpenFeintInfoDialog)pTemp.AddComponent(typeof(OpenFeintInfoDialog));
	}

	public void Init( UIScreen oScreen, bool askApproval, OpenFeintInfoDialogListener listener )
	{
		base.Init( oScreen );
		m_listener = listener;
		m_askApproval = askApproval;

		CreateButton( (int)eButtons.BUTTON_YES, "yes", "yes_active" ).SetSound( "bubble_burst_soft" );
		OLD_UIButton no = CreateButton( (int)eButtons.BUTTON_NO, "no", "no_active" );
		no.SetSound( "bubble_burst_soft" );
		if( !askApproval )
			no.Hide();
	}

	public override void OnTouchRelease( int sender )
	{
		bool status = ((eButtons)sender == eButtons.BUTTON_YES);

		if( m_askApproval )
		{
			Game.GetGame().GetCurrentProfile().PlayerWantsGameServices = status;
			Game.GetGame().SaveProfileData();
		}

		m_listener.OpenFeintInfoDialogClosed( status );
	}
}
