/*
 * Drives screen transitions for the menu interface. SetScreen records a target screen and starts a
 * fade-out. Each frame, Update turns elapsed time into milliseconds and calls UpdateTimed, which
 * advances the fade, lets UpdateScreenChanges swap screens once no fade is running, then updates
 * the current screen. A swap releases the old screen, adjusts music and sound, runs the cross-fade
 * callback, does per-screen setup and starts a fade-in. The end callback fires when that fade-in
 * finishes. Touches are rescaled to the 1024-wide layout and reach the screen only while no fade
 * runs. Init must run first.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Invoked during a screen switch, after the old screen is released and before the new screen's
/// setup runs.
/// </summary>
public delegate void ONCROSSFADE();
/// <summary>
/// Invoked when the fade-in that follows a screen switch finishes.
/// </summary>
public delegate void ONCROSSFADEEND();

public class UserInterface : MonoBehaviour
{
    //----------------------------------------------------------------------------------------------------
    // Constants... ---------------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public static int TARGET_SCREEN_WIDTH = 1024;
    public static int TARGET_SCREEN_HEIGHT = 768;
    /// <summary>
    /// Kept equal to TARGET_SCREEN_WIDTH / TARGET_SCREEN_HEIGHT; GetPixelScreenWidth compares the
    /// device aspect ratio against it.
    /// </summary>
    public static float ASPECT_RATIO = 1024.0f / 768.0f;



    //----------------------------------------------------------------------------------------------------
    // Private Constants... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Public Enumerators... ------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public enum eScreens
    {
        /// <summary>
        /// Serves as the "nothing pending" marker for m_nextScreenId and as the starting current
        /// screen, which is why SetScreen skips the fade-out while it is current.
        /// </summary>
        SCREEN_NONE,
        SCREEN_NO_INTERFACE,
        SCREEN_MAINMENU,
        SCREEN_LOADING,
        SCREEN_OPTIONS,
        SCREEN_HELP,
        SCREEN_CREDITS,
        SCREEN_STARTUP,
        SCREEN_GAME_OVER,
        SCREEN_LEVEL_START,
        SCREEN_LEVEL_SUMMARY,
        SCREEN_PAUSE,
        SCREEN_STORE,
        SCREEN_PROFILE,
        SCREEN_PLAY,
        SCREEN_PLAY_RETRO,
        SCREEN_UPGRADE,
        SCREEN_OPENFEINT_APPROVAL,
		SCREEN_INAPP
    };

    public enum eFadeState
    {
        /// <summary>
        /// Only in this state are touches forwarded and a pending screen change applied.
        /// </summary>
        FADE_NONE,
        FADE_IN,
        FADE_OUT
    };

    //----------------------------------------------------------------------------------------------------
    // Private Enumerators... -----------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Public Structures... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Structures... ------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Public Static Functions... -------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public static UserInterface Create()
    {
        // The name must stay "UserInterface" because GetGui looks the object up by it; Init is not
        // called here, so the caller must call it.
        GameObject inputObject = new GameObject("UserInterface");
        UserInterface userInterface = (UserInterface)inputObject.AddComponent(typeof(UserInterface));
        return userInterface;
    }

    //----------------------------------------------------------------------------------------------------
    // Private Static Functions... ------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Private Variables... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    // Current screen info.
    private eScreens m_screenId;
    /// <summary>
    /// Target of a requested change; SCREEN_NONE means no change is pending.
    /// </summary>
    private eScreens m_nextScreenId;
    /// <summary>
    /// Screen shown before the current one; HasVolumeFadeIn reads it to decide whether the main
    /// menu fades its volume in.
    /// </summary>
    private eScreens m_prevScreenId;
	
		// current screen.
    private UIScreen m_screen;

    // Cross fading info.
    private eFadeState m_fadeState;
    /// <summary>
    /// Reset to 0 by every SetFadeState and divided by m_fadeDuration to give m_fadeDiff.
    /// </summary>
    private int m_fadeTimer;
    private uint m_fadeDuration;
    /// <summary>
    /// Fade progress, capped at 1 by UpdateFade; a fade ends on the first UpdateFade call that
    /// finds it at or above 1.
    /// </summary>
    private float m_fadeDiff;
    private float m_fadeAlpha;
    private Sprite m_oFadeSprite;

    private ONCROSSFADE m_onCrossFade;
    /// <summary>
    /// Stored by SetScreen, so each SetScreen call replaces both callbacks, including with null.
    /// </summary>
    private ONCROSSFADEEND m_onCrossFadeEnd;
	
		/// <summary>
		/// Static, so it is shared by every instance and readable without an instance; Init sets
		/// it.
		/// </summary>
		static private string s_languagePrefix;

    /// <summary>
    /// Scales the music and sound volumes set during a fade; Init sets it to 1.
    /// </summary>
    private float m_masterVolume;	
	private MenuManager m_menu;
	
    //----------------------------------------------------------------------------------------------------
    // Public Functions... --------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public void Init()
    {
        // Track current and next screens for manipulating screen changes.
        m_screenId = eScreens.SCREEN_NONE;
        m_prevScreenId = eScreens.SCREEN_NONE;
        m_nextScreenId = eScreens.SCREEN_NONE;

        // No cross fading to start off with.
        m_fadeState = eFadeState.FADE_NONE;
		// GameObject.Find returns null when no object named Menu exists, and the GetComponent call
		// then throws.
		m_menu = GameObject.Find("Menu").GetComponent<MenuManager>();
		
        m_fadeTimer = 0;
		
        m_fadeAlpha = 0.0F;
        m_fadeDiff = 0.0F;
        m_fadeDuration = 0;
        m_onCrossFade = null;
        m_onCrossFadeEnd = null;
        m_masterVolume = 1.0f;
		
	// With this prefix, ResourcesPathPrefix returns "de_".
	SetLanguagePrefix("de");
    }

	// Receives and converts incoming touch events into screen resolution independent coordinates.
	public void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
	{
		// Convert incoming positions to scale dependant positions.
		int width = GetPixelScreenWidth();
		// Example: on a 1136x640 screen the width is 1363, so widthScale is about 1.331 and xDiff
		// is (1363 - 1024) / 2 = 169 after integer division; a touch at x = 100 becomes about
		// -35.9. On a 1024x768 screen the scale is 1, the offset 0 and x is unchanged. Only x is
		// rescaled.
		float widthScale = (float)width / UserInterface.TARGET_SCREEN_WIDTH;
		
		int xDiff = (int)((width - UserInterface.TARGET_SCREEN_WIDTH) / 2);
		position.x = (position.x * widthScale) - xDiff;
		lastPosition.x = (lastPosition.x * widthScale) - xDiff;
		
		// Pass to the active screen if we have one and are not currently fading.
		if (m_screen != null && GetFadeState() == eFadeState.FADE_NONE)
		{
			m_screen.IncomingTouchEvent(touchEvent, position, lastPosition);
		}
	}
	
    public void SetScreen(eScreens screenId)
    {
        // Shorthand for a switch with no callbacks that still fades out the current screen.
        SetScreen(screenId, null, null, false);
    }

    public void SetScreen(eScreens screenId, ONCROSSFADE onCrossFade, ONCROSSFADEEND onCrossFadeEnd)
    {
        SetScreen(screenId, onCrossFade, onCrossFadeEnd, false);
    }
	
    public void SetScreen(eScreens screenId, ONCROSSFADE onCrossFade, ONCROSSFADEEND onCrossFadeEnd, bool skipFadeOut)
    {
        // A second call before the switch happens replaces the target.
        m_nextScreenId = screenId;

        if (skipFadeOut == true)
        {
            // Setting progress to 1.0 right after SetFadeState makes the next UpdateFade treat the
            // fade-out as already finished, so the switch comes on the next update without a
            // visible fade.
            SetFadeState(eFadeState.FADE_OUT);
            m_fadeDiff = 1.0f;
            m_fadeAlpha = 1.0f;
        }
        else
        {
            // With no current screen there is nothing to fade out; the state stays as it is, and
            // when that is FADE_NONE the next UpdateScreenChanges switches at once.
            if (m_screenId != eScreens.SCREEN_NONE)
            {
                SetFadeState(eFadeState.FADE_OUT);
            }
        }

        m_onCrossFade = onCrossFade;
        m_onCrossFadeEnd = onCrossFadeEnd;
    }

    /// <summary>
    /// Every fade restarts from a zero timer with a 500 ms duration; a fade-in starts with alpha 1
    /// and a fade-out with alpha 0, and UpdateFade overwrites alpha on its next step.
    /// </summary>
    private void SetFadeState(eFadeState fadeState)
    {
        m_fadeState = fadeState;
        m_fadeTimer = 0;
        m_fadeDuration = 500;
        m_fadeDiff = 0.0f;

        if (fadeState == eFadeState.FADE_IN)
        {
            m_fadeAlpha = 1.0f;
        }
        else
        {
            m_fadeAlpha = 0.0f;
        }
    }

    //Perform screen change if all UI elements are ready for it
    public void UpdateScreenChanges()
    {
        // Runs only once a fade-out has finished or none was started, so the old screen stays up
        // for its whole fade.
        if (m_nextScreenId != eScreens.SCREEN_NONE && m_fadeState == eFadeState.FADE_NONE)
        {
            // After this release, the per-case ReleaseScreen calls below find m_screen null and do
            // nothing.
            ReleaseScreen();

            // HasVolumeFadeOut still reads the pending target here because m_nextScreenId is
            // cleared only after the switch; restoring default volumes undoes the zero volume set
            // when that fade-out ended.
            if (HasVolumeFadeOut() == true)
            {
                Managers.AudioPlayer.StopTrack();
                Managers.AudioPlayer.SetMusicDefaultVolume();
                Managers.AudioPlayer.SetSFXDefaultVolume();
            }

            // Mark cross fade if specified.
            if (m_onCrossFade != null)
            {
                m_onCrossFade();
            }

            // Switch to next screen.
            switch (m_nextScreenId)
            {
	            // Leaves no active screen, so touches and UpdateTimed calls are not forwarded
	            // until another switch.
	            case eScreens.SCREEN_NO_INTERFACE:
	            {
	                break;
	            }

	            case eScreens.SCREEN_MAINMENU:
	            {
					// Starts the menu music only when it is not already streaming, so moving
					// between menu screens keeps the track playing.
					if(Managers.AudioPlayer.GetStreamedName() != "music_menu")
					{
						Managers.AudioPlayer.PlayTrack("music_menu");
					}

		            ReleaseScreen();
					m_menu.GoToMain();
	                break;
	            }
				case eScreens.SCREEN_INAPP:
	            {
					
		            ReleaseScreen();
		            m_screen = InappScreen.Create();
					m_screen.transform.parent = this.transform;
					m_screen.Init();
					
	                break;
	            }

	            case eScreens.SCREEN_LOADING:
	            {
					// LoadingAnimationCompleted later checks the LoadingScreen animation flag
					// while this screen is current.
					Managers.AudioPlayer.StopTrack();
					
	                ReleaseScreen();
					
					LoadingScreen.Show();
						
	                break;
	            }

	            case eScreens.SCREEN_OPTIONS:
				{
					ReleaseScreen();
					
					if(Managers.AudioPlayer.GetStreamedName() != "music_menu")
					{
						Managers.AudioPlayer.PlayTrack("music_menu");
					}					
					
					m_menu.ChangeToOptions();
	                break;
	            }
				
				case eScreens.SCREEN_HELP:
				{
		            ReleaseScreen();
		            m_screen = HelpScreen.Create();
					
					m_screen.transform.parent = this.transform;
					m_screen.Init();
					
	                break;
	            }

				case eScreens.SCREEN_CREDITS:
				{		             
		            ReleaseScreen();
		            m_screen = CreditsScreen.Create();
					
					m_screen.transform.parent = this.transform;
					m_screen.Init();

	                break;
	            }

	            case eScreens.SCREEN_STARTUP:
	            {
		            ReleaseScreen();
		            m_screen = StartupScreen.Create();
					
					m_screen.transform.parent = this.transform;
					m_screen.Init();

	                break;
	            }

	            case eScreens.SCREEN_GAME_OVER:
	            {
					Managers.AudioPlayer.PlayTrack("music_22", false);
					
					// Sets the game-over flag in the achievements manager on every entry to this
					// screen.
					Game.GetGame().GetGameProgress().GetAchievementsManager().SetHasBeenGameOver(true);
		            ReleaseScreen();
					
	                break;
	            }

	            case eScreens.SCREEN_LEVEL_START:
	            {
		            ReleaseScreen();
	                break;
	            }

	            case eScreens.SCREEN_LEVEL_SUMMARY:
	            {
					Managers.AudioPlayer.PlayTrack("music_23", false);
					
		            ReleaseScreen();
	                break;
	            }

	            case eScreens.SCREEN_PAUSE:
	            {
		            ReleaseScreen();
	                break;
	            }
	
	            case eScreens.SCREEN_STORE:
	            {
	                // Like the no-interface case, this leaves m_screen as released above.
	                break;
	            }
				
	            case eScreens.SCREEN_PROFILE:
	            {
		            ReleaseScreen();
		            m_screen = ProfileScreen.Create();
					
					m_screen.transform.parent = this.transform;
					m_screen.Init();
	                break;
	            }
	            case eScreens.SCREEN_PLAY:
	            {
					ReleaseScreen();
					m_menu.GoToPlay();
	                break;
	            }
	            case eScreens.SCREEN_PLAY_RETRO:
	            {

					if(Managers.AudioPlayer.GetStreamedName() != "music_menu")
					{
						Managers.AudioPlayer.PlayTrack("music_menu");
					}
		            ReleaseScreen();
					m_screen.transform.parent = this.transform;
					m_screen.Init();
	                break;
	            }
            }

            // Save screens used for transition purposes.
            m_prevScreenId = m_screenId;
            m_screenId = m_nextScreenId;
            m_nextScreenId = eScreens.SCREEN_NONE;

            // Starting the fade-in keeps this method from switching again until the fade ends,
            // since it requires FADE_NONE.
            SetFadeState(eFadeState.FADE_IN);
        }
    }

    public void Update()
    {
        // Example: deltaTime 0.0333 becomes 33 ms; the fractional part is truncated.
        int delta_ms = (int)(Time.deltaTime * 1000.0f);
        UpdateTimed(delta_ms);
    }

    /// <summary>
    /// The fade is advanced before screen changes, so a fade-out that finishes in this call
    /// switches screens in the same call; the screen's second argument is true only when no fade
    /// runs.
    /// </summary>
    public void UpdateTimed(int delta)
    {
        // Update current fade state.
        if (m_fadeState != eFadeState.FADE_NONE)
        {
            UpdateFade(delta);
        }

        // Update any screen changes.
        UpdateScreenChanges();

        // Update screen.
        if (m_screen != null)
        {
            m_screen.UpdateTimed(delta, m_fadeState == eFadeState.FADE_NONE ? true : false);
        }
    }

    /// <summary>
    /// Trace: after SetFadeState each step adds 16 to the timer, giving 16 / 500 = 0.032 per step;
    /// the 32nd step reaches 1.024, which is capped to 1, and the next call finds 1 and ends the
    /// fade. So a fade lasts 33 calls.
    /// </summary>
    public void UpdateFade(int delta)
    {
        if (m_fadeDiff >= 1.0f)
        {
            if (m_fadeState == eFadeState.FADE_IN)
            {
                m_fadeState = eFadeState.FADE_NONE;

                // Default volumes come back only where a volume fade-in applied, and the end
                // callback runs after the state is already FADE_NONE.
                if (HasVolumeFadeIn() == true)
                {
                    Managers.AudioPlayer.SetMusicDefaultVolume();
                    Managers.AudioPlayer.SetSFXDefaultVolume();
                }
                if (m_onCrossFadeEnd != null)
                {
                    m_onCrossFadeEnd();
                }
            }
            else
            {
                m_fadeState = eFadeState.FADE_NONE;

                // UpdateScreenChanges undoes this muting, using the same HasVolumeFadeOut check.
                if (HasVolumeFadeOut() == true)
                {
                    Managers.AudioPlayer.SetMusicVolume(0);
                    Managers.AudioPlayer.SetSFXVolume(0);
                }
            }
            return;
        }

        // Advance the fade timer by a fixed step (ms).
        m_fadeTimer += 16;

        // diff = timer / duration

        m_fadeDiff = (float)m_fadeTimer / (float)m_fadeDuration;

        // Keeps the computed value below 1 and caps it at 1 otherwise, so progress never
        // exceeds 1.
        if (m_fadeDiff < 1.0f)
        {
            m_fadeDiff = (float)m_fadeTimer / (float)m_fadeDuration;
        }
        else
        {
            m_fadeDiff = 1.0f;
        }

        switch (m_fadeState)
        {
            case eFadeState.FADE_IN:
                {
                    // Fade-in moves alpha down from 1 toward 0 and fade-out moves it up from 0
                    // toward 1, both driven by the same capped progress.
                    m_fadeAlpha = 1.0f - m_fadeDiff;
                    break;
                }
            case eFadeState.FADE_OUT:
                {
                    m_fadeAlpha = m_fadeDiff;
                    break;
                }
        }

        // Fade-out gives (1 - progress) * master, falling as progress rises; fade-in gives
        // progress * master, rising. Example with master 1 and progress 0.4: fade-out 0.6,
        // fade-in 0.4. The music and sound volumes scale it by the saved choice.
        float sfxVolume = (1.0f - m_fadeAlpha) * m_masterVolume;

        switch (m_fadeState)
        {
            case eFadeState.FADE_IN:
                {
                    if (HasVolumeFadeIn() == true)
                    {
                        Managers.AudioPlayer.SetMusicVolume(sfxVolume * Managers.AudioPlayer.GetMusicVolume());
                        Managers.AudioPlayer.SetSFXVolume(sfxVolume * Managers.AudioPlayer.GetSFXVolume());
                    }
                }
                break;

            case eFadeState.FADE_OUT:
                {
                    if (HasVolumeFadeOut() == true)
                    {
                        Managers.AudioPlayer.SetMusicVolume(sfxVolume * Managers.AudioPlayer.GetMusicVolume());
                        Managers.AudioPlayer.SetSFXVolume(sfxVolume * Managers.AudioPlayer.GetSFXVolume());
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Calling this with no screen does nothing; Release runs before the reference is dropped.
    /// </summary>
    public void ReleaseScreen()
    {
        if (m_screen != null)
        {
            m_screen.Release();
            m_screen = null;
        }
    }

    public static void SetLanguagePrefix(string languagePrefix)
    {
        s_languagePrefix = languagePrefix;
    }

    public static string GetLanguagePrefix()
    {
        return s_languagePrefix;
    }

    public static string ResourcesPathPrefix()
    {
        return (s_languagePrefix + "_");
    }

    //----------------------------------------------------------------------------------------------------
    // Private Functions... -------------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    //----------------------------------------------------------------------------------------------------
    // Get / Set Functions... -----------------------------------------------------------------------------
    //----------------------------------------------------------------------------------------------------

    public static UserInterface GetGui()
    {
        // Relies on the name Create gives the object; if no such object exists, Find returns null
        // and GetComponent throws.
        return (UserInterface)GameObject.Find("UserInterface").GetComponent("UserInterface");
    }

    public eFadeState GetFadeState()
    {
        return m_fadeState;
    }

    public bool LoadingAnimationCompleted()
    {
        // True only while the loading screen is current and its animation has finished; on any
        // other screen it is false even when the flag is set.
        if (m_screenId == eScreens.SCREEN_LOADING && LoadingScreen.AnimationComplete == true)
        {
            return true;
        }
        return false;
    }

    public eScreens GetCurrentScreenId()
    {
        return m_screenId;
    }
	
	public static int GetScaledXPos(int nX)
	{
		// Applies the same offset and scale as IncomingTouchEvent to an integer x. Example: at
		// width 1363, nX = 512 gives -169 + 681.5 = 512.5, truncated to 512.
		int w =  GetPixelScreenWidth();
		float widthScale = (float)w / UserInterface.TARGET_SCREEN_WIDTH;
		int xPos = (int)(-((w - UserInterface.TARGET_SCREEN_WIDTH) / 2) + (nX * widthScale));
		return xPos;
	}
	
	/// <summary>
	/// Returns a width in layout units, not device pixels: the device aspect ratio divided by
	/// 1024/768, times 1024. Example: for 1136x640, 640 * 1.3333 = 853.3, 1136 / 853.3 = 1.331,
	/// times 1024 truncates to 1363; any 4:3 screen gives 1024.
	/// </summary>
	public static int GetPixelScreenWidth()
	{
		int pw = Screen.width;
		int ph = Screen.height;
		
		float hint = ph * UserInterface.ASPECT_RATIO;
		hint = pw / hint;
		
		int iW = (int) (hint * UserInterface.TARGET_SCREEN_WIDTH);
	
		return iW;	
	}
		
	/// <summary>
	/// Judged on the screen just switched to: the main menu fades volume in only when coming from
	/// loading or startup, and game-over, level-start and level-summary always do. Every other
	/// screen returns false.
	/// </summary>
	private bool HasVolumeFadeIn()
	{
		bool returnValue = false;
		
		switch (m_screenId)
		{
			case eScreens.SCREEN_MAINMENU:
				returnValue = (m_prevScreenId == eScreens.SCREEN_LOADING || m_prevScreenId == eScreens.SCREEN_STARTUP);
				break;
				
			case eScreens.SCREEN_GAME_OVER:
			case eScreens.SCREEN_LEVEL_START:
			case eScreens.SCREEN_LEVEL_SUMMARY:
				returnValue = true;
				break;
		}
		
		return returnValue;
	}
	
	private bool HasVolumeFadeOut()
	{
		// SCREEN_NONE also matches when no switch is pending.
		bool returnValue = (m_nextScreenId == eScreens.SCREEN_LOADING || m_nextScreenId == eScreens.SCREEN_NONE || m_nextScreenId == eScreens.SCREEN_NO_INTERFACE);
		
		return returnValue;
	}
	
	public float GetMasterVolume()
	{
		return m_masterVolume;
	}
	
} // Nothing below this line...
