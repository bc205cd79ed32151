/*
 * Runs a remap search for one control. A StartSearch overload saves the menu state, switches the
 * menu to CHOSING_CONTROLLER and disables the wobbling buttons; Update then polls keys and the
 * first ten Joy1 axes each frame. FinishSearch reports the first input found through KeyFoundEvent
 * or AxisFoundEvent, re-enables the buttons and arms a release check. If that input already drives
 * a d-pad direction, the direction is first given the edited button's current binding. Update
 * restores the saved menu state only once the found input is released.
 */
using UnityEngine;

public class KeyPicker : MonoBehaviour {

	public  KeyCode m_current;
	public string m_currentaxis;
	
	private KeyCode m_checkforup;
	private bool m_bcheckforup;
	
	private string m_checkforAxisup = "not set";
	
	private bool m_bshouldsearch;
	
	private  MenuState m_currentmenu;
	
	
	public GameObject m_activbutton;
	
	public delegate void KeyFound(KeyCode k);
	
	public static event KeyFound KeyFoundEvent;
	
	public delegate void AxisFound(string axisname);
	
	public static event AxisFound AxisFoundEvent;

	
	void OnEnable()
	{
	}
	
	// Polls for the searched key or axis; after a search the menu state comes back once it is released.
	void Update()
	{
		if(m_bshouldsearch)
		{
			foreach(KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
			{
				// Mouse0 to Mouse6 are skipped, so mouse buttons are never picked; the first
				// pressed key in enum order wins and ends this frame's polling.
				if((k < KeyCode.Mouse0 || k > KeyCode.Mouse6) && Input.GetKeyDown(k))
				{
					if(ControlsLayout.GetDpadKey(k) != DPadKey.KEY_MAX)
					{
						FlipKeys(k);
					}
					else
					{
						FinishSearch(k);
					}
					return;
				}
			}
			
			for(int i = 1; i <= 10; i++)
			{
				string axis = "Joy1 Axis " + i;
				
				// An axis counts only when pushed past half its range either way: -0.7 qualifies,
				// 0.3 does not.
				if(Mathf.Abs(Input.GetAxis(axis)) > 0.5f)
				{
					if(ControlsLayout.GetDpadKey(axis) != DPadKey.KEY_MAX)
					{
						FlipAxis(axis);
					}
					else
					{
						FinishSearch(axis);
					}
					return;
				}
			}
		}
		else if(m_bcheckforup && !Input.GetKey(m_checkforup) && !Input.GetKeyUp(m_checkforup)
			&& (m_checkforAxisup == "not set" || Mathf.Abs(Input.GetAxis(m_checkforAxisup)) <= 0.5f))
		{
			// Reached only after a finished search, once the key is no longer held and any
			// recorded axis is back within 0.5.
			m_bcheckforup = false;
			
			Game.GetGame().GetMenu().CurrentState = m_currentmenu;
		}
	}
	
	/// <summary>
	/// Starts the search for the right key.
	/// </summary>
	/// <param name='c'>
	/// this will be the keycode saved and replaced
	/// </param>
	public void StartSearch(KeyCode c)
	{
		m_currentmenu = Game.GetGame().GetMenu().CurrentState;
		
		Game.GetGame().GetMenu().CurrentState = MenuState.CHOSING_CONTROLLER;
		
		m_current = c;
		
		m_bshouldsearch = true;
		
		foreach(WobblingButton wb in ControlsButton.Wobblers)
		{			
			wb.Hover(false);
			wb.enabled = false;
		}
	}
	
	public void StartSearch(string axisname)
	{		
		m_currentmenu = Game.GetGame().GetMenu().CurrentState;
		
		Game.GetGame().GetMenu().CurrentState = MenuState.CHOSING_CONTROLLER;
		
		m_currentaxis = axisname;
		
		m_bshouldsearch = true;
		
		foreach(WobblingButton wb in ControlsButton.Wobblers)
		{			
			wb.Hover(false);
			wb.enabled = false;
		}
	}
	public void CancelSearch()
	{
		// Ends the search by reporting the key that was being replaced, so listeners get the
		// original binding back.
		FinishSearch(m_current);
	}
	
	private void FlipKeys(KeyCode OriginKeyCode)
	{
		DPadKey thekeykey = ControlsLayout.GetDpadKey(OriginKeyCode);
		
		// The edited button is taken as the object behind the last handler subscribed to
		// KeyFoundEvent.
		ControlsButton sender = ((ControlsButton)KeyFoundEvent.Target);
		
		if(ControlsLayout.GetControlType(sender.m_button) == ControlType.KEY)
		{
			KeyCode kc = ControlsLayout.GetKey(sender.m_button);
		
			// The direction that owned the pressed key takes over the edited button's old key, so
			// that binding stays in use before the pressed key is reported.
			ControlsLayout.SetKey(thekeykey, kc);
		
			sender.m_buttontext.text = kc.ToString();

			FinishSearch(OriginKeyCode);
		}
		else
		{
			
			string axis = ControlsLayout.GetAxis(sender.m_button);
			
			ControlsLayout.SetAxis(thekeykey, axis);
			
			sender.m_buttontext.text = axis;
			
			FinishSearch(OriginKeyCode);
		}
			
	}
	
	private void FlipAxis(string Axisname)
	{
		DPadKey thekeykey = ControlsLayout.GetDpadKey(Axisname);
		
		ControlsButton sender = ((ControlsButton)KeyFoundEvent.Target);
		
		if(ControlsLayout.GetControlType(sender.m_button) == ControlType.KEY)
		{
			KeyCode kc = ControlsLayout.GetKey(sender.m_button);
		
			ControlsLayout.SetKey(thekeykey, kc);
		
			sender.m_buttontext.text = kc.ToString();
			FinishSearch(Axisname);
		}
		else
		{
			string axis = ControlsLayout.GetAxis(sender.m_button);
			
			ControlsLayout.SetAxis(thekeykey, axis);
			
			sender.m_buttontext.text = axis;
			
			FinishSearch(Axisname);
		}
			
	}
	
	private void FinishSearch(KeyCode k)
	{
		// The guard makes a second call, such as CancelSearch after a key was found, do nothing.
		if(m_bshouldsearch)
		{
			m_checkforup = k;
	
			m_bcheckforup = true;
			
			if(KeyFoundEvent != null)
				KeyFoundEvent(k);

			m_bshouldsearch = false;
		
			foreach(WobblingButton wb in ControlsButton.Wobblers)
			{
				wb.enabled = true;
			}
		
			// Only the button in m_activbutton has its wobbling switched back on.
			m_activbutton.GetComponent<WobblingButton>().m_wobbling = true;
			
		}
		
	}
	
	private void FinishSearch(string Axisname)
	{
		if(m_bshouldsearch)
		{
			Debug.Log("finishsearch Axis: " + Axisname + ", MenuState: " + Game.GetGame().GetMenu().CurrentState);
			
			// The axis name stays recorded for later release checks too, since nothing sets it
			// back to "not set".
			m_checkforAxisup = Axisname;
	
			m_bcheckforup = true;
			
			if(AxisFoundEvent != null)
				AxisFoundEvent(Axisname);

			m_bshouldsearch = false;
		
			foreach(WobblingButton wb in ControlsButton.Wobblers)
			{
				wb.enabled = true;
			}
		
			m_activbutton.GetComponent<WobblingButton>().m_wobbling = true;
		}
	}
	
}
