/*
 * Keeps one player's settings, purchases, map positions, touch-button layout and controller
 * bindings in memory and moves them to and from PlayerPrefs. The constructor and Reset fill
 * defaults. Read loads stored values, pushes the touch and controller layouts into Controls and
 * ControlsLayout, may import a legacy profiles.sav file once, then lets GameProgress read its own
 * data. Write stores everything back and ends with GameProgress.Write. Controller bindings live in
 * three dictionaries keyed by DPadKey, where m_controltypes decides whether a key's binding comes
 * from the key-code map or the axis-name map, and the layout setters save the whole profile at
 * once.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Profile
{
    private struct Settings
    {
        /// <summary>
        /// Sound starts on; the language code is chosen by matching the system language's enum name
        /// against four languages, and any other language falls back to "en".
        /// </summary>
        public void Init()
        {
            soundEnabled = true;

            if (Application.systemLanguage.ToString() == "German") languageCode = "de";
            else if (Application.systemLanguage.ToString() == "Spanish") languageCode = "es";
            else if (Application.systemLanguage.ToString() == "French") languageCode = "fr";
            else if (Application.systemLanguage.ToString() == "Italian") languageCode = "it";
            else languageCode = "en";
        }

        public bool soundEnabled;
        public string languageCode;
    };

    /// <summary>
    /// Number of level packs Read loads; packs are keyed from 1, so with one pack only key 1
    /// exists.
    /// </summary>
    const int NUM_LEVEL_PACKS = 1;

    private GameProgress m_gameProgress;

    /// <summary>
    /// Settings is a struct held by value, so Init and field writes through m_settings change this
    /// stored copy in place.
    /// </summary>
    private Settings m_settings;
    
    private int m_purchasedPlayerPack1;
    private bool m_isBrirenix;
    private bool m_isHorizon;
    private bool m_isClassicControl;

    /// <summary>
    /// Once true, Read skips the legacy file import; it is persisted under DidRestoreOldProfile.
    /// </summary>
    private bool m_didrestoreoldprofile;

    public delegate void LevelPackBuyEvent();
    public static event LevelPackBuyEvent OnLevelBuy;

    private Vector2 m_savedMapPosition;
    private Vector2 m_savedMapPosition2;

    /// <summary>
    /// Level pack id to unlocked flag, empty until Read or UnlockLevelpack fills it.
    /// </summary>
    private Dictionary<int, bool> m_levelpacks;
    /// <summary>
    /// Touch button to position; ResetTouchControls and SetTouchControls replace the whole
    /// dictionary rather than editing it.
    /// </summary>
    private Dictionary<VirtualButtons, Vector2> m_touchcontrols;
	private Dictionary<DPadKey, KeyCode> m_controllerbuttons = new Dictionary<DPadKey, KeyCode>();
	private Dictionary<DPadKey, string> m_controlleraxis = new Dictionary<DPadKey, string>();
	/// <summary>
	/// Says for each DPadKey whether Write and Read use m_controllerbuttons (KEY) or
	/// m_controlleraxis (AXIS); every key in those two maps needs an entry here, or the indexer
	/// lookups in Write throw KeyNotFoundException.
	/// </summary>
	private Dictionary<DPadKey, ControlType> m_controltypes = new Dictionary<DPadKey, ControlType>();

    public bool PlayerWantsGameServices{ get; set; }

    /// <summary>
    /// Defaults start with the full version marked purchased and horizon on; ResetTouchControls
    /// also pushes the default touch layout to Controls.
    /// </summary>
    public Profile()
    {
        PlayerWantsGameServices = true;

        m_settings.Init();

        m_levelpacks = new Dictionary<int, bool>();
        m_purchasedfullversion = true;

        m_purchasedPlayerPack1 = 0;

        m_gameProgress = new GameProgress();
        m_gameProgress.Init();

        m_isBrirenix = false;
        m_isHorizon = true;
        m_isClassicControl = false;

        m_savedMapPosition = new Vector2(1, 3);
        m_savedMapPosition2 = new Vector2(2, 3);

        ResetTouchControls();

    }

    /// <summary>
    /// Restores settings, touch layout and both map positions to the constructor's values and
    /// resets game progress; purchases, level packs and controller bindings are left as they are.
    /// </summary>
    public void Reset()
    {
        m_settings.Init();

        ResetTouchControls();

        m_savedMapPosition.x = 1;
        m_savedMapPosition.y = 3;

        m_savedMapPosition2.x = 2;
        m_savedMapPosition2.y = 3;

        m_gameProgress.ResetProgress();
    }

    public GameProgress GetGameProgress()
    {
        return m_gameProgress;
    }

    public void SetGameProgress(GameProgress oProgress)
    {
        m_gameProgress = oProgress;
    }

    /// <summary>
    /// Stores each field under a fixed PlayerPrefs key, booleans as 1 or 0.
    /// </summary>
    public void Write()
    {
        PlayerPrefs.SetInt("GameServicesWanted", PlayerWantsGameServices ? 1 : 0);
    
        PlayerPrefs.SetInt("DidRestoreOldProfile", m_didrestoreoldprofile ? 1 : 0);
        PlayerPrefs.SetInt("Init", 1);
        PlayerPrefs.SetInt("PurchasedLvlPack1", m_purchasedPlayerPack1);
        PlayerPrefs.SetInt("classiccontrols",m_isClassicControl ? 1 : 0);
        // The world map's current position is saved here, not m_savedMapPosition, truncated by the
        // int cast: 3.7 is stored as 3.
        PlayerPrefs.SetInt("WorldX",(int)WorldMap.GetCurrentPosition().x);
        PlayerPrefs.SetInt("WorldY",(int)WorldMap.GetCurrentPosition().y);

        int intvalue = 0;
        if(m_isHorizon){intvalue=1;}
        PlayerPrefs.SetInt ("HorizonEnabled", intvalue);

        intvalue = 0;
        if(m_settings.soundEnabled){intvalue=1;}
        PlayerPrefs.SetInt ("SoundEnabled", intvalue);

		foreach(KeyValuePair<int,bool> l in m_levelpacks) 
		{
			PlayerPrefs.SetInt("LevelPack"+l.Key,l.Value?1:0);
		}

		foreach(KeyValuePair<VirtualButtons,Vector2> kv in m_touchcontrols) 
		{
			// Touch positions are saved as text with six decimals, which Read parses back.
			PlayerPrefs.SetString("ctrl_"+kv.Key.ToString(),kv.Value.ToString("F6"));
		}

		foreach(KeyValuePair<DPadKey,ControlType> kv in m_controltypes) 
		{
			PlayerPrefs.SetInt ("ctr_"+kv.Key.ToString(), (int)kv.Value);
		}

		// Only KEY-type bindings are saved from the key-code map, under the bare DPadKey name;
		// AXIS bindings save their axis string under that same name below, so a key's type decides
		// which value owns the slot.
		foreach(KeyValuePair<DPadKey,KeyCode> kv in m_controllerbuttons) 
		{
			if(m_controltypes[kv.Key]==ControlType.KEY)
			{
				PlayerPrefs.SetInt(kv.Key.ToString(),(int)kv.Value);
			}
		}

		foreach(KeyValuePair<DPadKey,string> kv in m_controlleraxis) 
		{
			if (m_controltypes[kv.Key] == ControlType.AXIS) {
				PlayerPrefs.SetString(kv.Key.ToString(), kv.Value);
			}
		} 

		// Game progress is written after all profile keys.
		m_gameProgress.Write();
    }
        
    /// <summary>
    /// Loads the profile from PlayerPrefs and applies parts of it to Controls, WorldMap and
    /// ControlsLayout as it goes. Level packs go in with Dictionary.Add, so calling Read twice on
    /// one instance throws on the duplicate key.
    /// </summary>
    public void Read()
    {
		m_didrestoreoldprofile = PlayerPrefs.GetInt("DidRestoreOldProfile", 0) == 1 ? true : false;
		PlayerWantsGameServices = PlayerPrefs.GetInt("GameServicesWanted",1) == 1 ? true : false;

        // A missing key reads as 1, so a fresh install starts with classic controls on, unlike the
        // constructor's false.
        m_isClassicControl = PlayerPrefs.GetInt ("classiccontrols",1) == 1 ? true:false;

        Controls.SetClassic(m_isClassicControl);

		for(int i=0;i<NUM_LEVEL_PACKS;i++)
		{
			bool enabled = false;
			enabled = PlayerPrefs.GetInt("LevelPack"+(i+1),0)==1;
			m_levelpacks.Add(i+1,enabled);
		}

		// Keys are copied first so the dictionary is not changed while being enumerated; only
		// buttons already in the layout are read, and an empty stored string keeps that button's
		// current position.
		List<VirtualButtons> keyslist = new List<VirtualButtons>();
		foreach(KeyValuePair<VirtualButtons,Vector2> kv in m_touchcontrols) 
		{
			keyslist.Add(kv.Key);
		}

		foreach(VirtualButtons cb in keyslist) 
		{
			if(!string.IsNullOrEmpty(PlayerPrefs.GetString("ctrl_"+cb.ToString(),string.Empty)))
			{
				m_touchcontrols[cb]= PlayerPrefs.GetString ("ctrl_" + cb.ToString()).ToVector2();
			}
		}

		Controls.SetControls(m_touchcontrols);

       
        // Missing WorldX/WorldY read as 0, so a fresh install puts the world map at (0, 0).
        Vector2 pos = new Vector2(PlayerPrefs.GetInt ("WorldX"),PlayerPrefs.GetInt ("WorldY"));
        WorldMap.SetCurrentPosition(pos);
        Debug.Log(pos);

        m_isHorizon = true;

        // GetInt without a default returns 0 for a missing key, so horizon ends up off unless 1
        // was stored.
        if(PlayerPrefs.GetInt ("HorizonEnabled") == 0) m_isHorizon = false;

		List<DPadKey> keyslist2 = new List<DPadKey>();

		bool isProfileEmpty = false;
      
		// Defaults are added only when no key bindings exist yet, so the loops below have keys to
		// read.
		if(m_controllerbuttons.Count<=0)
        {
        	SetDefaultInput();
        }

		foreach(KeyValuePair<DPadKey,KeyCode> kv in m_controllerbuttons) 
		{
			keyslist2.Add(kv.Key);
		}

		foreach(DPadKey kv in keyslist2) 
		{
			// A missing ctr_ key reads as 0, cast to ControlType.
			m_controltypes[kv] = (ControlType)PlayerPrefs.GetInt ("ctr_"+kv.ToString(), 0);
		}

		foreach(DPadKey kv in keyslist2) 
		{
			if(m_controltypes[kv]==ControlType.KEY)
			{
				// A stored code of 0 counts as unset and keeps the current binding; only a nonzero
				// code replaces it and sets the flag.
				if(PlayerPrefs.GetInt(kv.ToString(),0)!=0)
				{
					isProfileEmpty = true;

					m_controllerbuttons[kv]=(KeyCode)PlayerPrefs.GetInt(kv.ToString(),0);
				}
			}
			else if(m_controltypes[kv]==ControlType.AXIS)
			{
				if(PlayerPrefs.GetString(kv.ToString(),string.Empty)!=string.Empty)
				{
					m_controlleraxis[kv]=PlayerPrefs.GetString(kv.ToString());
				}
			}
		} 

		ControlsLayout.SetKeyLayout(m_controllerbuttons);
		ControlsLayout.SetAxisLayout(m_controlleraxis);

		// When no KEY-type binding had a nonzero stored code, all three maps are cleared and
		// rebuilt from defaults, replacing the layouts just sent to ControlsLayout.
		if(!isProfileEmpty)
		{
			ResetContollerButtons();
		}

        m_purchasedPlayerPack1 = 0;
        
        // Any stored value but 1 leaves the pack unpurchased; sound below works the same way, so a
        // missing key turns sound off.
        if(PlayerPrefs.GetInt("PurchasedLvlPack1")==1)
            m_purchasedPlayerPack1 = 1;

        m_settings.soundEnabled = false;

        if(PlayerPrefs.GetInt("SoundEnabled")==1)
            m_settings.soundEnabled = true;

       // The legacy import runs before GameProgress reads its own keys.
       if( !m_didrestoreoldprofile )
       {
            TryToRestoreOldPrefs();
        }

        m_gameProgress.Read();
    }

    public string GetName()
    {
        string res = string.Empty;

        return res;
    }

    public void SetSoundSettings(bool soundEnabled)
    {
        m_settings.soundEnabled = soundEnabled;
    }

    public void SetHorizonEnabled(bool horizonEnabled)
    {
        m_isHorizon = horizonEnabled;
    }

    public bool HorizonEnabled()
    {
		return true;
    }

    public bool SoundEnabled()
    {
        return m_settings.soundEnabled;
    }


    public void SetClassicControl(bool isEnable)
    {
        m_isClassicControl = isEnable;
    }

    public bool ClassicControlEnable()
    {
        return m_isClassicControl;
    }

    /// <summary>
    /// Returns false while no packs are loaded; after Read, an id outside 1..NUM_LEVEL_PACKS throws
    /// KeyNotFoundException.
    /// </summary>
    public bool IsLevelPackUnlocked(int levelpack)
    {
        if(m_levelpacks.Count==0){return false;}
        return m_levelpacks[levelpack];
    }

    /// <summary>
    /// Marks the pack unlocked, saves that one key at once without a full Write, and raises
    /// OnLevelBuy when it has subscribers.
    /// </summary>
    public void UnlockLevelpack(int levelpack)
    {
        m_levelpacks[levelpack] = true;

        PlayerPrefs.SetInt("LevelPack"+levelpack,1);

		if(OnLevelBuy!=null){OnLevelBuy();}
    }

    private bool m_purchasedfullversion;

    public bool FullVersion()
    {
        return m_purchasedfullversion;
    }

    public void BuyFullVersion()
    {
        m_purchasedfullversion = true;
        PlayerPrefs.SetInt("PurchasedFullVersion",1);
    }
    
     public void SetLanguage(string language)
	{
        m_settings.languageCode  = language;
	}

	public string GetLanguage()
	{
		return m_settings.languageCode;
	}

    public bool GetPlayerPack()
    {
        // Either a purchase or the m_isBrirenix flag grants the pack.
        if (  m_purchasedPlayerPack1 == 1 || m_isBrirenix)
            return true;
        return false;
    }

    public bool GetBrirenix()
    {
        return m_isBrirenix;
    }

    public void SetPlayerPack(bool playerpack)
    {
        m_purchasedPlayerPack1 = 1;
    }

    public uint GetUnlockedAchievementsNumber()
    {
        return m_gameProgress.GetAchievementsManager().GetUnlockedAchievementCount();
    }

    public Vector2 GetSavedMapPosition()
    {
        return m_savedMapPosition;
    }

    public Vector2 GetSavedMapPosition2()
    {
        return m_savedMapPosition2;
    }

    public void SaveMapPosition(int x, int y)
    {
        m_savedMapPosition.x = x;
        m_savedMapPosition.y = y;
    }

    public void SaveMapPosition2(int x, int y)
    {
        m_savedMapPosition2.x = x;
        m_savedMapPosition2.y = y;
    }

	public bool GetLevelPackStatus(int packIndex)
	{
		//dummy
		return true;
	}

	/// <summary>
	/// Builds a new dictionary instead of clearing, so one earlier passed in through
	/// SetTouchControls is not changed; these values match GetDefaultPosition and must be kept in
	/// step with it.
	/// </summary>
	public void ResetTouchControls()
	{
		m_touchcontrols = new Dictionary<VirtualButtons, Vector2>();

		m_touchcontrols[VirtualButtons.FIRE] = new Vector2(0.8442f,0.277f);
		m_touchcontrols[VirtualButtons.SODA] = new Vector2(0.6842f,0.691f);
		m_touchcontrols[VirtualButtons.GUM] = new Vector2(0.8842f,0.691f);
		m_touchcontrols[VirtualButtons.JUMP] = new  Vector2(0.8083f,0.052f);
		m_touchcontrols[VirtualButtons.LEFT] = new Vector2(0.0917f,0.056f);
		m_touchcontrols[VirtualButtons.RIGHT] = new Vector2(0.25834f,0.056f);

		Controls.SetControls(m_touchcontrols);

	}

	/// <summary>
	/// Default position for one button; any other value gives Vector2.zero.
	/// </summary>
	public Vector2 GetDefaultPosition(VirtualButtons identifier)
	{
		switch(identifier)
		{
			case VirtualButtons.FIRE: return new Vector2(0.8442f,0.277f);
			case VirtualButtons.SODA: return new Vector2(0.6842f,0.691f);
			case VirtualButtons.GUM: return new Vector2(0.8842f,0.691f);
			case VirtualButtons.JUMP: return new Vector2(0.8083f,0.052f);
			case VirtualButtons.LEFT: return new Vector2(0.0917f,0.056f);
            case VirtualButtons.RIGHT: return new Vector2(0.25834f, 0.056f);
			default: return Vector2.zero;
		}
	}

	/// <summary>
	/// Stored position with 0.05 added to y: FIRE at its default gives (0.8442, 0.327). Throws if
	/// the button has no entry.
	/// </summary>
	public Vector2 GetPosition(VirtualButtons identifier)
	{
		return new Vector2(m_touchcontrols[identifier].x,m_touchcontrols[identifier].y+0.05f);
	}

	/// <summary>
	/// Sends the stored layout back to Controls without saving anything.
	/// </summary>
	public void DiscardTouchControls()
	{
		Controls.SetControls(m_touchcontrols);
	}

	//We receive data controls here
	public void SetTouchControls(Dictionary<VirtualButtons, Vector2> dic)
	{
		// Keeps the caller's dictionary itself, so later edits by the caller reach the profile;
		// the whole profile is written before Controls gets the new layout.
		m_touchcontrols = dic;
		Write();
		Controls.SetControls(dic);
	}

	public void SetControlType(DPadKey k,ControlType t)
	{
		m_controltypes[k]=t;
	}
	//We receive data controls here
	public void SetControllerButtons(Dictionary<DPadKey, KeyCode> dic)
	{
		// Keeps the caller's dictionary and writes the whole profile; Write looks up each key's
		// type in m_controltypes, so new keys need their type set first through SetControlType.
		m_controllerbuttons = dic;

		Write();
	}

	public void SetControllerAxis(Dictionary<DPadKey, string> dic)
	{
		m_controlleraxis = dic;

		Write();
	}

	public Dictionary<DPadKey,string> GetControllerAxis()
	{
		return m_controlleraxis;
	}

	public Dictionary<DPadKey,KeyCode>  GetControllerButtons()
	{
		return m_controllerbuttons;
	}

	/// <summary>
	/// Clears all three binding maps, turns off Game.CustomInput, rebuilds the defaults, logs each
	/// default key code and sends both layouts to ControlsLayout.
	/// </summary>
	public void ResetContollerButtons()
	{
		 m_controllerbuttons.Clear();
		 m_controlleraxis.Clear();
		 m_controltypes.Clear();

		Game.CustomInput=false;
		SetDefaultInput();

        foreach (KeyValuePair<DPadKey, KeyCode> entrada in m_controllerbuttons)
        {
            Debug.Log(entrada.Value.ToString());
        }

		ControlsLayout.SetKeyLayout(m_controllerbuttons);
		ControlsLayout.SetAxisLayout(m_controlleraxis);
	}

	/// <summary>
	/// Adds defaults with Dictionary.Add, so the maps must not already hold these keys. If the
	/// first joystick name contains either matched substring, left and right share one axis and
	/// look down and up share another, with pause on Return; otherwise all nine keys are joystick
	/// buttons.
	/// </summary>
	void SetDefaultInput()
	{
		string[] japelosJous = Input.GetJoystickNames();
		if (japelosJous.Length > 0 && (japelosJous[0].Contains("NVIDIA")||japelosJous[0].Contains("F710")))
		{
			m_controllerbuttons.Add(DPadKey.KEY_BUBBLE,KeyCode.JoystickButton1);
			m_controltypes.Add(DPadKey.KEY_BUBBLE,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_FIRE,KeyCode.JoystickButton2);
			m_controltypes.Add(DPadKey.KEY_FIRE,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_JUMP,KeyCode.JoystickButton0);
			m_controltypes.Add(DPadKey.KEY_JUMP,ControlType.KEY);

			m_controlleraxis.Add(DPadKey.KEY_LEFT,"Joy1 Axis 5");
			m_controltypes.Add(DPadKey.KEY_LEFT,ControlType.AXIS);

			m_controlleraxis.Add(DPadKey.KEY_RIGHT,"Joy1 Axis 5");
			m_controltypes.Add(DPadKey.KEY_RIGHT,ControlType.AXIS);

			m_controllerbuttons.Add(DPadKey.KEY_SODA,KeyCode.JoystickButton3);
			m_controltypes.Add(DPadKey.KEY_SODA,ControlType.KEY);
			
			m_controlleraxis.Add(DPadKey.KEY_LOOKDOWN,"Joy1 Axis 6");
			m_controltypes.Add(DPadKey.KEY_LOOKDOWN,ControlType.AXIS);

			m_controlleraxis.Add(DPadKey.KEY_LOOKUP,"Joy1 Axis 6");
			m_controltypes.Add(DPadKey.KEY_LOOKUP,ControlType.AXIS);

			m_controllerbuttons.Add(DPadKey.KEY_PAUSE,KeyCode.Return);
			m_controltypes.Add(DPadKey.KEY_PAUSE,ControlType.KEY);

		}
		else
		{
			m_controllerbuttons.Add(DPadKey.KEY_BUBBLE,KeyCode.JoystickButton13);
			m_controltypes.Add(DPadKey.KEY_BUBBLE,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_FIRE,KeyCode.JoystickButton15);
			m_controltypes.Add(DPadKey.KEY_FIRE,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_JUMP,KeyCode.JoystickButton14);
			m_controltypes.Add(DPadKey.KEY_JUMP,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_LEFT,KeyCode.JoystickButton7);
			m_controltypes.Add(DPadKey.KEY_LEFT,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_RIGHT,KeyCode.JoystickButton5);
			m_controltypes.Add(DPadKey.KEY_RIGHT,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_SODA,KeyCode.JoystickButton12);
			m_controltypes.Add(DPadKey.KEY_SODA,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_LOOKDOWN,KeyCode.JoystickButton6);
			m_controltypes.Add(DPadKey.KEY_LOOKDOWN,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_LOOKUP,KeyCode.JoystickButton4);
			m_controltypes.Add(DPadKey.KEY_LOOKUP,ControlType.KEY);

			m_controllerbuttons.Add(DPadKey.KEY_PAUSE,KeyCode.JoystickButton0);
			m_controltypes.Add(DPadKey.KEY_PAUSE,ControlType.KEY);
			
		}
	}

    /// <summary>
    /// Imports a legacy space-separated save file from persistentDataPath. The flag is set first,
    /// so the next Write persists it even when the import fails, and the import is not tried again.
    /// Any exception, such as a missing file, a bad number or too few fields, is caught and logged,
    /// and values set before it stay set.
    /// </summary>
    private void TryToRestoreOldPrefs()
    {
        m_didrestoreoldprofile = true;

        string pathShort = Application.persistentDataPath + "/profiles.sav";

        try
        {
            string fileContent;
            using (StreamReader sr = new StreamReader(pathShort, true))
            {
                fileContent = sr.ReadToEnd();
            }

			// Text between GAME_PROGRESS and ACHIEVEMENTS is split on spaces; fields 3 to 6 feed
			// lives, a 1/0 flag for SetPunk, the blue diamond count and the score.
			string game_progress = Extensions.Between(fileContent,"GAME_PROGRESS","ACHIEVEMENTS",true);

			string[] game_progress_data = game_progress.Split(' ');

			// The game's own GameProgress is reset before loading, so earlier values don't mix
			// with imported ones.
			Game.GetGame().GetGameProgress().ResetProgress();

			Game.GetGame().GetGameProgress().SetLives(Convert.ToInt32(game_progress_data[3]));
			Game.GetGame().GetGameProgress().SetPunk(Convert.ToInt32(game_progress_data[4])==1?true:false);
			Game.GetGame().GetGameProgress().SetBlueDiamondsCount(Convert.ToUInt32(game_progress_data[5]));
			Game.GetGame().GetGameProgress().SetScore(Convert.ToInt32(game_progress_data[6]));


			string level_progress = Extensions.Between(fileContent,"LEVEL_PROGRESS","RETRO_LEVELS",true);

			string[] level_progress_data = level_progress.Split(' ');


			string levelname = string.Empty;

			//Hack to read properly old convertion table
			for(int i =1; i<level_progress_data.Length;i++)
			{
				// Entries from index 1 alternate name and status: for fields [x, a, 2, b, 1], i=1
				// sets name a, i=2 stores status 2 for a, i=3 sets b and i=4 stores 1 for b. A
				// trailing name with no status is not stored.
				if(i%2==0)
				{
					 GameProgress.LevelStatus status = (GameProgress.LevelStatus)Convert.ToInt32(level_progress_data[i]);
					 Game.GetGame().GetGameProgress().SetConvertedLevelStatus(levelname,status);
				}
				else
				{
					levelname =  level_progress_data[i];
				}
			}

			// Saves the imported data together with the set flag.
			Write();

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
