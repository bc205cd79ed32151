/*
 * One button on the remap screen, bound to a DPadKey. Update keeps its label equal to the key or
 * axis name that ControlsLayout holds. A click when no search is running clears the label,
 * subscribes to KeyPicker's static found events and starts a search seeded with the current key or
 * axis. Whichever event fires first removes both handlers, stores the result through
 * ControlsLayout, which ends the search, and broadcasts Hover false.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlsButton : MonoBehaviour
{
	/// <summary>
	/// Static, so it outlives scenes; each button adds its WobblingButton in Start, and nothing
	/// here ever removes entries.
	/// </summary>
	public static List<WobblingButton> Wobblers = new List<WobblingButton>();
	public UILabel m_buttontext;
	public DPadKey m_button;
	public UILabel m_associatedbuttontext;
	public DPadKey m_associatedkey;
	/// <summary>
	/// When true, a picked axis is also written to m_associatedkey and its label; picked keys are
	/// not copied.
	/// </summary>
	public bool m_associated = false;

	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		Wobblers.Add(gameObject.GetComponent<WobblingButton>());
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (ControlsLayout.GetControlType(m_button) == ControlType.AXIS)
		{
			if (ControlsLayout.GetAxis(m_button) != m_buttontext.text)
			{
				m_buttontext.text = ControlsLayout.GetAxis(m_button);
			}
		}
		else if (ControlsLayout.GetControlType(m_button) == ControlType.KEY)
		{
			if (ControlsLayout.GetKey(m_button).ToString() != m_buttontext.text)
			{
				m_buttontext.text = ControlsLayout.GetKey(m_button).ToString();
			}
		}
	}

	void OnClick ()
	{
		if (!ControlsLayout.IsSearching)
		{
			m_buttontext.text = string.Empty;
			// The events are static, so both handlers are removed in each callback; otherwise this
			// button would keep receiving later picks.
			KeyPicker.KeyFoundEvent += OnKeyPicked;
			KeyPicker.AxisFoundEvent += OnAxisPicked;
			
			if (ControlsLayout.GetControlType(m_button) == ControlType.KEY)
			{
				ControlsLayout.Keypicker.StartSearch(ControlsLayout.GetKey(m_button));
			}
			else if (ControlsLayout.GetControlType(m_button) == ControlType.NONE)
			{
				ControlsLayout.Keypicker.StartSearch(KeyCode.None);
			}
			else if(ControlsLayout.GetControlType(m_button) == ControlType.AXIS)
			{
				ControlsLayout.Keypicker.StartSearch(ControlsLayout.GetAxis(m_button));
			}
			ControlsLayout.Keypicker.m_activbutton = gameObject;
			ControlsLayout.StartSearch();
		}
	}

	void OnKeyPicked (KeyCode k)
	{
		KeyPicker.KeyFoundEvent -= OnKeyPicked;
		KeyPicker.AxisFoundEvent -= OnAxisPicked;
		m_buttontext.text = k.ToString();
		
		ControlsLayout.SetKey(m_button, k);
		
		gameObject.BroadcastMessage("Hover",false,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnAxisPicked (string axisname)
	{

		KeyPicker.AxisFoundEvent -= OnAxisPicked;
		KeyPicker.KeyFoundEvent -= OnKeyPicked;
		m_buttontext.text = axisname;
		if (m_associated)
		{
			m_associatedbuttontext.text = axisname;
			ControlsLayout.SetAxis(m_associatedkey,axisname);
		}
		ControlsLayout.SetAxis (m_button, axisname);
		
		gameObject.BroadcastMessage("Hover",false,SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Leaves the label unchanged when the button has neither a key nor an axis.
	/// </summary>
	void OnDoLayout ()
	{
		if (ControlsLayout.GetControlType(m_button) == ControlType.KEY)
		{
			m_buttontext.text = ControlsLayout.GetKey(m_button).ToString();
		}
		else if (ControlsLayout.GetControlType(m_button) == ControlType.AXIS)
		{
			m_buttontext.text = ControlsLayout.GetAxis(m_button);
		}
	}
}
