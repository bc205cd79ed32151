/*
 * Creates the on-screen touch controls for the current level and answers which control a touch
 * position falls on. Create builds one instance, stores it as the static singleton and runs Init,
 * which picks sprites from the controller type and the profile's classic-control flag: classic
 * virtual pads get a hidden joystick base and ball shown through setClassicVisible, others get
 * left and right arrows and a jump button at profile positions. Gum, soda and fire are always
 * built, at default positions in classic mode and profile positions otherwise. Init registers this
 * layer with a virtual pad controller, and Update re-applies button visibility every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudLayer : MonoBehaviour
{
	public Texture btnTexture_on;
	public Texture btnTexture_off;
	
	private UIDisplayObject m_oPadCenterSprite;
	
	private UIDisplayObject m_oPadBallSprite;
	
	public UIDisplayObject m_oPadRightSprite;
	public UIDisplayObject m_oPadLeftSprite;
	
	public UIDisplayObject m_oFireSprite;
	public UIDisplayObject m_oSodaSprite;
	public UIDisplayObject m_oGumSprite;
	public UIDisplayObject m_oHorizonSprite;
	public UIDisplayObject m_oJumpSprite;
	
	/// <summary>
	/// Holds only buttons placed from profile positions, never defaults or the classic joystick,
	/// and is what GuessButton searches.
	/// </summary>
	private Dictionary<DPadKey, Vector2> m_keypositions = new Dictionary<DPadKey, Vector2>();
	
	public static HudLayer Create()
	{
		GameObject go = new GameObject("HudLayer");
		s_oHudLayer = (HudLayer) go.AddComponent(typeof(HudLayer));
		s_oHudLayer.Init();
		return s_oHudLayer;
	}
	    
    public static HudLayer GetHudLayer()
    {
		return s_oHudLayer;
    }

#region ported from C++ code

    private enum HudStringIndex
    {
        TIME_STRING,
        BLUE_DIAMONDS_STRING,
        RED_DIAMONDS_STRING,
        LIFES_STRING,
        SCORE_STRING,
        MAX_ELEMENTS
    }
	
	// singleton pattern
	private static HudLayer s_oHudLayer = null;
	
	/// <summary>
	/// Does nothing when no layer exists; otherwise it replaces the layer and hands the new one to
	/// the current level. Destroy is deferred by Unity until the end of the frame, while Create
	/// points the singleton at the new instance straight away.
	/// </summary>
	public static void Reset()
	{
		if(s_oHudLayer!=null)
		{
			GameObject.Destroy(s_oHudLayer.gameObject);
			Game.GetGame().GetCurrentLevel().SetHudLayer(HudLayer.Create());
		}
	}
	
	public void Init()
	{
		btnTexture_on = Resources.Load("dpad/full_screen_down", typeof(Texture)) as Texture;
		btnTexture_off = Resources.Load("dpad/full_screen_up", typeof(Texture)) as Texture;
		
		// Exact type comparison, so only a controller whose runtime type is VirtualDpadController
		// itself qualifies, not a subclass.
		if(Game.GetGame().MyController.GetType().Equals(typeof(VirtualDpadController))) 
		{
			if(Game.GetGame().GetCurrentProfile().ClassicControlEnable()) 
			{
				m_oPadBallSprite = UIDisplayObject.Create("DPadBall", 0, 0, GfxManager.ZPOS_HUD, "dpad/Android_Joystick_Button_01", string.Empty);
				m_oPadBallSprite.SetUIVisible(false);
				m_oPadBallSprite.transform.parent = gameObject.transform;
				
				m_oPadCenterSprite = UIDisplayObject.Create("DPadCenter", 0, 0, GfxManager.ZPOS_HUD, "dpad/Android_Joystick_BG_01", string.Empty);
				m_oPadCenterSprite.SetUIVisible(false);
				m_oPadCenterSprite.transform.parent = gameObject.transform;
			} 
			else 
			{
				// The last argument scales with screen height relative to 1536, so a
				// 768-pixel-tall screen passes 0.5.
				m_oPadRightSprite = UIDisplayObject.Create("DPadRight", 0, 0, GfxManager.ZPOS_HUD, "dpad/DPAD_Right", string.Empty, Screen.height/1536.0f);
				m_oPadRightSprite.SetUIVisible(false);
				m_oPadRightSprite.SetRectSize(300, 300);
				m_oPadRightSprite.transform.parent = transform;
				m_oPadRightSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.RIGHT));
				m_keypositions.Add(DPadKey.KEY_RIGHT, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.RIGHT));
				// Each arrow is created hidden and shown only after it has been sized and placed.
				m_oPadRightSprite.SetUIVisible(true);
				
				m_oPadLeftSprite = UIDisplayObject.Create("DPadLeft", 0, 0, GfxManager.ZPOS_HUD, "dpad/DPAD_Left", string.Empty, Screen.height/1536.0f);
				m_oPadLeftSprite.SetUIVisible(false);
				m_oPadLeftSprite.SetRectSize(300, 300);
				m_oPadLeftSprite.transform.parent = transform;
				m_oPadLeftSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.LEFT));
				m_keypositions.Add(DPadKey.KEY_LEFT, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.LEFT));
				m_oPadLeftSprite.SetUIVisible(true);
			}
		}

		m_oGumSprite = UIDisplayObject.Create("DPadGum", 0, 0, GfxManager.ZPOS_HUD, "dpad/button_gum_android", string.Empty, Screen.height/1536.0f);
		m_oGumSprite.SetUIVisible(false);
		m_oGumSprite.SetRectSize(300, 300);
		m_oGumSprite.transform.parent = transform;
		m_oGumSprite.SetScale(1.25f);
		// In classic mode the button goes to its default position and is left out of
		// m_keypositions, so GuessButton can never return it.
		if(Game.GetGame().GetCurrentProfile().ClassicControlEnable()) 
		{
			m_oGumSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetDefaultPosition(VirtualButtons.GUM));
		}
		else 
		{
			m_oGumSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.GUM));
			m_keypositions.Add(DPadKey.KEY_BUBBLE, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.GUM));
		}
		
		m_oSodaSprite = UIDisplayObject.Create("DPadSoda", 0, 0, GfxManager.ZPOS_HUD, "dpad/button_soda_android", string.Empty, Screen.height/1536.0f);
		m_oSodaSprite.SetUIVisible(false);
		m_oSodaSprite.SetRectSize(300, 300);
		m_oSodaSprite.transform.parent = transform;
		m_oSodaSprite.SetScale(1.25f);
		m_oSodaSprite.SetAngle(315);
		if(Game.GetGame().GetCurrentProfile().ClassicControlEnable())
		{
			m_oSodaSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetDefaultPosition(VirtualButtons.SODA));
		}
		else 
		{
			m_oSodaSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.SODA));
			m_keypositions.Add(DPadKey.KEY_SODA, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.SODA));
		}
		
		m_oFireSprite = UIDisplayObject.Create("DPadFire", 0, 0, GfxManager.ZPOS_HUD, "dpad/button_fire_android", string.Empty, Screen.height/1536.0f);
		m_oFireSprite.SetUIVisible(false);
		m_oFireSprite.SetRectSize(420, 300);
		m_oFireSprite.transform.parent = transform;
		if(Game.GetGame().GetCurrentProfile().ClassicControlEnable()) 
		{
			m_oFireSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetDefaultPosition(VirtualButtons.FIRE));
		}
		else 
		{
			m_oFireSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.FIRE));
			m_keypositions.Add(DPadKey.KEY_FIRE, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.FIRE));
		}
		
		// The jump sprite is built only for a non-classic virtual pad; in every other case
		// m_oJumpSprite stays null.
		if(Game.GetGame().MyController.GetType().Equals(typeof(VirtualDpadController)) && !Game.GetGame().GetCurrentProfile().ClassicControlEnable()) 
		{
			m_oJumpSprite = UIDisplayObject.Create("DPadJump", 0, 0, GfxManager.ZPOS_HUD, "dpad/button_jump_android", string.Empty, Screen.height/1536.0f);
			m_oJumpSprite.SetRectSize(300, 300);
			m_oJumpSprite.SetUIVisible(true);
			m_oJumpSprite.transform.parent = transform;
			m_oJumpSprite.SetRealPosition(Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.JUMP));
			m_keypositions.Add(DPadKey.KEY_JUMP, Game.GetGame().GetCurrentProfile().GetPosition(VirtualButtons.JUMP));
		}
		
		if(Game.GetGame().MyController.GetType().Equals(typeof(VirtualDpadController))) 
		{
			VirtualDpadController dpad = Game.GetGame().MyController as VirtualDpadController;
			dpad.SetHudLayer(this);
		}
	}

	public void SetFireButtonVisible(bool bVisible)
	{
		m_oFireSprite.SetUIVisible(bVisible);
	}
	
	public void SetSodaButtonVisible(bool bVisible)
	{
		m_oSodaSprite.SetUIVisible(bVisible);
	}
	
	public void SetGumButtonVisible(bool bVisible)
	{
		m_oGumSprite.SetUIVisible(bVisible);
	}
	
	/// <summary>
	/// Each hit test checks only whether the sprite's stored rectangle contains the position,
	/// whether or not the sprite is visible; the sprite must have been created by Init.
	/// </summary>
	public bool isLeftPressed(Vector2 pos)
	{
		if(m_oPadLeftSprite.m_rect.Contains(pos))
			return true;
		return false;
	}
	
	public bool isRightPressed(Vector2 pos)
	{
        if (m_oPadRightSprite.m_rect.Contains(pos)) 
			return true;
		return false;
	}
	
	public bool isFirePressed(Vector2 pos)
	{
        if (m_oFireSprite.m_rect.Contains(pos)) 
			return true;
		return false;
	}

	public bool isJumpPressed(Vector2 pos)
	{
        if (m_oJumpSprite.m_rect.Contains(pos)) 
			return true;
        return false;
	}

	public bool isSodaPressed(Vector2 pos)
	{
        if (m_oSodaSprite.m_rect.Contains(pos)) 
			return true;
        return false;
	}

	public bool isGumPressed(Vector2 pos)
	{
        if (m_oGumSprite.m_rect.Contains(pos)) 
			return true;
        return false;
	}

	/// <summary>
	/// Returns the recorded button nearest the position within 0.2, or KEY_MAX if none is that
	/// close. With buttons at (0.1,0.1) and (0.3,0.1) and a touch at (0.25,0.1), the distances are
	/// 0.15 and 0.05, so the second wins; on an exact tie the first one enumerated is kept.
	/// </summary>
	public DPadKey GuessButton(Vector2 position)
	{
		float min = 10000f;
		DPadKey key = DPadKey.KEY_MAX;
		foreach(KeyValuePair<DPadKey, Vector2> pair in m_keypositions)
		{
			float d = Vector2.Distance(pair.Value, position);
			if(d < min && d < 0.2f) 
			{
				key = pair.Key;
				min = d;
			}
		}
		return key;
	}
	
	public void setClassicVisible(int scale, Vector2 startPos, float padDiff)
	{
		// Places both joystick sprites horizontally centred on scale and vertically at the negated
		// start y less half their height, with the ball shifted right by padDiff. Integer halves
		// apply: scale 200 and width 100 put the base at 150, and padDiff 30 puts a ball of that
		// width at 180.
		m_oPadCenterSprite.SetPosition(scale - m_oPadCenterSprite.m_nWidth / 2, (int) (- (startPos.y - m_oPadCenterSprite.m_nHeight / 2)));
		m_oPadCenterSprite.SetUIVisible(true);
		m_oPadBallSprite.SetPosition(scale - m_oPadBallSprite.m_nWidth / 2 + (int) padDiff, (int) (- (startPos.y - m_oPadBallSprite.m_nHeight / 2)));
		m_oPadBallSprite.SetUIVisible(true);
	}
	
	void Update()
	{
		// Gum and soda follow the game's key-visibility checks and fire follows the punk state,
		// re-applied every frame rather than only on change.
		if(Game.GetGame().IsKeyVisible(4))
		{
			SetGumButtonVisible(true);
		}
		else
		{
			SetGumButtonVisible(false);
		}
		if(Game.GetGame().IsKeyVisible(5))
		{
			SetSodaButtonVisible(true);
		}
		else
		{
			SetSodaButtonVisible(false);
		}
		if(Game.GetGame().GetGameProgress().IsPunk())
		{
			SetFireButtonVisible(true);
		}
		else
		{
			SetFireButtonVisible(false);
		}
		// The flag makes these calls happen only on a change: arrows hide when any joystick name
		// is reported and come back when none is.
		if(m_bArrowButtonsVisible && Input.GetJoystickNames().Length > 0)
		{
			HideArrowButtons();
		}
		if(!m_bArrowButtonsVisible && Input.GetJoystickNames().Length == 0)
		{
			ShowArrowButtons();
		}
	}
	
	private bool m_bArrowButtonsVisible = true;
	public void ShowArrowButtons()
	{
		m_bArrowButtonsVisible = true;
		// Only non-classic profiles have arrow and jump sprites to toggle; the flag is updated
		// either way.
		if(!Game.GetGame().GetCurrentProfile().ClassicControlEnable())
		{
			m_oJumpSprite.SetUIVisible(true);
			m_oPadLeftSprite.SetUIVisible(true);
			m_oPadRightSprite.SetUIVisible(true);
		}
	}
	
	public void HideArrowButtons()
	{
		m_bArrowButtonsVisible = false;
		if(!Game.GetGame().GetCurrentProfile().ClassicControlEnable())
		{
			m_oJumpSprite.SetUIVisible(false);
			m_oPadLeftSprite.SetUIVisible(false);
			m_oPadRightSprite.SetUIVisible(false);
		}
	}
	
	public void setClassicInvisible()
	{
		m_oPadCenterSprite.SetUIVisible(false);
		m_oPadBallSprite.SetUIVisible(false);
	}

}
#endregion
