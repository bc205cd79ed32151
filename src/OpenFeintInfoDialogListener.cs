using UnityEngine;

/// <summary>
/// Info dialog listener
/// </summary>
public interface OpenFeintInfoDialogListener
{    
    /// <summary> Called when the info dialog has closed  </summary>
	void OpenFeintInfoDialogClosed(bool status);
}
