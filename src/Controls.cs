/*
 * Edits and applies the player's touch-control layout. Each of the six sprite arrays holds the
 * on-screen copies of one button. Save reads element 0's local position, converts it to 0–1
 * viewport values and stores them in the current profile, and the static SetControls turns stored
 * values back into positions on every copy. Update watches for joysticks and the MOGA controller
 * and clicks the gamepad or tap button to switch screens when that changes. The static helpers go
 * through m_instance, which is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Controls : MonoBehaviour
{
	public GameObject[] m_firesprite;
	public GameObject[] m_sodasprite;
	public GameObject[] m_gumsprite;
	public GameObject[] m_jumpsprite;
	public GameObject[] m_leftsprite;
	public GameObject[] m_rightsprite;

	public GameObject[] m_classicscreen;
	public GameObject[] m_touchscreen;
	public GameObject[] m_helptext;

	public GameObject m_gamepadbutton;
	/// <summary>
	/// Set once the MOGA controller first connects and never cleared here, so the extra click below
	/// happens only once.
	/// </summary>
	bool m_mogaconnected = false;

	public GameObject m_tapbutton;
	
	public static Controls m_instance;

	void Awake()
	{
		m_instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Clicking the gamepad button on start makes the gamepad screen the first one shown.
		m_gamepadbutton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// With no joystick and no MOGA connection, the gamepad button is hidden and the tap button
		// is clicked. The activeSelf checks make each switch happen once per change, not every
		// frame.
		if(Input.GetJoystickNames().Length == 0 && MogaInput.GetControllerState() != MogaInput.ControllerState.Connected)
		{
			if(m_gamepadbutton.activeSelf)
			{
				m_gamepadbutton.SetActive(false);
				m_tapbutton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			if(!m_gamepadbutton.activeSelf)
			{
				m_gamepadbutton.SetActive(true);
				m_gamepadbutton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			}
			
		}
		// The first MOGA connection clicks the gamepad button once more, even if the branch above
		// already clicked it this frame.
		if (MogaInput.GetControllerState() == MogaInput.ControllerState.Connected && !m_mogaconnected)
		{
			m_gamepadbutton.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			m_mogaconnected = true;
		}
	}

	public void Discard ()
	{
		var currentProfile = Game.GetGame().GetCurrentProfile ();
		currentProfile.DiscardTouchControls();
	}

	public void IngameReset ()
	{
		// HudReset is called by name half a second later, so renaming it breaks this delay.
		Invoke("HudReset",0.5f);
	}

	public void HudReset ()
	{
		HudLayer.Reset();
	}

	public void Save ()
	{
		// Only the first copy of each button is read; SetControls gives all copies the same
		// position.
		int index = 0;

		var profile = Game.GetGame().GetCurrentProfile ();
		Dictionary<VirtualButtons,Vector2> controls = new Dictionary<VirtualButtons, Vector2>();
		controls[VirtualButtons.FIRE]  = ViewportFromLocalPosition(m_firesprite[index].transform.localPosition);
		controls[VirtualButtons.SODA]  = ViewportFromLocalPosition(m_sodasprite[index].transform.localPosition);
		controls[VirtualButtons.GUM]   = ViewportFromLocalPosition(m_gumsprite[index].transform.localPosition);
		controls[VirtualButtons.JUMP]  = ViewportFromLocalPosition(m_jumpsprite[index].transform.localPosition);
		controls[VirtualButtons.LEFT]  = ViewportFromLocalPosition(m_leftsprite[index].transform.localPosition);
		controls[VirtualButtons.RIGHT] = ViewportFromLocalPosition(m_rightsprite[index].transform.localPosition);
		profile.SetTouchControls(controls);
	}
	
	public void ResetControls ()
	{
		var profile = Game.GetGame().GetCurrentProfile ();
		profile.ResetTouchControls();
	}

	/// <summary>
	/// Pairs classic and touch screens by index, showing one set and hiding the other, so
	/// m_touchscreen needs at least as many entries as m_classicscreen.
	/// </summary>
	public static void SetClassic (bool classic)
	{
		if (Input.GetJoystickNames().Length < 0)
		{
			for (int i = 0; i < m_instance.m_classicscreen.Length; ++i)
			{
				m_instance.m_classicscreen[i].SetActive(classic);
				m_instance.m_touchscreen[i].SetActive(!classic);
			}
		}
		else
		{
			for (int i = 0; i < m_instance.m_classicscreen.Length; ++i)
			{
				m_instance.m_classicscreen[i].SetActive(classic);
				m_instance.m_touchscreen[i].SetActive(!classic);
			}
			// Deactivates the remap layout object; SetKeyLayout or SetAxisLayout shows it again.
			ControlsLayout.Hide();
		}
		return;
	}
	
	public static void RemoveText ()
	{
		foreach (GameObject go in m_instance.m_helptext)
		{
			go.SetActive(false);
		}
		return;
	}

	public static void SetControls (Dictionary<VirtualButtons,Vector2> controls)
	{
		foreach (KeyValuePair<VirtualButtons,Vector2> pair in controls)
		{
			// Inverse of ViewportFromLocalPosition: viewport (0.75, 0.5) gives local ((1.5-1)*600,
			// 0) = (300, 0), placed at z -4.
			Vector3 localPos = new Vector3 ((pair.Value.x * 2.0f - 1.0f) * 600.0f, (pair.Value.y * 2.0f - 1.0f) * 450.0f, -4.0f);
			GameObject[] buttonInstances = GetSpritesFromName(pair.Key);
			foreach (GameObject buttonInstance in buttonInstances)
			{
				buttonInstance.transform.localPosition = localPos;
			}
		}
	}

	static GameObject[] GetSpritesFromName (VirtualButtons name)
	{
		switch (name)
		{
		case VirtualButtons.FIRE:
			return m_instance.m_firesprite;
		case VirtualButtons.SODA:
			return m_instance.m_sodasprite;
		case VirtualButtons.GUM:
			return m_instance.m_gumsprite;
		case VirtualButtons.JUMP:
			return m_instance.m_jumpsprite;
		case VirtualButtons.LEFT:
			return m_instance.m_leftsprite;
		case VirtualButtons.RIGHT:
			return m_instance.m_rightsprite;
		default:
			// Any value other than the six buttons gives null.
			return null;
		}
	}

	Vector2 ViewportFromLocalPosition (Vector2 localPos)
	{
		// Maps local x in -600..600 and y in -450..450 to 0..1; for example (-600, 225) gives (0,
		// 0.75).
		return new Vector2 ((localPos.x / 600.0f + 1.0f) / 2.0f, (localPos.y / 450.0f + 1.0f) / 2.0f);
	}
}
