/*
 * A touch area laid over a named UITextDisplay on its dialog that turns vertical drags into
 * scrolling. Init copies the display's rectangle into the touch bounds. Touch and enter record the
 * pointer position, and each move scrolls by the y change since the last event.
 */
using UnityEngine;

public class UITextView : UIObject 
{
	Vector2		m_lastPosition;
	string		m_displayName;
	
	public UITextView()
	{
		
	}
	
	public static UITextView Create( string name )
	{
		GameObject textViewObj = new GameObject(name);
		UITextView view = (UITextView)textViewObj.AddComponent(typeof(UITextView));
		return view; 
	}
		
	public void Init(UIDialog oDialog, int id, string displayName)
	{
		Init(oDialog,id,0);
		m_displayName = displayName;
		
		UITextDisplay	display = oDialog.GetTextDisplay(m_displayName);
		m_nTouchX = display.m_nX;
		m_nTouchY = display.m_nY;
		m_nTouchWidth = display.m_nWidth;
		m_nTouchHeight = display.m_nHeight;
	}
	
	void SetText(string text)
	{
		UITextDisplay	display = m_oDialog.GetTextDisplay(m_displayName);		
		display.SetText(text);
	}
	
	public override void OnTouch()
	{
		m_lastPosition = m_eventPosition;
	}
	
	public override void OnRelease()
	{
	}
	
	public override void OnExit()
	{
	}
	
	public override void OnEnter()
	{
		m_lastPosition = m_eventPosition;
	}
	
	public override void OnMove()
	{
		Vector2	diff = m_eventPosition - m_lastPosition;
		
		UITextDisplay	display = m_oDialog.GetTextDisplay(m_displayName);				
		
		// Truncated to an int, and the last position is updated anyway, so moves of under one unit
		// per event do not scroll.
		display.Scroll((int)diff.y);
		
		m_lastPosition = m_eventPosition;
	}
}
