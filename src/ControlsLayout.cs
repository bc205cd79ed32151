/*
 * Holds the current controller mapping for the remap screen in two dictionaries, DPadKey to
 * KeyCode and DPadKey to axis name, and exposes it through static methods that use the instance
 * set in Awake. A button is bound to either a key or an axis: SetKey and SetAxis remove the other
 * entry, record the type in the profile, swap the cancel and reset buttons and end the search
 * begun by StartSearch. Start loads the keys from the profile, and Save writes both dictionaries
 * back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ControlsLayout : MonoBehaviour
{
	private Dictionary<DPadKey, KeyCode> m_keys;
	Dictionary<DPadKey, string> m_axis;
	static ControlsLayout m_instance;
	public GameObject m_cancelbutton;
	public GameObject m_resetbutton;
	public static KeyPicker Keypicker { get; private set; }
	public static bool IsSearching { get; private set; }

	void Awake ()
	{
		m_instance = this;
		// The KeyPicker is added at runtime; the static property points to the one from the most
		// recent Awake.
		Keypicker = gameObject.AddComponent<KeyPicker>();
		
		m_keys = new Dictionary<DPadKey, KeyCode>();
		m_axis = new Dictionary<DPadKey, string>();
	}

	// Use this for initialization
	void Start ()
	{
		ResetKeys();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public static void StartSearch ()
	{
		m_instance.m_resetbutton.SetActive(false);
		m_instance.m_cancelbutton.SetActive(true);
		IsSearching = true;
	}

	public static void Hide ()
	{
		m_instance.gameObject.SetActive(false);
	}

	public static void SetKey (DPadKey button, KeyCode key)
	{
		m_instance.m_axis.Remove(button);
		m_instance.m_keys[button] = key;
		m_instance.m_resetbutton.SetActive(true);
		m_instance.m_cancelbutton.SetActive(false);
		Game.GetGame().GetCurrentProfile().SetControlType(button,ControlType.KEY);
		IsSearching = false;
	}

	public static void SetAxis (DPadKey button, string axisname)
	{
		m_instance.m_keys.Remove(button);
		m_instance.m_axis[button] = axisname;
		m_instance.m_resetbutton.SetActive(true);
		m_instance.m_cancelbutton.SetActive(false);
		Game.GetGame().GetCurrentProfile().SetControlType(button,ControlType.AXIS);
		IsSearching = false;
	}

	public static void ResetKeys ()
	{
		// Only the key dictionary is replaced; axis bindings are left as they are.
		var controls = Game.GetGame().GetCurrentProfile().GetControllerButtons();
		SetKeyLayout(controls);
	}

	public static Dictionary<DPadKey, KeyCode> GetKeys ()
	{
		return m_instance.m_keys;
	}

	/// <summary>
	/// Indexes directly, so it throws KeyNotFoundException for a button with no key, for example
	/// after SetAxis removed it.
	/// </summary>
	public static KeyCode GetKey (DPadKey key)
	{
		return m_instance.m_keys[key];
	}

	public static DPadKey GetDpadKey (KeyCode key)
	{
		foreach (var i in m_instance.m_keys)
		{
			if (i.Value == key)
				return i.Key;
		}
		// KEY_MAX means no button uses this key; if several do, the first found in enumeration
		// order is returned.
		return DPadKey.KEY_MAX;
	}

	public static DPadKey GetDpadKey (string key)
	{
		foreach (var i in m_instance.m_axis)
		{
			if (i.Value == key)
				return i.Key;
		}
		return DPadKey.KEY_MAX;
	}

	public static string GetAxis (DPadKey key)
	{
		if (!m_instance.m_axis.ContainsKey(key))
			return String.Empty;
		return m_instance.m_axis[key];
	}

	public static Dictionary<DPadKey, string> GetAxises ()
	{
		return m_instance.m_axis;
	}

	public static ControlType GetControlType (DPadKey key)
	{
		// Axis is checked first, so a button found in both dictionaries, which whole-dictionary
		// replacement allows, reports AXIS.
		if (m_instance.m_axis.ContainsKey(key))
		{
			return ControlType.AXIS;
		}
		else if (m_instance.m_keys.ContainsKey(key))
		{
			return ControlType.KEY;
		}
		else
		{
			return ControlType.NONE;
		}
	}

	public static void SetKeyLayout (Dictionary<DPadKey, KeyCode> keys)
	{
		m_instance.gameObject.SetActive(true);
		// Stores the caller's dictionary itself, so later SetKey calls change that same object.
		m_instance.m_keys = keys;
	}

	public static void SetAxisLayout (Dictionary<DPadKey, string> axis)
	{
		m_instance.gameObject.SetActive(true);
		m_instance.m_axis = axis;
	}

	public void Save ()
	{
		Game.GetGame().GetCurrentProfile().SetControllerButtons(m_instance.m_keys);
		Game.GetGame().GetCurrentProfile().SetControllerAxis(m_instance.m_axis);
		// CancelSearch goes to this object's components; if none handles it, nothing happens.
		SendMessage ("CancelSearch", SendMessageOptions.DontRequireReceiver);
	}

	public void Reset ()
	{ 
		var profile = Game.GetGame().GetCurrentProfile();
		// Only the profile is reset; m_keys changes only when ResetKeys or SetKeyLayout runs.
		profile.ResetContollerButtons();
	}
}
