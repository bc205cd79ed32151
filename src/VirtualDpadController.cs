/*
 * Turns touch input, a controller read through MogaInput, and the profile's mapped keyboard
 * buttons and axes into pad presses, releases and vertical or horizontal swipes sent to
 * m_listener, keeping the pressed state of each DPadKey in the inherited m_activeKeys array.
 * Update runs each frame. It refreshes the profile's button and axis maps and registers the
 * MogaInput keys once a supported controller version is reported. It then polls either that
 * controller or, if none is connected, the mapped inputs, and in the play state it drives the
 * classic pad display and the fire key. IncomingEvent handles touch begin, move and release,
 * either as a classic layout (left half a drag pad, right half action buttons) or as buttons found
 * by the HUD layer's GuessButton. Both paths share m_joysticklocked, which pauses stick or
 * mapped-input polling while set, and finger indices that tie each release to the key its touch
 * pressed, so SetHudLayer must be called before touches or play-state frames arrive.
 */
using System.Collections.Generic;
using UnityEngine;

public class VirtualDpadController : DPadController
{
    public enum Keys
    {
        KEY_LEFT = 0,			// 0x00000000
        KEY_RIGHT = 1,		// 0x00000001
        KEY_JUMP = 2,			// 0x00000002
        KEY_FIRE = 3,			// 0x00000003
        KEY_BUBBLE = 4,		// 0x00000004
        KEY_SODA = 5,			// 0x00000005
        KEY_PAUSE = 6,		// 0x00000006
        KEY_HORIZON = 7,              // 0x00000007
        KEY_ESCAPE = 8        //0x00000008
    }


	/// <summary>
	/// True while a touch owns the drag pad; set on a pad touch-down, cleared on that finger's
	/// release or when the drag turns into a vertical swipe.
	/// </summary>
	private bool m_bPadActive;
	/// <summary>
	/// Touch position where the pad drag began; move offsets and the classic pad display are
	/// measured from it.
	/// </summary>
	private Vector2 m_oPadStartPos;
	
	/// <summary>
	/// Set once a pad drag has moved past m_fSwipeRange vertically; while set, classic move events
	/// stop steering, and the pad finger's release sends SwipeEnd.
	/// </summary>
	private bool m_bSwipeActive;
	/// <summary>
	/// True from pad touch-down until the drag first leaves the classic dead zone sideways; only
	/// while true can the drag become a swipe, and in the classic layout it also widens that dead
	/// zone.
	/// </summary>
	private bool m_bPossibleSwipe;
	
	/// <summary>
	/// Half-width of the classic pad's horizontal dead zone, in touch position units.
	/// </summary>
	private float m_fCenterRange = 8.0f;
	/// <summary>
	/// Horizontal drag offsets are clamped to plus or minus this value before being stored for the
	/// HUD.
	/// </summary>
	private float m_fPadRange = 100.0f;
	/// <summary>
	/// Vertical distance from the pad start that a drag must exceed to count as a swipe.
	/// </summary>
	private float m_fSwipeRange = 50.0f;
	
	/// <summary>
	/// Touch index that owns the pad; -1 when no touch does.
	/// </summary>
	private int m_nPadFinger = -1;
	/// <summary>
	/// Classic layout only: the touch index that pressed any right-side button, so its release can
	/// clear whichever button it pressed.
	/// </summary>
	private int m_nJumpFinger = -1;
	
	/// <summary>
	/// Clamped horizontal drag offset of the classic pad, passed to the HUD each play-state frame.
	/// </summary>
	private float m_fCurrentPadXDiff = 0.0f;
	
	/// <summary>
	/// Non-classic layout: one touch index per button, -1 when the button is not held by a touch.
	/// </summary>
	private int m_leftfinger = -1;
	private int m_rightfinger = -1;
	private int m_jumpfinger = -1;
	private int m_sodafinger = -1;
	private int m_bubblefinger = -1;
	
	/// <summary>
	/// Set while a classic fire touch is held; Update turns it into KEY_FIRE press and release
	/// events.
	/// </summary>
	bool m_shoot = false;
	
	/// <summary>
	/// While true, Update skips the analog stick on the MogaInput path, or the whole mapped button
	/// and axis polling on the other path, so touch or D-pad input is not overridden.
	/// </summary>
	bool m_joysticklocked = false;
	
	
	/// <summary>
	/// References taken from the current profile; Update replaces them whenever the profile returns
	/// a different dictionary object.
	/// </summary>
	Dictionary<DPadKey, KeyCode> m_controllerbuttons = null;
	Dictionary<DPadKey, string> m_controlleraxis = null;
	/// <summary>
	/// 1 when the last read of a mapped axis was beyond 0.5 in magnitude, else 0; lets the release
	/// branch fire only on the frame the axis returns to center.
	/// </summary>
	float deltaAxisV  = 0f;
	float deltaAxisH  = 0f;

	private HudLayer m_oHudLayer;
	

	/// <summary>
	/// Clears the pad flag before the base class starts.
	/// </summary>
	protected override void Start()
	{
		m_bPadActive = false;
		
		base.Start();
	}

	/// <summary>
	/// Stores the HUD used for button hit tests, GuessButton and the classic pad display.
	/// </summary>
	public void SetHudLayer(HudLayer l)
	{
		m_oHudLayer = l;
	}
	
	/// <summary>
	/// Records whether the reported controller version was the Pro hardware value.
	/// </summary>
	private bool mogaPro = false;
	/// <summary>
	/// Once true, registration is not repeated and Update polls through MogaInput instead of the
	/// mapped inputs.
	/// </summary>
	private bool mogaConnected = false;
	
	/// <summary>
	/// Maps each JoystickButton KeyCode and the two axis names to the integer codes passed beside
	/// them, then marks the controller connected so Update takes the MogaInput path from then on.
	/// </summary>
	private void RegisterMogaKeys() {
	
		            MogaInput.RegisterInputKey(KeyCode.JoystickButton0, 96);
                MogaInput.RegisterInputKey(KeyCode.JoystickButton1, 97);
                // button X
                MogaInput.RegisterInputKey(KeyCode.JoystickButton2, 99);
                // button Y
                MogaInput.RegisterInputKey(KeyCode.JoystickButton3, 100);
                // button Start
                MogaInput.RegisterInputKey(KeyCode.JoystickButton4, 108);
                // keyDpadUp 
                MogaInput.RegisterInputKey(KeyCode.JoystickButton12, 19);
                // keyDpadDown
                MogaInput.RegisterInputKey(KeyCode.JoystickButton13, 20);
                // keyDpadLeft
                MogaInput.RegisterInputKey(KeyCode.JoystickButton14, 21);
                // keyDpadRight
                MogaInput.RegisterInputKey(KeyCode.JoystickButton15, 22);
                // axis direction
                MogaInput.RegisterInputAxis("Horizontal", 0);
                MogaInput.RegisterInputAxis("Vertical", 1);
	
		mogaConnected = true;
	}
	
	
	
	/// <summary>
	/// On the frame keycode goes down, marks dPadKey active and sets the joystick lock; the down
	/// edge sends no OnPadPress. On the frame it goes up, it clears the key, reports the release,
	/// sends a swipe of swipeValue only to a WorldMap listener, adds the key to hasbeenreleased and
	/// sends SwipeEnd to any listener. Passing Update's per-frame list lets the mapped-button loop
	/// skip a second release for that key.
	/// </summary>
	private void ProcessFireTVRemoteInput (KeyCode keycode, DPadKey dPadKey, SwipeDirection swipeDirection, int swipeValue, List<DPadKey> hasbeenreleased) {
	 
		 if (Input.GetKeyDown(keycode))
		{
			m_activeKeys[(int)dPadKey] = true;
			m_joysticklocked = true;
		
			
			
		}
		
		
		if(Input.GetKeyUp(keycode))
		{
			
			m_activeKeys[(int)dPadKey] = false;
			m_listener.OnPadRelease(dPadKey);
			if(m_listener.GetType().Equals(typeof(WorldMap)))
			{
				m_listener.Swipe(swipeDirection, swipeValue);
			}
			hasbeenreleased.Add(dPadKey);
			 
			
			m_joysticklocked = true;
			m_listener.SwipeEnd(swipeDirection);
			
		}
		 
	}
	
	
	
	             

	protected override void Update()
	{
	
		// Base update runs first, before any key state here is read or changed.
		base.Update();
	
		
		// Compares dictionary references, not contents, so a new map object from the profile is
		// picked up on the next frame.
		if(Game.GetGame().GetCurrentProfile().GetControllerButtons() != m_controllerbuttons)
		{
			m_controllerbuttons = Game.GetGame().GetCurrentProfile().GetControllerButtons();
		}
		
		if(Game.GetGame().GetCurrentProfile().GetControllerAxis() != m_controlleraxis)
		{
			m_controlleraxis = Game.GetGame().GetCurrentProfile().GetControllerAxis();
		}
		
		
	      // Both supported versions call RegisterMogaKeys, which sets mogaConnected, so later
	      // frames skip both branches; any other version leaves mogaConnected false and Update
	      // keeps using the mapped keyboard and axis input.
	      if (MogaInput.GetControllerSupportedVersion() == (int)MOGA_CONTROLLER_VER.MOGA_HARDWARE_PRO && !mogaConnected)
                {
                // Use MOGA Pro here, there's extra functionalities.
              mogaPro=true;
                RegisterMogaKeys();
                }
                else if (MogaInput.GetControllerSupportedVersion() == (int)MOGA_CONTROLLER_VER.MOGA_HARDWARE_PowerA && !mogaConnected)
                {
               mogaPro=false;
               RegisterMogaKeys();
                }
		
		// Each button pair below uses m_activeKeys as an edge guard: a press is sent only if the
		// key is not already active and a release only if it is, so repeated down or up reports
		// never send duplicate events.
		if(mogaConnected){
			 	if (MogaInput.GetKeyDown(KeyCode.JoystickButton0))
				{
					
					
					if(!m_activeKeys[(int)DPadKey.KEY_JUMP])
					{
						m_listener.OnPadPress(DPadKey.KEY_JUMP);
						m_activeKeys[(int)DPadKey.KEY_JUMP] = true;
					}
				}
		
		// button A
		 
		
		
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton0))
				{
					if(m_activeKeys[(int)DPadKey.KEY_JUMP])
					{
						m_listener.OnPadRelease(DPadKey.KEY_JUMP);
							m_activeKeys[(int)DPadKey.KEY_JUMP] = false;
						}
				}
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton1))
				{
					if(!m_activeKeys[(int)DPadKey.KEY_FIRE])
					{
						m_listener.OnPadPress(DPadKey.KEY_FIRE);
						m_activeKeys[(int)DPadKey.KEY_FIRE] = true;
					}
				}
		
		
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton1))
				{
					if(m_activeKeys[(int)DPadKey.KEY_FIRE])
					{
						m_listener.OnPadRelease(DPadKey.KEY_FIRE);
						m_activeKeys[(int)DPadKey.KEY_FIRE] = false;
					}
				}
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton2))
				{
					if(!m_activeKeys[(int)DPadKey.KEY_BUBBLE])
					{
						m_listener.OnPadPress(DPadKey.KEY_BUBBLE);
						m_activeKeys[(int)DPadKey.KEY_BUBBLE] = true;
					}
				}
		
		
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton2))
				{
					if(m_activeKeys[(int)DPadKey.KEY_BUBBLE])
					{
						m_listener.OnPadRelease(DPadKey.KEY_BUBBLE);
						m_activeKeys[(int)DPadKey.KEY_BUBBLE] = false;
					}
				}
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton3))
				{
					if(!m_activeKeys[(int)DPadKey.KEY_SODA])
					{
						m_listener.OnPadPress(DPadKey.KEY_SODA);
						m_activeKeys[(int)DPadKey.KEY_SODA] = true;
					}
				}
		
		
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton3))
				{
					if(m_activeKeys[(int)DPadKey.KEY_SODA])
					{
						m_listener.OnPadRelease(DPadKey.KEY_SODA);
						m_activeKeys[(int)DPadKey.KEY_SODA] = false;
					}
				}
		
		// button START
		 
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton4))
				{
					if(!m_activeKeys[(int)DPadKey.KEY_ESCAPE])
					{
						m_listener.OnPadPress(DPadKey.KEY_ESCAPE);
						m_activeKeys[(int)DPadKey.KEY_ESCAPE] = true;
					}
				}
		
		
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton4))
				{
					if(m_activeKeys[(int)DPadKey.KEY_ESCAPE])
					{
						m_listener.OnPadRelease(DPadKey.KEY_ESCAPE);
						m_activeKeys[(int)DPadKey.KEY_ESCAPE] = false;
					}
				}
	
		
		
		
				// D-pad up and down send no OnPadPress; they send a vertical swipe of 20 or -20
				// and set m_joysticklocked, so the stick block below is skipped while the button
				// is held.
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton12) && !m_activeKeys[(int)DPadKey.KEY_LOOKUP])
				{
					m_joysticklocked = true;
					m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
					m_activeKeys[(int)DPadKey.KEY_LOOKUP] = true;
					
					 
					 
				}
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton12) && m_activeKeys[(int)DPadKey.KEY_LOOKUP])
				{
					// Releasing the D-pad button lets the stick be read again from the next check
					// on.
					m_joysticklocked = false;
					{
						
					   m_listener.SwipeEnd	(SwipeDirection.SWIPE_VERTICALLY);
						m_activeKeys[(int)DPadKey.KEY_LOOKUP] = false;
					}
				}
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton13) && !m_activeKeys[(int)DPadKey.KEY_LOOKDOWN])
				{
					m_joysticklocked = true;
					m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
					m_activeKeys[(int)DPadKey.KEY_LOOKDOWN] = true;
					 
				}
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton13) && m_activeKeys[(int)DPadKey.KEY_LOOKDOWN])
				{
					
					m_joysticklocked = false;
					{
					   m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
						m_activeKeys[(int)DPadKey.KEY_LOOKDOWN] = false;
					}
				}
		
				// Left and right always send the pad press, and a horizontal swipe of -20 or 20
				// only when the listener is a WorldMap.
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton14) && !m_activeKeys[(int)DPadKey.KEY_LEFT])
				{
					m_joysticklocked = true;
					if(m_listener.GetType().Equals(typeof(WorldMap)))
					{
						m_listener.Swipe(SwipeDirection.SWIPE_HORIZONTAL, -20);
					}
					m_listener.OnPadPress(DPadKey.KEY_LEFT);
					m_activeKeys[(int)DPadKey.KEY_LEFT] = true;
					 
					 
				}
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton14) && m_activeKeys[(int)DPadKey.KEY_LEFT])
				{
					m_joysticklocked = false;
					if(m_listener.GetType().Equals(typeof(WorldMap)))
					{
						m_listener.SwipeEnd(SwipeDirection.SWIPE_HORIZONTAL);
					}
					m_listener.OnPadRelease(DPadKey.KEY_LEFT);
					m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
				}
		
				if (MogaInput.GetKeyDown (KeyCode.JoystickButton15) && !m_activeKeys[(int)DPadKey.KEY_RIGHT])
				{
					m_joysticklocked = true;
					if(m_listener.GetType().Equals(typeof(WorldMap)))
					{
						m_listener.Swipe(SwipeDirection.SWIPE_HORIZONTAL, 20);
					}
					m_listener.OnPadPress(DPadKey.KEY_RIGHT);
					m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;
					
					 
				}
				if (MogaInput.GetKeyUp (KeyCode.JoystickButton15) && m_activeKeys[(int)DPadKey.KEY_RIGHT])
				{
					m_joysticklocked = false;
					if(m_listener.GetType().Equals(typeof(WorldMap)))
					{
						m_listener.SwipeEnd(SwipeDirection.SWIPE_HORIZONTAL);
					}
					m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
					m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
				}
				// A stick value past 0.5 on an axis releases the opposite key first, then presses
				// the new one once. For example, Vertical 0.8 ends an active KEY_LOOKDOWN, then
				// sends a swipe of -20 and marks KEY_LOOKUP.
				if (!m_joysticklocked) {
					if (MogaInput.GetAxis ("Vertical") > 0.5) {
						if(m_activeKeys[(int)DPadKey.KEY_LOOKDOWN])
						{
							
							
							m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
							m_activeKeys[(int)DPadKey.KEY_LOOKDOWN] = false;
						}
						if (!m_activeKeys[(int)DPadKey.KEY_LOOKUP]) {
							m_listener.Swipe (SwipeDirection.SWIPE_VERTICALLY, -20);
							
							m_activeKeys [(int)DPadKey.KEY_LOOKUP] = true;
						}
					}
					if (MogaInput.GetAxis ("Vertical") < -0.5) {
						if(m_activeKeys[(int)DPadKey.KEY_LOOKUP])
						{
							
							
							m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
							m_activeKeys[(int)DPadKey.KEY_LOOKUP] = false;
						}
						if (!m_activeKeys[(int)DPadKey.KEY_LOOKDOWN]) {
							m_listener.Swipe (SwipeDirection.SWIPE_VERTICALLY, 20);
							
							m_activeKeys [(int)DPadKey.KEY_LOOKDOWN] = true;
						}
					}
					// Inside the band between -0.5 and 0.5, SwipeEnd is sent on every such frame
					// and both look keys are cleared; a value of exactly 0.5 or -0.5 matches none
					// of the three tests and changes nothing that frame.
					if (MogaInput.GetAxis ("Vertical") < 0.5 && MogaInput.GetAxis ("Vertical") > -0.5) {
						
						
						m_listener.SwipeEnd (SwipeDirection.SWIPE_VERTICALLY);
						m_activeKeys[(int)DPadKey.KEY_LOOKDOWN] = false; 
						m_activeKeys[(int)DPadKey.KEY_LOOKUP] = false;
					}
					
					if (MogaInput.GetAxis ("Horizontal") < -0.5) {
						if(m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
							
							if (m_listener.GetType ().Equals (typeof(WorldMap))) {
								m_listener.SwipeEnd (SwipeDirection.SWIPE_HORIZONTAL);
							}
							m_listener.OnPadRelease (DPadKey.KEY_RIGHT);
							
							m_activeKeys [(int)DPadKey.KEY_RIGHT] = false;
						}
						
						if (!m_activeKeys[(int)DPadKey.KEY_LEFT]) {
							
							
							if (m_listener.GetType ().Equals (typeof(WorldMap))) {
								m_listener.Swipe (SwipeDirection.SWIPE_HORIZONTAL, -20);
							}
							m_listener.OnPadPress (DPadKey.KEY_LEFT);
							m_activeKeys [(int)DPadKey.KEY_LEFT] = true;
						}
					}
					
					if (MogaInput.GetAxis ("Horizontal") > 0.5) {
						if(m_activeKeys[(int)DPadKey.KEY_LEFT]) {
							
							
							if (m_listener.GetType ().Equals (typeof(WorldMap))) {
								m_listener.SwipeEnd (SwipeDirection.SWIPE_HORIZONTAL);
							}
							m_listener.OnPadRelease (DPadKey.KEY_LEFT);
							m_activeKeys [(int)DPadKey.KEY_LEFT] = false;
						}
						
						if (!m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
							
							if (m_listener.GetType ().Equals (typeof(WorldMap))) {
								m_listener.Swipe (SwipeDirection.SWIPE_HORIZONTAL, 20);
							}
							m_listener.OnPadPress (DPadKey.KEY_RIGHT);
							m_activeKeys [(int)DPadKey.KEY_RIGHT] = true;
						}
					}
					
					// While the stick rests in the center band, a WorldMap listener gets SwipeEnd
					// every frame, and left or right is released only if it is active.
					if (MogaInput.GetAxis ("Horizontal") < 0.5 && MogaInput.GetAxis ("Horizontal") > -0.5) {
						if (m_listener.GetType ().Equals (typeof(WorldMap))) {
							m_listener.SwipeEnd (SwipeDirection.SWIPE_HORIZONTAL);
						}
						if (m_activeKeys [(int)DPadKey.KEY_LEFT]) {
							m_listener.OnPadRelease (DPadKey.KEY_LEFT);
							
							m_activeKeys [(int)DPadKey.KEY_LEFT] = false;
						}
						if (m_activeKeys [(int)DPadKey.KEY_RIGHT]) {
							m_listener.OnPadRelease (DPadKey.KEY_RIGHT);
							
							m_activeKeys [(int)DPadKey.KEY_RIGHT] = false;
						}
					}
				}
		} else {
			// Starts empty each frame; keys in it are skipped by the release check in the button
			// loop.
			List<DPadKey> hasbeenreleased = new List<DPadKey>();
				
			
				if(!m_joysticklocked)
				{
			
					// A down edge marks the key and sends OnPadPress once; look keys and left or
					// right also send a swipe of 20 or -20 to any listener type.
					foreach ( KeyValuePair<DPadKey, KeyCode> pair in m_controllerbuttons)
					{
						KeyValuePair<DPadKey, KeyCode > pair2 = pair;
					if (Input.GetKeyDown (pair2.Value) && m_listener != null) {
						if (!m_activeKeys [(int)pair2.Key]) {
							m_activeKeys [(int)pair2.Key] = true;
							m_listener.OnPadPress (pair2.Key);
						
							if (pair2.Key == DPadKey.KEY_LOOKDOWN || pair2.Key == DPadKey.KEY_LOOKUP) {
							
								m_listener.Swipe (SwipeDirection.SWIPE_VERTICALLY, pair2.Key == DPadKey.KEY_LOOKDOWN ? -20 : 20);
							
							}
						
							if (pair2.Key == DPadKey.KEY_LEFT || pair2.Key == DPadKey.KEY_RIGHT) {
							
								m_listener.Swipe (SwipeDirection.SWIPE_HORIZONTAL, pair2.Key == DPadKey.KEY_LEFT ? -20 : 20);
							
							}
						}
					}
					
					
					// The up edge clears and releases the key without checking m_activeKeys,
					// unless the key is in hasbeenreleased.
					if (Input.GetKeyUp (pair2.Value) && m_listener != null) {
						
						
						if(!hasbeenreleased.Contains(pair2.Key)) {
							m_activeKeys [(int)pair2.Key] = false;
							m_listener.OnPadRelease (pair2.Key);
						}
					}
				
				}
			
			
			
				// Each mapped axis is tested by its DPadKey: a left or right entry drives both
				// horizontal keys from one axis, and a look entry drives both vertical keys.
				foreach (KeyValuePair<DPadKey, string> pair in m_controlleraxis)
				{
				
				
					if (pair.Key == DPadKey.KEY_LEFT || pair.Key == DPadKey.KEY_RIGHT) {
						
						
						
						
						// Below -0.5 presses left, above 0.5 presses right; each only if not
						// already active, and the horizontal swipe goes only to a WorldMap
						// listener.
						if (Input.GetAxis(pair.Value) < -0.5f)
						{
						
							if (!m_activeKeys [(int)DPadKey.KEY_LEFT]) {
								
								m_activeKeys [(int)DPadKey.KEY_LEFT] = true;
								m_listener.OnPadPress (DPadKey.KEY_LEFT);
								if (m_listener.GetType ().Equals (typeof(WorldMap))) {
									m_listener.Swipe (SwipeDirection.SWIPE_HORIZONTAL, -20);
								}
							}
						
						}
						else if (Input.GetAxis(pair.Value) > 0.5f)
						{
							if (!m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
								m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;
								m_listener.OnPadPress(DPadKey.KEY_RIGHT);
								if(m_listener.GetType().Equals(typeof(WorldMap)))
								{
									m_listener.Swipe(SwipeDirection.SWIPE_HORIZONTAL, 20);
								}
							}
						} else if (deltaAxisH > 0f)
						{
							
							// Left is checked before right, and only one of them is released on
							// this frame.
							if (m_activeKeys [(int)DPadKey.KEY_LEFT]) {
								m_activeKeys [(int)DPadKey.KEY_LEFT] = false;
								m_listener.OnPadRelease (DPadKey.KEY_LEFT);
							} else if (m_activeKeys [(int)DPadKey.KEY_RIGHT]) {
								m_activeKeys [(int)DPadKey.KEY_RIGHT] = false;
								m_listener.OnPadRelease (DPadKey.KEY_RIGHT);
							}
							
							if (m_listener.GetType().Equals(typeof(WorldMap))) {
								m_listener.SwipeEnd (SwipeDirection.SWIPE_HORIZONTAL);
							}
							
						}
						// Example for one axis: reads 0.9 then 0.2 give one release on the 0.2
						// frame, since deltaAxisH was still 1; a further 0.1 finds it 0 and sends
						// nothing. The value is shared by every horizontal entry, so the last
						// entry read in a frame sets it.
						deltaAxisH = Mathf.Abs(Input.GetAxis(pair.Value)) > 0.5 ? 1 : 0;
					}
				
					if (pair.Key == DPadKey.KEY_LOOKDOWN ||
					    pair.Key == DPadKey.KEY_LOOKUP) {
						// Positive past 0.5 presses KEY_LOOKDOWN with a swipe of -20, negative
						// past -0.5 presses KEY_LOOKUP with 20; the swipe goes only to WorldMap,
						// GianaLevel or MenuManager listeners.
						if (Input.GetAxis(pair.Value) > 0.5f)
						{
							if (!m_activeKeys[(int)DPadKey.KEY_LOOKDOWN]) {
								m_activeKeys[(int)DPadKey.KEY_LOOKDOWN] = true;
								m_listener.OnPadPress(DPadKey.KEY_LOOKDOWN);
								if((m_listener.GetType().Equals(typeof(WorldMap)) || m_listener.GetType().Equals(typeof(GianaLevel)) || m_listener.GetType().Equals(typeof(MenuManager))))
								{
									m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
								}
							}
							
						}
						else if (Input.GetAxis(pair.Value) < -0.5f)
						{
							if (!m_activeKeys[(int)DPadKey.KEY_LOOKUP]) {
								m_activeKeys[(int)DPadKey.KEY_LOOKUP] = true;
								m_listener.OnPadPress(DPadKey.KEY_LOOKUP);
								if((m_listener.GetType().Equals(typeof(WorldMap)) || m_listener.GetType().Equals(typeof(GianaLevel)) || m_listener.GetType().Equals(typeof(MenuManager))))
								{
									m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
								}
							}
						} 
						else if (deltaAxisV > 0f)
						{
							
							if (m_activeKeys [(int)DPadKey.KEY_LOOKDOWN]) {
								m_activeKeys [(int)DPadKey.KEY_LOOKDOWN] = false;
								m_listener.OnPadRelease (DPadKey.KEY_LOOKDOWN);
							} else if (m_activeKeys [(int)DPadKey.KEY_LOOKUP]) {
								m_activeKeys [(int)DPadKey.KEY_LOOKUP] = false;
								m_listener.OnPadRelease (DPadKey.KEY_LOOKUP);
							}
							
							
							
							// The vertical SwipeEnd goes only to a WorldMap listener.
							if (m_listener.GetType().Equals(typeof(WorldMap))) {
								m_listener.SwipeEnd (SwipeDirection.SWIPE_VERTICALLY);
							}
							
						}
						// Same one-frame release memory as deltaAxisH, shared by all look entries.
						deltaAxisV = Mathf.Abs(Input.GetAxis(pair.Value)) > 0.5 ? 1 : 0;
					}
				}
			}
			
			
			// Only reached when no MogaInput controller is connected, since this block sits in the
			// mapped-input branch.
			if (Game.GetGame ().GetState () == Game.GameState.GAME_STATE_PLAY) {
			
				if (Game.GetGame ().GetCurrentProfile ().ClassicControlEnable ()) {
				
					
					if (m_bPadActive) {
						
						// The pad start x is passed through UserInterface.GetScaledXPos, then
						// handed to the HUD with the raw start position and the clamped drag
						// offset.
						int adjustForScrollingBonus = UserInterface.GetScaledXPos((int)m_oPadStartPos.x);
						
						m_oHudLayer.setClassicVisible(adjustForScrollingBonus, m_oPadStartPos, m_fCurrentPadXDiff);
						
						
					} else {
						
						// Hides the classic pad display whenever no pad touch is active in play.
						m_oHudLayer.setClassicInvisible();
						
					}
				}
					
				// m_shoot only records that a classic fire touch is held; the press and release
				// events are sent here, once per change of the flag.
				if (m_shoot) {
					if (!m_activeKeys [(int)DPadKey.KEY_FIRE]) {
						m_listener.OnPadPress (DPadKey.KEY_FIRE);
						m_activeKeys [(int)DPadKey.KEY_FIRE] = true;
					}
				} else {
					if (m_activeKeys [(int)DPadKey.KEY_FIRE]) {
						m_listener.OnPadRelease (DPadKey.KEY_FIRE);
						m_activeKeys [(int)DPadKey.KEY_FIRE] = false;
					}
				}
				
				
				
			}
		}
	}
	
	public override void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
	{
		// The base handler runs first, then the layout chosen by the profile decides how the touch
		// is mapped.
		base.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex, realposition);
		
		if (Game.GetGame().GetCurrentProfile().ClassicControlEnable())
		{
			if (touchEvent == TouchEvent.TOUCH_EVENT_BEGIN)
			{

                if (IsValidPausePosition(position)) {
                    return;
                }

                if (IsValidHorizonPosition(position))
                {
                    return;
                }

                // A second touch in the left half while the pad is already active falls into this
                // branch and does nothing, so it neither steers nor becomes the jump finger.
                if (IsValidDPadPosition(position))
                {
					if(!m_bPadActive)
					{
						m_bPadActive = true;
						m_oPadStartPos = position;
						m_nPadFinger = nTouchIndex;
						
						m_fCurrentPadXDiff = 0.0f;
						m_bPossibleSwipe = true;
						
						// Locking here pauses mapped-input polling in Update for as long as the
						// pad finger is down.
						m_joysticklocked = true;
						
					}
				} 
				
				else
				{
					// Priority on the right half is fire (punk only), then soda, then bubble, and
					// jump otherwise. Any such finger is recorded as the jump finger, so its
					// release ends jump, fire, soda and bubble.
					if(Game.GetGame().GetGameProgress().IsPunk() && m_oHudLayer.isFirePressed(realposition))
					{
						m_shoot = true;
					} else
					 
					if(Game.GetGame().IsKeyVisible(5) && m_oHudLayer.isSodaPressed(realposition)) {
					
					
						m_listener.OnPadPress(DPadKey.KEY_SODA);
						m_activeKeys[(int)DPadKey.KEY_SODA] = true;
					
					} else 
					
					if(Game.GetGame().IsKeyVisible(4) && m_oHudLayer.isGumPressed(realposition)) {
						
						m_listener.OnPadPress(DPadKey.KEY_BUBBLE);
						m_activeKeys[(int)DPadKey.KEY_BUBBLE] = true;
						
						
					}
					else
					
					{
						m_listener.OnPadPress(DPadKey.KEY_JUMP);
						m_activeKeys[(int)DPadKey.KEY_JUMP] = true;
					} 
						m_nJumpFinger = nTouchIndex;
					
					
				}
			}
			else if (touchEvent == TouchEvent.TOUCH_EVENT_MOVE)
			{
				// Moves from any touch other than the pad finger, or after the drag became a
				// swipe, are ignored.
				if (m_bPadActive && nTouchIndex == m_nPadFinger)
				{
					if (!m_bSwipeActive)
					{
						// Example: start (100, 300), move to (115, 340) gives diffX 15 and diffY
						// 40; while a swipe is still possible the dead zone is 8 + 40/2 = 28, so
						// 15 stays centered. Once m_bPossibleSwipe is false the zone is 8 and 15
						// presses right; a diffX of 250 is stored as 100.
						float diffX = position.x - m_oPadStartPos.x;
						float diffY = position.y - m_oPadStartPos.y;
						
						if (diffX > m_fPadRange)
						{
							diffX = m_fPadRange;
						}
						else if (diffX < -m_fPadRange)
						{
							diffX = -m_fPadRange;
						}		
						
						m_fCurrentPadXDiff = diffX;
						
						float centerRange = m_fCenterRange;
						
						if (m_bPossibleSwipe)
						{
							centerRange += Mathf.Abs(diffY / 2.0f);
						}
						
						// The opposite key is released before the new one is pressed, and clearing
						// m_bPossibleSwipe means this drag can no longer become a swipe.
						if (diffX >= centerRange)
						{
							if (m_activeKeys[(int)DPadKey.KEY_LEFT]) {
								m_joysticklocked = false;
								m_listener.OnPadRelease(DPadKey.KEY_LEFT);
								
								m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
							}
							
							if (!m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
								m_joysticklocked = true;
								m_listener.OnPadPress(DPadKey.KEY_RIGHT);
								
								m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;
							}
							
							m_bPossibleSwipe = false;
						}
						else if (diffX <= -centerRange)
						{
							if (m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
								m_joysticklocked = false;
								m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
								
								m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
							}
							
							if (!m_activeKeys[(int)DPadKey.KEY_LEFT]) {
								m_joysticklocked = true;
								m_listener.OnPadPress(DPadKey.KEY_LEFT);
								
								m_activeKeys[(int)DPadKey.KEY_LEFT] = true;
							}
							
							m_bPossibleSwipe = false;
						}
						else
						{
							// Back inside the dead zone, both horizontal keys are released and the
							// lock is cleared if either was held.
							if (m_activeKeys[(int)DPadKey.KEY_LEFT]) {
								m_joysticklocked = false;
								m_listener.OnPadRelease(DPadKey.KEY_LEFT);
								
								m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
							}
							
							if (m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
								m_joysticklocked = false;
								m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
								
								m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
							}
														
							if (m_bPossibleSwipe)
							{
								// A drag still inside the dead zone becomes a swipe once diffY
								// passes 50 either way. The swipe value is the negated movement of
								// this event only: last y 340 and y 355 sends -15. Clearing
								// m_bPadActive stops steering, while m_nPadFinger stays set so its
								// release sends SwipeEnd.
								if ((diffY < -m_fSwipeRange) || (diffY > m_fSwipeRange))
								{
									if (!m_bSwipeActive)
									{
										m_bSwipeActive = true;									
										
										float dydiff = position.y - lastPosition.y;
	
										m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, (int)(-dydiff));
										
										m_bPadActive = false;
										
									}
								}
							}
						}
					}
				}
			}
			else if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE)
			{
				// The pause release is checked only while neither a pad drag nor a swipe is
				// active.
				if (!m_bPadActive && !m_bSwipeActive) {
					if(IsValidPausePosition(position)) {
						m_listener.OnPadRelease(DPadKey.KEY_ESCAPE);
						
						m_activeKeys[(int)DPadKey.KEY_ESCAPE] = false;
					}
				}
			
				// Releasing the pad finger clears the lock, any held direction and an active
				// swipe, then frees the index.
				if (nTouchIndex == m_nPadFinger)
				{
					m_bPadActive = false;
					m_joysticklocked = false;
					
					if (m_activeKeys[(int)DPadKey.KEY_LEFT]) {
						m_listener.OnPadRelease(DPadKey.KEY_LEFT);
						
						m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
					} 
					
					if (m_activeKeys[(int)DPadKey.KEY_RIGHT]) {
						m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
						
						m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
					}
					
					if (m_bSwipeActive)
					{
						m_bSwipeActive = false;
						m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
					}
					
					m_nPadFinger = -1;
				}		
				
				// Releasing the jump finger clears jump, soda, bubble and m_shoot together; the
				// fire release itself is sent by Update in the play state.
				if (nTouchIndex == m_nJumpFinger)
				{
					if (m_activeKeys[(int)DPadKey.KEY_JUMP]) {
						m_listener.OnPadRelease(DPadKey.KEY_JUMP);
						
						m_activeKeys[(int)DPadKey.KEY_JUMP] = false;
					} 
					
					if (m_activeKeys[(int)DPadKey.KEY_SODA]) {
						m_listener.OnPadRelease(DPadKey.KEY_SODA);
						m_activeKeys[(int)DPadKey.KEY_SODA] = false;
					}
					
					if (m_activeKeys[(int)DPadKey.KEY_BUBBLE]) {
						m_listener.OnPadRelease(DPadKey.KEY_BUBBLE);
						m_activeKeys[(int)DPadKey.KEY_BUBBLE] = false;
					}
					
					if (m_shoot) 
					{	
						m_shoot = false;
					}
					
					m_nJumpFinger = -1;
				}
			}
			
		}
		else
		{
			// non classic controls
			
			if(touchEvent == TouchEvent.TOUCH_EVENT_BEGIN){
				
				//get normalized device coordinate of the screen touch position					
				Vector2 vp = Camera.main.ScreenToViewportPoint(realposition);
				
				// GuessButton is given viewport coordinates from 0 to 1, not the touch position.
				switch(m_oHudLayer.GuessButton(vp))
				{case DPadKey.KEY_LEFT:
						 
						m_joysticklocked = true;
						m_listener.OnPadPress(DPadKey.KEY_LEFT);
						
						m_activeKeys[(int)DPadKey.KEY_LEFT] = true;
						m_leftfinger = nTouchIndex;
						
					break;
					
					case DPadKey.KEY_RIGHT:
					
						m_joysticklocked = true;
						m_listener.OnPadPress(DPadKey.KEY_RIGHT);
						
						m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;

						m_rightfinger = nTouchIndex;
					
					break;
					

					
					// Fire records no finger; its release is matched by where a touch ends, not by
					// which touch pressed it.
					case DPadKey.KEY_FIRE:
					// Fire is pressed only when IsPunk is true; otherwise this touch does nothing.
					if(Game.GetGame().GetGameProgress().IsPunk()) {
						m_listener.OnPadPress(DPadKey.KEY_FIRE);
						m_activeKeys[(int)DPadKey.KEY_FIRE] = true;
					}
					break;

					case DPadKey.KEY_SODA:
					// Soda and bubble are pressed only while IsKeyVisible reports their key
					// numbers 5 and 4 visible.
					if(Game.GetGame().IsKeyVisible(5)) {
						m_listener.OnPadPress(DPadKey.KEY_SODA);
						m_activeKeys[(int)DPadKey.KEY_SODA] = true;
						m_sodafinger = nTouchIndex;
					}
					break;
					
					case DPadKey.KEY_BUBBLE:
					if(Game.GetGame().IsKeyVisible(4)) {
						m_listener.OnPadPress(DPadKey.KEY_BUBBLE);
						m_activeKeys[(int)DPadKey.KEY_BUBBLE] = true;
						m_bubblefinger = nTouchIndex;
					}
					break;
					
					case DPadKey.KEY_JUMP:
						m_listener.OnPadPress(DPadKey.KEY_JUMP);
						m_activeKeys[(int)DPadKey.KEY_JUMP] = true;
					
						m_jumpfinger= nTouchIndex;
					break;
					
					case DPadKey.KEY_PAUSE:
                    case DPadKey.KEY_ESCAPE:
                    case DPadKey.KEY_MAPNEXT:
						case DPadKey.KEY_MAPBEFOR:
						case DPadKey.KEY_LOOKUP:
					case DPadKey.KEY_LOOKDOWN:
						 
						case DPadKey.KEY_MAX:
						// Any other button, including none, starts a pad touch in this layout that
						// is used only for swipe detection; it never steers left or right.
						default:
					        if(!m_bPadActive) {
					                m_bPadActive = true;
					                m_nPadFinger = nTouchIndex;
						
					                m_bPossibleSwipe = true;
						
					                         m_fCurrentPadXDiff = 0.0f;
						
						        m_oPadStartPos = position;
					        }

						break;

					 
					
				}
			} else  if (touchEvent == TouchEvent.TOUCH_EVENT_MOVE)
			{
				

					// The swipe test here runs only for the pad finger.
					if (m_bPossibleSwipe && nTouchIndex == m_nPadFinger)
					{
						// Measured from the pad start: start y 300 and y 360 gives diffY 60, past
						// 50, so one swipe of the negated last step is sent.
						float diffY = position.y - m_oPadStartPos.y;
						if ((diffY < -m_fSwipeRange) || (diffY > m_fSwipeRange))
						{
							if (!m_bSwipeActive)
							{
								m_bSwipeActive = true;									
								
								float dydiff = position.y - lastPosition.y;

								m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, (int)(-dydiff));
								
								m_bPadActive = false;
								
							}
						}
					}
					
					
				
					//get normalized device coordinate of the screen touch position					
					Vector2 vp2 = Camera.main.ScreenToViewportPoint(realposition);
					
				//unfortunately, we need to guess the key because we'll lose release data if the key
				//is guessed wrong. and if it doesn't get released, there may be phantom movement.
				
				if(m_activeKeys[(int)DPadKey.KEY_LEFT])
				{
					// Any moving finger is tested, not only m_leftfinger; over the right button it
					// releases left, presses right and becomes m_rightfinger, so its release
					// clears right. The branch below mirrors this for right to left.
					if(m_oHudLayer.GuessButton(vp2).Equals(DPadKey.KEY_RIGHT))
					{
						m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
						m_listener.OnPadRelease(DPadKey.KEY_LEFT);
						
						m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;
						m_listener.OnPadPress(DPadKey.KEY_RIGHT);
						
						m_rightfinger = nTouchIndex;
					}
				} else
				if(m_activeKeys[(int)DPadKey.KEY_RIGHT])
				{
					if(m_oHudLayer.GuessButton(vp2).Equals(DPadKey.KEY_LEFT))
					{
						m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
						m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
						
						m_activeKeys[(int)DPadKey.KEY_LEFT] = true;
						m_listener.OnPadPress(DPadKey.KEY_LEFT);
						
						m_leftfinger = nTouchIndex;
					}
				}
					
				
			} else  if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE)
			{
				
				// Each held key is released only by the finger that pressed it, and only if still
				// active; the index is then reset to -1.
				if(nTouchIndex == m_leftfinger && m_activeKeys[(int)DPadKey.KEY_LEFT])
				{
					m_joysticklocked = false;
					m_listener.OnPadRelease(DPadKey.KEY_LEFT);
				
					m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
					m_leftfinger = -1;
				}
				
				if(nTouchIndex == m_rightfinger && m_activeKeys[(int)DPadKey.KEY_RIGHT])
				{
					m_joysticklocked = false;
					m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
					
					m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
					m_rightfinger = -1;
					
				}
				
				if(nTouchIndex == m_jumpfinger && m_activeKeys[(int)DPadKey.KEY_JUMP])
				{
					
					m_listener.OnPadRelease(DPadKey.KEY_JUMP);
						
						m_activeKeys[(int)DPadKey.KEY_JUMP] = false;
					m_jumpfinger = -1;
					
				}
				
				if(nTouchIndex == m_sodafinger && m_activeKeys[(int)DPadKey.KEY_SODA])
				{
					m_listener.OnPadRelease(DPadKey.KEY_SODA);
					m_activeKeys[(int)DPadKey.KEY_SODA] = false;
					m_sodafinger = -1;
				}
				
				if(nTouchIndex == m_bubblefinger && m_activeKeys[(int)DPadKey.KEY_BUBBLE])
				{
					m_listener.OnPadRelease(DPadKey.KEY_BUBBLE);
					m_activeKeys[(int)DPadKey.KEY_BUBBLE] = false;
					m_bubblefinger = -1;
				}
				
				Vector2 vp3 = Camera.main.ScreenToViewportPoint(realposition);
				
				// Fire is released only when the released touch is still over the fire button,
				// whichever finger it is.
				if(m_oHudLayer.GuessButton(vp3).Equals(DPadKey.KEY_FIRE) && m_activeKeys[(int)DPadKey.KEY_FIRE])
				{
					m_listener.OnPadRelease(DPadKey.KEY_FIRE);
						
						m_activeKeys[(int)DPadKey.KEY_FIRE] = false;
				}
				
				// The pad finger's release ends any swipe it started and frees the index.
				if (nTouchIndex == m_nPadFinger)
				{
					m_bPadActive = false;
					if (m_bSwipeActive)
					{
						m_bSwipeActive = false;
						m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
					}
					
					m_nPadFinger = -1;
				}

				
			}
			
	
		}				
	}
	
	
	/// <summary>
	/// Touch positions with x below 512 are the pad side; everything else is the button side.
	/// </summary>
	private bool IsValidDPadPosition(Vector2 oPosition)
	{
		if (oPosition.x < 512)
		{
			return true;
		}

		return false;		
	}

	/// <summary>
	/// The jump area is the complement of the pad area, so x of 512 and above.
	/// </summary>
	private bool IsValidJumpPosition(Vector2 oPosition)
	{
		return !IsValidDPadPosition(oPosition);
	}


	private bool IsValidFirePosition(Vector2 oPosition)
	{
		// Fire area is x of at least 768 and y of at least 576, both bounds included.
		if (oPosition.x >= 768 && oPosition.y >= 576)
		{
			return true;
		}


		return false;
	}

	private bool IsValidSodaExtraPosition(Vector2 oPosition)
	{
		// Soda area spans x 768 to 896 inclusive with y at most 192; x 896 also meets the gum
		// test.
		if (oPosition.x >= 768 && oPosition.x <= 896 && oPosition.y <= 192)
		{
			return true;
		}

		return false;
	}
	
	private bool IsValidGumExtraPosition(Vector2 oPosition)
	{
		// Gum area is x of at least 896 with y at most 192.
		if (oPosition.x >= 896 && oPosition.y <= 192)
		{
			return true;
		}
		
		
		return false;
	}

    /// <summary>
    /// Returns false for any position; callers treat true as a hit on the pause area.
    /// </summary>
    private bool IsValidPausePosition(Vector2 oPosition) {
			
       
       return false;

    }

    /// <summary>
    /// Returns false for any position; the classic touch-begin handler returns early only on true.
    /// </summary>
    private bool IsValidHorizonPosition(Vector2 oPosition)
    {
            return false;

    }
     
    /// <summary>
    /// Clears the first 12 entries of m_activeKeys without sending any release events; the array
    /// must hold at least 12 entries.
    /// </summary>
    public void Reset()
    {
            for(int idx = 0; idx < 12; idx++ )
            {
                    m_activeKeys[idx] = false;
            }

    }


	
}
