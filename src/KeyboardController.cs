/*
 * Polls the keyboard every frame and turns the current profile's bindings into pad presses and
 * releases for the listener held by the DPadController base class. The key map is re-read from the
 * game's current profile on each Update, and that cached reference is replaced only when the
 * profile returns a different dictionary. Pressing or releasing a look or move key also starts or
 * ends a swipe on the matching axis. Start fills a separate fixed table of default keys per
 * command, and the private IsButtonUp/IsButtonDown helpers query that table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyboardController : DPadController
{
	private enum KeyCommand
	{
		KeyCmd_Left,
		KeyCmd_Right,
		KeyCmd_LookUp,
		KeyCmd_LookDown,
		KeyCmd_Jump,
		KeyCmd_Fire,
		KeyCmd_Bubble,
		KeyCmd_Soda,
		KeyCmd_Pause,
		KeyCmd_Escape
	}

	public HudLayer m_oHudLayer;

	/// <summary>
	/// Bindings from the current profile, keyed by pad key; null until the first Update assigns it.
	/// </summary>
	private Dictionary<DPadKey, KeyCode> m_controllerbuttons = null;

	/// <summary>
	/// Each command can map to several keys so that either the arrow or the letter key triggers it;
	/// filled in Start.
	/// </summary>
	private Dictionary<KeyCommand, List<KeyCode>> m_MappedKeys = new Dictionary<KeyCommand, List<KeyCode>>();

	public KeyboardController()
	{
	}

	protected override void Start()
	{
        base.Start();

		m_oHudLayer = HudLayer.GetHudLayer();
		// Move commands
		m_MappedKeys[KeyCommand.KeyCmd_Left] = new List<KeyCode>() { KeyCode.LeftArrow, KeyCode.A };
		m_MappedKeys[KeyCommand.KeyCmd_Right] = new List<KeyCode>() { KeyCode.RightArrow, KeyCode.D };
		m_MappedKeys[KeyCommand.KeyCmd_LookUp] = new List<KeyCode>() { KeyCode.UpArrow, KeyCode.W };
		m_MappedKeys[KeyCommand.KeyCmd_LookDown] = new List<KeyCode>() { KeyCode.DownArrow, KeyCode.S };

		// Action commands
		m_MappedKeys[KeyCommand.KeyCmd_Jump] = new List<KeyCode>() { KeyCode.Space};
		m_MappedKeys[KeyCommand.KeyCmd_Fire] = new List<KeyCode>() { KeyCode.LeftControl, KeyCode.RightControl };
		m_MappedKeys[KeyCommand.KeyCmd_Bubble] = new List<KeyCode>() { KeyCode.C };
		m_MappedKeys[KeyCommand.KeyCmd_Soda] = new List<KeyCode>() { KeyCode.X };

		// Misc
		m_MappedKeys[KeyCommand.KeyCmd_Pause] = new List<KeyCode>() { KeyCode.P };
		m_MappedKeys[KeyCommand.KeyCmd_Escape] = new List<KeyCode>() { KeyCode.Escape };
	}

	protected override void Update()
	{
		base.Update ();

        // Dictionary does not overload !=, so this compares references.
        if(Game.GetGame().GetCurrentProfile().GetControllerButtons() != m_controllerbuttons)
        {
            m_controllerbuttons = Game.GetGame().GetCurrentProfile().GetControllerButtons();
        }

        // A press and a release of the same key in one frame are both handled, press first.
        foreach(var kp in m_controllerbuttons)
        {
            // Nothing is recorded while there is no listener, so m_activeKeys is not updated then
            // either.
            if(Input.GetKeyDown(kp.Value) && m_listener != null)
            {
                m_activeKeys[(int)kp.Key] = true;
                m_listener.OnPadPress(kp.Key);

                if (kp.Key == DPadKey.KEY_LOOKDOWN || kp.Key == DPadKey.KEY_LOOKUP)
                {
                    // Down and left send -20, up and right send +20, so the sign carries the
                    // direction.
                    m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, kp.Key == DPadKey.KEY_LOOKDOWN ? -20 : 20);
                }
                else if (kp.Key == DPadKey.KEY_LEFT || kp.Key == DPadKey.KEY_RIGHT)
                {
                    m_listener.Swipe(SwipeDirection.SWIPE_HORIZONTAL, kp.Key == DPadKey.KEY_LEFT ? -20 : 20);
                }
            }
            if (Input.GetKeyUp(kp.Value) && m_listener != null)
            {
                m_activeKeys[(int)kp.Key] = false;
                m_listener.OnPadRelease(kp.Key);

                // A release ends the swipe on the same axis that the press started.
                if (kp.Key == DPadKey.KEY_LOOKDOWN || kp.Key == DPadKey.KEY_LOOKUP)
                {
                    m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
                }
                else if (kp.Key == DPadKey.KEY_RIGHT || kp.Key == DPadKey.KEY_LEFT)
                {
                    m_listener.SwipeEnd(SwipeDirection.SWIPE_HORIZONTAL);
                }
            }
        }
	}

	/// <summary>
	/// Returns true if any key mapped to the command was released this frame; the lookup relies on
	/// Start having filled every command.
	/// </summary>
	private bool IsButtonUp( KeyCommand padKey )
	{
		List<KeyCode> keyList = m_MappedKeys[ padKey ];
		foreach (KeyCode key in keyList )
		{
			if ( Input.GetKeyUp( key ) )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same lookup as IsButtonUp, but for keys pressed this frame.
	/// </summary>
	private bool IsButtonDown( KeyCommand padKey )
	{
		List<KeyCode> keyList = m_MappedKeys[ padKey ];
		foreach (KeyCode key in keyList )
		{
			if ( Input.GetKeyDown( key ) )
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Touch events are passed to the base class unchanged.
    /// </summary>
    public override void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
    {
        base.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex, realposition);
    }
}
