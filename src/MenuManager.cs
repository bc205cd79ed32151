/*
 * Drives the game's menu layer. It swaps in NGUI atlases and fonts sized to the screen width,
 * shows and hides the menu and in-game screens, and tracks a MenuState. Pad input arrives through
 * OnPadRelease whenever this object is the controller's listener. Each screen change can install a
 * focus list (m_currentbuttons with index m_currentbutton); the d-pad handlers move through that
 * list and send OnClick to the chosen entry. Update applies a deferred HUD activation and runs the
 * level-complete tally, which blocks pad input while it waits or counts. Start must run first so
 * the fonts, retro buttons and listener registration exist before any handler is used.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pad releases reach this class only while Game's controller has it as listener. Start and several
/// screen methods register it; ChangeToPause and CloseFreemiumPopup hand input back to the level or
/// the world map.
/// </summary>
public class MenuManager : UnityEngine.MonoBehaviour, DPadListener {
    /// <summary>
    /// Selects the branch taken by every pad handler. It also decides whether the achievement
    /// layout methods may replace the active focus list.
    /// </summary>
    private MenuState currentState;

    /// <summary>
    /// GoToMain ignores its first call and only sets this flag; every later call opens the play
    /// screen.
    /// </summary>
    private bool firstrun;
    /// <summary>
    /// Set by ShowHud. Checkforhud activates the HUD and clears the flag on the first frame with no
    /// loading screen.
    /// </summary>
    private bool m_shouldshowhud;

    public UnityEngine.GameObject m_hud;

    public UIAtlas m_menuone;
    public UIAtlas m_menutwo;
    public UIAtlas m_backgroundatlas;
    public UIAtlas m_ingame;

    public UIFont m_whitefont;
    public UIFont m_retrofont;
    public UIFont m_outlinefont;
    public UIFont m_whiteingamefont;

    public UILabel m_levelstart_levelid;
    public UILabel m_levelstart_lifecount;
    public UILabel m_levelcomplete_score;
    public UILabel m_levelcomplete_time;
    public UILabel m_levelcomplete_lives;

    public UnityEngine.GameObject m_levelstart;

    public UnityEngine.GameObject m_mainmenu;
    public UnityEngine.GameObject m_playscreen;
    public UnityEngine.GameObject m_background;

    public UnityEngine.GameObject m_levelcomplete;

    public UnityEngine.GameObject m_continueToMapButton;
    public UnityEngine.GameObject m_continuebutton;

    public UnityEngine.GameObject m_optionscreen;

    public UnityEngine.GameObject m_creditsscreen;

    public UnityEngine.GameObject m_gameover;

    public UnityEngine.GameObject m_worldmap;

    /// <summary>
    /// Deactivated by SwitchToIngame and reactivated by SwitchToMenu. StartIntro and StartOutro
    /// leave them untouched.
    /// </summary>
    public UnityEngine.GameObject[] m_gameobjectstodisable;

    public UnityEngine.GameObject m_quitpopup;

    public UnityEngine.GameObject[] m_controller;

    public UnityEngine.GameObject m_quattsScreen;
    public UnityEngine.GameObject m_quattsSecondScreen;

    public UnityEngine.Camera MenuCamera;

    /// <summary>
    /// Seconds still to convert into score. Summarize counts it down to zero, and
    /// CountRemainingTime zeroes it in one step.
    /// </summary>
    private int m_timeleft;
    /// <summary>
    /// Running level-complete score. It starts at the level score and grows by 5 per converted
    /// second.
    /// </summary>
    private int m_basescore;

    /// <summary>
    /// Countdown in seconds before the tally starts. It is reset to 1 on each entry to the waiting
    /// phase.
    /// </summary>
    private float m_waitingstart;

    public UIGrid m_retrolevelgrid;
    public UnityEngine.GameObject m_retroscreen;
    /// <summary>
    /// Retro list index saved when left moves focus to entry 0, so that right can return to it.
    /// Zero means nothing is saved.
    /// </summary>
    private int m_lastretrolevel;
    public UIDraggablePanel m_retrogridpanel;
    /// <summary>
    /// Label colour for the focused retro button (red 1, green 160/255, blue 0), set at the end of
    /// Start. Unfocused labels are white.
    /// </summary>
    private UnityEngine.Color m_retrocolour;

    public UnityEngine.GameObject m_freemiumpopup;

    /// <summary>
    /// World map that receives pad input again when the freemium popup closes.
    /// </summary>
    private WorldMap m_currentmap;

    public MenuState CurrentState {
        get { return currentState; }
        set { currentState = value; }
    }

    public static bool LoadingScreenShown { get; set; }

    /// <summary>
    /// The tally phase of the level-complete screen. OnPadRelease drops all input while it is
    /// SUMMARY_WAITING or SUMMARY_COUNTING.
    /// </summary>
    private SummaryState CurrentSummary { get; set; }

    public bool IsLevelStartScreenShowing { get; private set; }

    private int m_currentlevelpack;

    public ItunesLabel m_ituneslabel;

    /// <summary>
    /// The focus list for the current screen. Most ChangeTo methods replace it and reset
    /// m_currentbutton to 0, but only when a controller is detected. Without one, the previous
    /// screen's list stays in place.
    /// </summary>
    public UnityEngine.GameObject[] m_currentbuttons;
    public int m_currentbutton;
    /// <summary>
    /// FillRetroLevels writes indices 1 to 32, so this array needs at least 33 slots. Slot 0 is not
    /// written there; the left, fire and escape handlers in the retro state treat it as a separate
    /// target.
    /// </summary>
    public UnityEngine.GameObject[] m_retrobuttons;
    public UnityEngine.GameObject[] m_ouyahints;
    public UnityEngine.GameObject[] m_fakeclosebuttons;

    public UnityEngine.GameObject m_achievementbutton;
    public UnityEngine.GameObject m_highscorebutton;
    public UnityEngine.GameObject m_playbutton;
    public UnityEngine.GameObject m_shopbutton;
    public UnityEngine.GameObject m_exitbutton;
    public UnityEngine.GameObject m_gameservicebutton;
    public UnityEngine.GameObject m_optionbutton;
    public UnityEngine.GameObject m_pausecontrolsbutton;

    public UnityEngine.GameObject[] m_mainmenubuttons;
    public UnityEngine.GameObject[] m_playbuttons;
    public UnityEngine.GameObject[] m_optionbuttons;
    public UnityEngine.GameObject[] m_creditsbuttons;
    public UnityEngine.GameObject[] m_controlsbuttons;
    public UnityEngine.GameObject[] m_freemiumbuttons;
    public UnityEngine.GameObject[] m_shopbuttons;
    public UnityEngine.GameObject[] m_pausebuttons;
    public UnityEngine.GameObject[] m_pausecontrolbuttons;
    public UnityEngine.GameObject[] m_quattsbuttons;
    public UnityEngine.GameObject[] m_quattssecondbuttons;
    public UnityEngine.GameObject[] m_quitpopupbuttons;

    // Use this for initialization
    private void Start() {
        // m_heartrate is switched off before any other setup.
        m_heartrate.SetActive(false);

        // Rebuilds the options focus list so the music volume row sits at index 1 and the SFX row
        // at index 2. OnPadRelease depends on those indices to adjust volume with left and right.
        // The inspector array must hold at least three entries, and the result holds five.
        m_optionbuttons = new UnityEngine.GameObject[] {m_optionbuttons[0], m_Music_VolumeOptionButton, m_SFX_VolumeOptionButton, m_optionbuttons[1], m_optionbuttons[2]};
        m_Music_VolumeOptionButton.SetActive(true);
        m_SFX_VolumeOptionButton.SetActive(true);

        // The first call always runs. The stored GameServicesWanted value then picks the final
        // layout: 1 keeps achievements available, and any other value, including the default 0
        // when unset, hides them.
        SetAchievementsAvailable();
        if (UnityEngine.PlayerPrefs.GetInt("GameServicesWanted", 0) == 1) {
            SetAchievementsAvailable();
        } else {
            SetAchievementsUnavailable();
        }


        // Screens wider than 1024 pixels get the UHD fonts and the HD background atlas. A width of
        // exactly 1024 takes the else branch with HD fonts and the SD background. Setting
        // replacement redirects every widget that uses the reference font or atlas.
        if (UnityEngine.Screen.width > 1024) {
            UnityEngine.GameObject loadFont =
                (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White/White_UHD");
            m_whitefont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/Retro/Retro_UHD");
            m_retrofont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White_noout/White_noout_uhd");
            m_outlinefont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Background_hd");
            m_backgroundatlas.replacement = loadFont.GetComponent<UIAtlas>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White_60/White_60_UHD");
            m_whiteingamefont.replacement = loadFont.GetComponent<UIFont>();
        } else {
            UnityEngine.GameObject loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White/White_HD");
            m_whitefont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/Retro/Retro_HD");
            m_retrofont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White_noout/White_noout_hd");
            m_outlinefont.replacement = loadFont.GetComponent<UIFont>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Background_sd");
            m_backgroundatlas.replacement = loadFont.GetComponent<UIAtlas>();
            loadFont = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Fonts/White_60/White_60_HD");
            m_whiteingamefont.replacement = loadFont.GetComponent<UIFont>();

        }

        // Sets MAIN before the menu atlases load, so the later achievement layout checks and the
        // focus list refer to the main menu.
        ChangeToMain();
        LoadingScreen.Show();

        SwitchToMenu();

        // Registers for pad input and gives Game a reference back to this menu. Both are needed
        // before OnPadRelease or the Game-driven screen calls can reach this object.
        Game.GetGame().MyController.SetListener(this);
        Game.GetGame().SetMenu(this);

        // The retro buttons are built once here. The retro screen then stays hidden until
        // RetroDelay shows it.
        FillRetroLevels();
        m_retrocolour = new UnityEngine.Color(1.0f, 160.0f / 255.0f, 0.0f);
    }

    /// <summary>
    /// Clears all eight reference redirects so the shared fonts and atlases no longer point at the
    /// resources loaded by this component once it is disabled.
    /// </summary>
    private void OnDisable() {
        m_whitefont.replacement = null;
        m_retrofont.replacement = null;
        m_outlinefont.replacement = null;
        m_whiteingamefont.replacement = null;
        m_ingame.replacement = null;
        m_menuone.replacement = null;
        m_menutwo.replacement = null;
        m_backgroundatlas.replacement = null;
    }

    /// <summary>
    /// Instantiates 32 retro level buttons under the grid. Each label is "Level" followed by two
    /// spaces and a two-digit number. SwitchToRetro later parses that exact format, so the spacing
    /// must not change.
    /// </summary>
    private void FillRetroLevels() {
        for (int i = 1; i <= 32; i++) {
            UnityEngine.GameObject retrobutton = NGUITools.AddChild(m_retrolevelgrid.gameObject, (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Prefabs/Retrobutton"));
            // Numbers below 10 get a leading zero. For example, i = 7 gives "Level  07" and i = 12
            // gives "Level  12".
            if (i > 9)
                retrobutton.GetComponentInChildren<UILabel>().text = "Level  " + i;
            else
                retrobutton.GetComponentInChildren<UILabel>().text = "Level  0" + i;
            // Entry i of the focus array maps to level i. Entry 0 is left for whatever the
            // inspector placed there.
            m_retrobuttons[i] = retrobutton;
            // Routes the prefab's button message to this MenuManager, which is how a click reaches
            // SwitchToRetro.
            retrobutton.GetComponent<UIButtonMessage>().target = this.gameObject;
        }
        // Lays out the grid after all children exist. Calling it before the loop would place
        // nothing.
        m_retrolevelgrid.Reposition();
        m_retroscreen.SetActive(false);
    }

    /// <summary>
    /// Hides the menu screens and the objects in m_gameobjectstodisable. It then loads the in-game
    /// atlas and texture for the current width and schedules unloading of resources no longer
    /// referenced.
    /// </summary>
    private void SwitchToIngame() {
        m_mainmenu.SetActive(false);
        m_playscreen.SetActive(false);
        m_background.SetActive(false);
        m_retroscreen.SetActive(false);


        foreach (UnityEngine.GameObject go in m_gameobjectstodisable) {
            go.SetActive(false);
        }


        UnityEngine.GameObject loadatlas;
        UnityEngine.Texture loadtexture;
        // The same 1024-pixel width threshold as Start chooses between the full and the half-size
        // in-game texture.
        if (UnityEngine.Screen.width > 1024) {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_HD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01");
        } else {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_SD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01_half");
        }

        m_ingame.replacement = loadatlas.GetComponent<UIAtlas>();
        // The texture is set on the replacement's material, so the atlas must be assigned on the
        // line above first.
        m_ingame.replacement.spriteMaterial.mainTexture = loadtexture;

        // The short delay inside UnloadAssets lets the new replacements take effect before unused
        // resources are released.
        StartCoroutine(UnloadAssets());
    }

    /// <summary>
    /// Starts a retro level from its button label. For "Level  07", splitting on single spaces
    /// gives "Level", an empty string and "07". "07" becomes 7 and btnid becomes 6, so the parent
    /// id is "7" and level unlockedlevels[6] starts with id "07". The unlocked list must hold at
    /// least btnid + 1 entries.
    /// </summary>
    private void SwitchToRetro(UnityEngine.GameObject go) {
        List<string> unlockedlevels = Game.GetGame().GetCurrentProfile().GetGameProgress().GetUnlockedRetroLevels();
        string text = go.GetComponentInChildren<UILabel>().text;
        string[] split = text.Split(' ');
        // Convert.ToInt16 throws FormatException if the label does not end in a number.
        int btnid = System.Convert.ToInt16(split[2]) - 1;
        Game.GetGame().m_parentLevelId = "" + (btnid + 1);
        SwitchToIngame();
        // The final true flag marks this as a retro start, unlike the story level starts that pass
        // false or omit the flag.
        Game.GetGame().StartLevel(unlockedlevels[btnid], split[2], 0, true);
    }

    public void PlayQuattsDemo() {
        // Replaces the whole running scene with the scene named "load".
        UnityEngine.Application.LoadLevel("load");
    }

    public void VisitQuattsWebsite() {
        // Returns the menu to the MAIN state before opening the external page.
        ChangeToMain();
        UnityEngine.Application.OpenURL("http://www.studio.example/quatts/");
    }

    private void ShowQuattsScreen() {
        // Records in PlayerPrefs that this screen has been shown. The main menu is hidden while it
        // is up, and HideQuattsScreen reverses both steps.
        UnityEngine.PlayerPrefs.SetInt("QUATTS_SHOWN", 1);
        m_quattsScreen.SetActive(true);
        m_mainmenu.SetActive(false);
        ChangeToQuatts();
    }

    public void HideQuattsScreen() {
        m_quattsScreen.SetActive(false);
        m_mainmenu.SetActive(true);
        ChangeToMain();
    }

    private void ShowSecondQuattsScreen() {
        // Removes the CAME_FROM_QUATTS key when the second screen opens, so that preference is
        // consumed by showing it.
        UnityEngine.PlayerPrefs.DeleteKey("CAME_FROM_QUATTS");
        m_quattsSecondScreen.SetActive(true);
        m_mainmenu.SetActive(false);
        ChangeToQuattsSecond();
    }

    public void HideSecondQuattsScreen() {
        m_quattsSecondScreen.SetActive(false);
        m_mainmenu.SetActive(true);
        ChangeToMain();
    }

    /// <summary>
    /// Reverses SwitchToIngame. It reactivates the objects hidden for play and loads both menu
    /// atlases with their textures for the current width.
    /// </summary>
    private void SwitchToMenu() {
        foreach (UnityEngine.GameObject go in m_gameobjectstodisable) {
            go.SetActive(true);
        }


        UnityEngine.GameObject loadatlasone;
        UnityEngine.GameObject loadatlastwo;
        UnityEngine.Texture loadtextureone;
        UnityEngine.Texture loadtexturetwo;
        // Same 1024-pixel width split as elsewhere: full-size map textures above it, half-size
        // ones at or below it.
        if (UnityEngine.Screen.width > 1024) {
            loadatlasone = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/One_HD");
            loadatlastwo = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Two_HD");
            loadtextureone = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/gs_gui_map_01");
            loadtexturetwo = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/gs_gui_map02");
        } else {
            loadatlasone = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/One_SD");
            loadatlastwo = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Two_SD");
            loadtextureone = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/gs_gui_map_01_half");
            loadtexturetwo = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/gs_gui_map02_half");
        }

        m_menuone.replacement = loadatlasone.GetComponent<UIAtlas>();
        m_menutwo.replacement = loadatlastwo.GetComponent<UIAtlas>();
        m_menuone.replacement.spriteMaterial.mainTexture = loadtextureone;
        m_menutwo.replacement.spriteMaterial.mainTexture = loadtexturetwo;

        // Schedules release of the in-game atlas resources that this swap no longer references.
        StartCoroutine(UnloadAssets());
    }

    /// <summary>
    /// Does not activate the HUD at once. It only sets the flag that Checkforhud acts on once the
    /// loading screen is gone, and the returned component may still be inactive.
    /// </summary>
    public Hud ShowHud() {
        m_shouldshowhud = true;
        return m_hud.GetComponent<Hud>();
    }

    public void HideHud() {
        m_hud.SetActive(false);
    }

    /// <summary>
    /// Restores menu assets, shows the background, main and play screens, sets the PLAY focus list
    /// and takes pad input back from the level.
    /// </summary>
    public void GoToPlay() {
        SwitchToMenu();
        m_background.SetActive(true);
        m_mainmenu.SetActive(true);
        m_playscreen.SetActive(true);
        ChangeToPlay();
        Game.GetGame().MyController.SetListener(this);
    }

    public void QuitGame() {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// The first call only arms the flag, so the play screen opens from the second call on.
    /// </summary>
    public void GoToMain() {
        if (firstrun)
            GoToPlay();
        firstrun = true;
    }

    /// <summary>
    /// Shows the level intro card and schedules two timed steps by method name. At 2.2 seconds
    /// audio stops and Game leaves the start screen; at 3.5 seconds the card hides and the player
    /// object appears. Renaming either target method breaks Invoke without any compile error.
    /// </summary>
    public void SetLevelStartScreen(string levelid, int livecount) {
        IsLevelStartScreenShowing = true;
        m_background.SetActive(true);
        m_levelstart.SetActive(true);
        m_levelstart_levelid.text = "Level " + levelid;
        // For example, a livecount of 3 shows "x 3".
        m_levelstart_lifecount.text = "x " + livecount;
        this.Invoke("NotifyGameStartScreenClose", 2.2f);
        this.Invoke("HideLevelStartScreen", 3.5f);
        CurrentState = MenuState.LEVEL_START;
    }

    /// <summary>
    /// Runs from the 2.2-second Invoke. It silences music and sounds before Game.ExitStartScreen.
    /// </summary>
    private void NotifyGameStartScreenClose() {
        Managers.AudioPlayer.StopTrack();
        Managers.AudioPlayer.StopAllSounds();
        Game.GetGame().ExitStartScreen();
    }

    /// <summary>
    /// Runs from the 3.5-second Invoke. The current level must already exist, because its m_giana
    /// object is activated here.
    /// </summary>
    public void HideLevelStartScreen() {
        Game.GetGame().GetCurrentLevel().m_giana.gameObject.SetActive(true);
        m_background.SetActive(false);
        m_levelstart.SetActive(false);
        IsLevelStartScreenShowing = false;
    }

    public void RestorePurchases() {
        ShopManager.Restore();
    }

    /// <summary>
    /// Does nothing if the pack is already unlocked. Otherwise it subscribes the response handler,
    /// remembers the pack id for that handler and starts the purchase.
    /// </summary>
    public void BuyLevelPack(UnityEngine.GameObject sender) {
        int packid = sender.GetComponent<ShopButton>().m_levelpackid;
        if (!Game.GetGame().GetCurrentProfile().IsLevelPackUnlocked(packid)) {
            ShopManager.OnShopResponse += OnLevelPackResponse;
            m_currentlevelpack = packid;
            ShopManager.Buy("lvlpack_1");
        }
    }

    /// <summary>
    /// On success it unsubscribes and unlocks the pack saved by BuyLevelPack. On failure it stays
    /// subscribed and unlocks nothing.
    /// </summary>
    private void OnLevelPackResponse(bool success, string message) {
        if (success) {
            ShopManager.OnShopResponse -= OnLevelPackResponse;
            Game.GetGame().GetCurrentProfile().UnlockLevelpack(m_currentlevelpack);
        }
    }

    /// <summary>
    /// Coroutine that waits the given number of seconds and then hides m_ituneslabel.
    /// </summary>
    private IEnumerator HideItunesLabelAfterSeconds(float seconds) {
        yield return new UnityEngine.WaitForSeconds(seconds);
        m_ituneslabel.Hide();
    }


    public void TryGoogleLogin() {
        Game.GetGame().GetGS().TryAgain();
    }

    public UnityEngine.GameObject[] m_disableonmac;

    /// <summary>
    /// Deactivates each object listed in m_disableonmac.
    /// </summary>
    private void DisableTouchOptionsMenu() {
        foreach (UnityEngine.GameObject item in m_disableonmac) {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Six-entry main menu layout. The game service button is hidden, the achievement and highscore
    /// buttons are shown, and play and shop shrink to 0.8 scale and move to new spots.
    /// </summary>
    public void SetAchievementsAvailable() {
        UnityEngine.Debug.Log("SetAchievementsAvailable");
        m_gameservicebutton.SetActive(false);
        m_mainmenubuttons = new UnityEngine.GameObject[] {m_playbutton, m_achievementbutton, m_shopbutton, m_highscorebutton, m_optionbutton, m_exitbutton};
        m_achievementbutton.SetActive(true);
        m_highscorebutton.SetActive(true);

        m_playbutton.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 1.0f);
        m_shopbutton.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 1.0f);

        m_playbutton.transform.localPosition = new UnityEngine.Vector3(309.0f, 201.0f, 0.0f);
        m_shopbutton.transform.localPosition = new UnityEngine.Vector3(557.0f, -394.0f, 0.0f);
        // The main focus list is swapped only while the main menu is active. On any other screen
        // the new list waits until ChangeToMain or CloseHighscoreToMain picks it up.
        if (CurrentState == MenuState.MAIN) {
            m_currentbuttons = m_mainmenubuttons;
        }
    }

    /// <summary>
    /// Four-entry main menu layout: achievements and highscore are hidden, the game service button
    /// is shown, and play and shop return to full scale at other positions.
    /// </summary>
    public void SetAchievementsUnavailable() {
        UnityEngine.Debug.Log("SetAchievementsUnavailable");
        m_gameservicebutton.SetActive(true);
        m_achievementbutton.SetActive(false);
        m_highscorebutton.SetActive(false);

        m_playbutton.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
        m_shopbutton.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);

        m_playbutton.transform.localPosition = new UnityEngine.Vector3(309.0f, 33.0f, 0.0f);
        m_shopbutton.transform.localPosition = new UnityEngine.Vector3(321.0f, -501.0f, 0.0f);

        m_mainmenubuttons = new UnityEngine.GameObject[] {m_playbutton, m_shopbutton, m_optionbutton, m_exitbutton};
        if (CurrentState == MenuState.MAIN) {
            m_currentbuttons = m_mainmenubuttons;
        }
    }

    /// <summary>
    /// Takes pad input from the level, shows the game over screen over the background, and hides
    /// the hint objects while showing the close buttons.
    /// </summary>
    public void ShowGameOverScreen() {
        Game.GetGame().MyController.SetListener(this);
        m_gameover.SetActive(true);
        m_background.SetActive(true);
        foreach (UnityEngine.GameObject go in m_ouyahints) {
            go.SetActive(false);
        }
        foreach (UnityEngine.GameObject go in m_fakeclosebuttons) {
            go.SetActive(true);
        }
        CurrentState = MenuState.GAME_OVER;
    }

    /// <summary>
    /// Leaving game over sends classic-mode levels back to retro level selection and every other
    /// level to the world map. In both cases the menu ends in state GAME.
    /// </summary>
    public void HideGameOverScreen() {
        if (Game.GetGame().GetCurrentLevel().IsClassicModeLevel()) {
            Game.GetGame().SetGoToRetroLevelSelectionTask();
            m_gameover.SetActive(false);
            m_background.SetActive(false);
            CurrentState = MenuState.GAME;
        } else {
            Game.GetGame().GoToMap();
            m_gameover.SetActive(false);
            m_background.SetActive(false);
            CurrentState = MenuState.GAME;
        }
    }

    private void SkipToRetro() {
        ChangeToRetro();
    }

    /// <summary>
    /// Starts the level-complete tally. The screen first waits 1 second, then Summarize converts
    /// the remaining time into score. While waiting or counting, OnPadRelease ignores input.
    /// </summary>
    public void SetLevelCompleteScreen(int score, int lefttime, int lives) {
        Game.GetGame().MyController.SetListener(this);
        m_waitingstart = 1.0f;
        m_timeleft = lefttime;
        m_basescore = score;
        m_levelcomplete_time.text = m_timeleft.ToString();
        m_levelcomplete_score.text = m_basescore.ToString();
        m_levelcomplete_lives.text = "x " + lives;
        CurrentSummary = SummaryState.SUMMARY_WAITING;
        m_levelcomplete.SetActive(true);
        m_background.SetActive(true);

        // A level id such as "3-5" splits into a first part "3" and a second part "5".
        string[] ids = Game.GetGame().GetCurrentLevelId().Split('-');

        if (ids.Length > 1) {
            string tempid = ids[1];
            // The continue button is hidden when the second part is "10", "9" or "0", when the
            // first part is "10", or for "1-1"; only the map button stays focusable. For example,
            // "2-4" offers both buttons with continue first, while "2-9" offers only the map
            // button.
            if (tempid == "10" || tempid == "9" || tempid == "0" || ids[0] == "10" || (tempid == "1" && ids[0] == "1")) {
                m_currentbuttons = new UnityEngine.GameObject[] {m_continueToMapButton};
                m_continuebutton.SetActive(false);
            } else {
                m_currentbuttons = new UnityEngine.GameObject[] {m_continuebutton, m_continueToMapButton};
                m_continuebutton.SetActive(true);
            }
        } else {
            m_currentbuttons = new UnityEngine.GameObject[] {m_continueToMapButton};
            m_continuebutton.SetActive(false);
        }
        // Unlike the ChangeTo methods, this focus reset runs whether or not a controller is
        // attached.
        m_currentbutton = 0;
        ChangeActiveButton();
        foreach (UnityEngine.GameObject go in m_ouyahints) {
            go.SetActive(false);
        }
        foreach (UnityEngine.GameObject go in m_fakeclosebuttons) {
            go.SetActive(true);
        }
        CurrentState = MenuState.LEVEL_COMPLETE;
    }

    public void ChangeToClassic() {
        Game.GetGame().GetCurrentProfile().SetClassicControl(true);
    }

    public void ChangeToTap() {
        Game.GetGame().GetCurrentProfile().SetClassicControl(false);
    }

    public void OpenAchievements() {
        Game.GetGame().GetGS().ShowAchievements();
    }

    public void OpenHighscore() {
        Game.GetGame().GetGS().ShowLeaderboard();
    }

    public UnityEngine.GameObject m_alpha;

    public void ShowAlpha() {
        m_alpha.SetActive(true);
    }

    public void AlphaFinished() {
        m_alpha.SetActive(false);
    }

    public void HideWorldmap() {
        m_worldmap.SetActive(false);
    }

    public void ShowWorldmap() {
        m_worldmap.SetActive(true);
        foreach (UnityEngine.GameObject go in m_ouyahints) {
            go.SetActive(false);
        }
        foreach (UnityEngine.GameObject go in m_fakeclosebuttons) {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// The same close action acts differently by state. In GAME it forwards a fire release to the
    /// world map. In LEVEL_COMPLETE it ends the summary, finishing any running tally. Otherwise it
    /// acts as a jump release, which OnPadRelease still drops during a loading screen or an active
    /// tally.
    /// </summary>
    public void AndroidFakeCloseCompleteAndGameOver() {
        if (CurrentState == MenuState.GAME) {
            Game.GetGame().GetWorldMap().OnPadRelease(DPadKey.KEY_FIRE);
        } else if (CurrentState == MenuState.LEVEL_COMPLETE) {
            EndLevelComplete();
        } else {
            OnPadRelease(DPadKey.KEY_JUMP);
        }
    }

    /// <summary>
    /// Starts the level after the current one. The next id comes from GetNextLevelID and the scene
    /// name from the world map's m_levels lookup.
    /// </summary>
    public void ContinueToNextLevel() {
        UnityEngine.Debug.Log("GoNextLevel");
        string levelId = this.GetNextLevelID(Game.GetGame().GetCurrentLevelId());
        string levelName = GetNextLevelName(levelId);
        Game.GetGame().StartLevel(levelName, levelId);
        m_levelcomplete.SetActive(false);
    }

    private string GetNextLevelName(string levelId) {
        // The id must be a key in the world map's m_levels, or the dictionary lookup throws.
        return Game.GetGame().GetWorldMap().m_levels[levelId].name;
    }

    /// <summary>
    /// Computes the next level id. "2-4" becomes "2-5". Any second part of 9 or more rolls over to
    /// the next first part with 0, so both "2-9" and "2-10" become "3-0". An id without a dash
    /// throws on ids[1].
    /// </summary>
    private string GetNextLevelID(string levelId) {
        string[] ids = levelId.Split('-');
        if (System.Convert.ToInt32(ids[1]) >= 9) {
            ids[1] = "0";
            ids[0] = "" + (System.Convert.ToInt32(ids[0]) + 1);
        } else {
            ids[1] = "" + (System.Convert.ToInt32(ids[1]) + 1);
        }
        levelId = ids[0] + "-" + ids[1];
        return levelId;
    }

    /// <summary>
    /// Marks music volume as being adjusted and tells the row to show its hover state. This
    /// BroadcastMessage uses the default options, which log an error if nothing handles Hover.
    /// </summary>
    private void Music_VolumeAdjusting() {
        m_adjust_Music_Volume = true;

        m_Music_VolumeOptionButton.BroadcastMessage("Hover", m_adjust_Music_Volume);
    }

    private void SFX_VolumeAdjusting() {
        m_adjust_SFX_Volume = true;
        m_SFX_VolumeOptionButton.BroadcastMessage("Hover", m_adjust_SFX_Volume);
    }

    /// <summary>
    /// Clears both volume flags and removes the hover state from both rows. DontRequireReceiver
    /// keeps this quiet when a row has no Hover handler.
    /// </summary>
    private void DisableVolumeAdjusting() {
        m_adjust_Music_Volume = false;
        m_Music_VolumeOptionButton.BroadcastMessage("Hover", false, UnityEngine.SendMessageOptions.DontRequireReceiver);
        m_adjust_SFX_Volume = false;
        m_SFX_VolumeOptionButton.BroadcastMessage("Hover", false, UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public bool m_adjust_Music_Volume;
    public UnityEngine.GameObject m_Music_VolumeOptionButton;
    public bool m_adjust_SFX_Volume;
    public UnityEngine.GameObject m_SFX_VolumeOptionButton;

    /// <summary>
    /// Syncs the volume sliders with the audio player and clears any volume highlight before
    /// entering OPTIONS. The focus list is installed only when MogaInput reports state 1 or Unity
    /// lists at least one joystick; the other ChangeTo methods use the same check.
    /// </summary>
    public void ChangeToOptions() {
        Managers.AudioPlayer.SetVolumeScrollPosition();
        DisableVolumeAdjusting();
        CurrentState = MenuState.OPTIONS;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_optionbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    public void ChangeToMain() {
        // Clears the volume highlight and closes the freemium popup whenever the main menu becomes
        // active.
        DisableVolumeAdjusting();
        m_freemiumpopup.SetActive(false);
        CurrentState = MenuState.MAIN;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_mainmenubuttons;
            m_currentbutton = 0;
            ChangeActiveButton();

        }
    }

    public void ChangeToQuatts() {
        CurrentState = MenuState.QUATTS;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_quattsbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Uses the second screen's own focus list.
    /// </summary>
    public void ChangeToQuattsSecond() {
        // Both screens share the QUATTS state, so the pad handlers treat them the same way.
        CurrentState = MenuState.QUATTS;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_quattssecondbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    public void ChangeToShop() {
        CurrentState = MenuState.SHOP;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_shopbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Without level pack 1, the focus list leaves out m_playbuttons[2]. Indices 0 and 1 are
    /// copied, then index 3, giving a three-entry list, so m_playbuttons needs at least four
    /// entries. With the pack, the full array is used.
    /// </summary>
    public void ChangeToPlay() {
        CurrentState = MenuState.PLAY;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            if (Game.GetGame().GetCurrentProfile().IsLevelPackUnlocked(1)) {
                m_currentbuttons = m_playbuttons;
            } else {
                UnityEngine.GameObject[] temparray = new UnityEngine.GameObject[3];
                System.Array.ConstrainedCopy(m_playbuttons, 0, temparray, 0, 2);
                System.Array.ConstrainedCopy(m_playbuttons, 3, temparray, 2, 1);
                m_currentbuttons = temparray;
            }
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    public void ChangeToControls() {
        DisableVolumeAdjusting();
        CurrentState = MenuState.OPTIONS_CONTROL;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_controlsbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Always focuses the back button, with no controller check. The Jump, Fire and Escape handlers
    /// click that button directly in this state.
    /// </summary>
    public void ChangeToHighscore() {
        CurrentState = MenuState.STEAMHIGHSCORE;
        m_currentbuttons = new UnityEngine.GameObject[] {m_SteamHighscoreBackButton};
        m_currentbutton = 0;
        ChangeActiveButton();
    }

    public UnityEngine.GameObject m_SteamHighscore;
    public UnityEngine.GameObject m_SteamHighscoreBackButton;

    public void ChangeToCredits() {
        DisableVolumeAdjusting();
        CurrentState = MenuState.OPTIONS_CREDIT;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_creditsbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    public void ChangeToQuitPopup() {
        CurrentState = MenuState.QUIT;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_quitpopupbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Toggles pause. On entry it takes pad input and builds the focus list. In classic mode the
    /// list is pause buttons 0, 1 and 3 and button 2 is hidden; otherwise all four are used.
    /// m_pausebuttons must hold at least four entries.
    /// </summary>
    public void ChangeToPause() {
        Game.GetGame().GetCurrentLevel().ToggleEscapeKey();
        if (CurrentState != MenuState.GAME_PAUSE) {
            CurrentState = MenuState.GAME_PAUSE;
            Game.GetGame().MyController.SetListener(this);
            m_background.SetActive(true);
            UnityEngine.GameObject[] m_pausebtntemp;
            if (Game.GetGame().GetCurrentLevel().IsClassicModeLevel()) {
                m_pausebtntemp = new UnityEngine.GameObject[] {m_pausebuttons[0], m_pausebuttons[1], m_pausebuttons[3]};
                m_pausebuttons[2].SetActive(false);
                m_pausecontrolsbutton.SetActive(true);
            } else {
                m_pausebtntemp = new UnityEngine.GameObject[] {m_pausebuttons[0], m_pausebuttons[1], m_pausebuttons[2], m_pausebuttons[3]};
                m_pausebuttons[2].SetActive(true);
                m_pausecontrolsbutton.SetActive(true);
            }

            if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                m_currentbuttons = m_pausebtntemp;
                m_currentbutton = 0;
                ChangeActiveButton();
            }
        } else {
            m_background.SetActive(false);
            CurrentState = MenuState.GAME;
            Game.GetGame().GetCurrentLevel().ToggleEscapeKey();
            Game.GetGame().MyController.SetListener(Game.GetGame().GetCurrentLevel());
        }
    }

    /// <summary>
    /// Sends the game to the world map and clears the pause state to GAME.
    /// </summary>
    public void GoFromPauseToWorldmap() {
        Game.GetGame().GoToMap();
        CurrentState = MenuState.GAME;
    }

    /// <summary>
    /// Leaves the level for the menu. After a 0.005-second delay, FireButtonpressed runs in state
    /// PLAY, which clicks the last entry of the play focus list when a controller is detected.
    /// </summary>
    public void GoFromPauseToMainMenu() {
        LoadingScreen.Show();
        Game.GetGame().GoToPlayScreen();
        GoToPlay();
        StartCoroutine(PressFireButtonWithDelay(0.005f));
    }

    public IEnumerator PressFireButtonWithDelay(float seconds) {
        yield return new UnityEngine.WaitForSeconds(seconds);
        FireButtonpressed();
    }

    /// <summary>
    /// Hides the HUD while the controls overlay is open. CloseControlsToPause shows it again.
    /// </summary>
    public void OpenControlsFromPause() {
        m_hud.SetActive(false);
        CurrentState = MenuState.GAME_PAUSE_CONTROLS;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_pausecontrolbuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Returns to pause with the same classic-mode list as ChangeToPause. Non-classic mode uses the
    /// whole m_pausebuttons array rather than a copy.
    /// </summary>
    public void CloseControlsToPause() {
        m_hud.SetActive(true);
        CurrentState = MenuState.GAME_PAUSE;
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            if (Game.GetGame().GetCurrentLevel().IsClassicModeLevel()) {
                m_currentbuttons = new UnityEngine.GameObject[] {m_pausebuttons[0], m_pausebuttons[1], m_pausebuttons[3]};
            } else {
                m_currentbuttons = m_pausebuttons;
            }
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Unlike ChangeToMain, this installs the main focus list without a controller check and leaves
    /// the volume flags and freemium popup as they are.
    /// </summary>
    public void CloseHighscoreToMain() {
        CurrentState = MenuState.MAIN;
        m_currentbuttons = m_mainmenubuttons;
        m_currentbutton = 0;
        ChangeActiveButton();
    }

    /// <summary>
    /// State GAME is set before the world map loads, and the in-game atlases replace the menu ones
    /// afterwards.
    /// </summary>
    public void ChangeToGame() {
        CurrentState = MenuState.GAME;
        Game.GetGame().GoToMap();
        SwitchToIngame();
    }

    /// <summary>
    /// Enters the other world only when level pack 1 is recorded as bought; otherwise the call does
    /// nothing.
    /// </summary>
    public void ChangeToNewworld() {
        if (Game.GetGame().GetCurrentProfile().GetLevelPackStatus(1)) {
            Game.GetGame().isOtherWorld = true;
            ChangeToGame();
        }
    }

    public void ChangeToNormal() {
        Game.GetGame().isOtherWorld = false;
        ChangeToGame();
    }

    public UnityEngine.GameObject Intro, Outro;
    public UnityEngine.GameObject CreditsText;

    /// <summary>
    /// Uses the same atlas swap as SwitchToIngame but keeps m_gameobjectstodisable active. It then
    /// restarts music with the intro track and shows the Intro object.
    /// </summary>
    public void StartIntro() {
        m_mainmenu.SetActive(false);
        m_playscreen.SetActive(false);
        m_background.SetActive(false);
        m_retroscreen.SetActive(false);

        UnityEngine.GameObject loadatlas;
        UnityEngine.Texture loadtexture;
        if (UnityEngine.Screen.width > 1024) {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_HD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01");
        } else {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_SD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01_half");
        }

        m_ingame.replacement = loadatlas.GetComponent<UIAtlas>();
        m_ingame.replacement.spriteMaterial.mainTexture = loadtexture;

        StartCoroutine(UnloadAssets());

        Managers.AudioPlayer.StopTrack();
        Managers.AudioPlayer.PlayTrack("music_26");
        Intro.SetActive(true);
    }

    /// <summary>
    /// Same asset swap as StartIntro. It releases the current level, stops all sounds, and plays
    /// the outro track before showing the Outro object.
    /// </summary>
    public void StartOutro() {
        m_mainmenu.SetActive(false);
        m_playscreen.SetActive(false);
        m_background.SetActive(false);
        m_retroscreen.SetActive(false);

        UnityEngine.GameObject loadatlas;
        UnityEngine.Texture loadtexture;
        if (UnityEngine.Screen.width > 1024) {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_HD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01");
        } else {
            loadatlas = (UnityEngine.GameObject)UnityEngine.Resources.Load("Menu/Ingame/Ingame_SD");
            loadtexture = (UnityEngine.Texture)UnityEngine.Resources.Load("Menu/Ingame/gs_ingame_01_half");
        }

        m_ingame.replacement = loadatlas.GetComponent<UIAtlas>();
        m_ingame.replacement.spriteMaterial.mainTexture = loadtexture;

        StartCoroutine(UnloadAssets());

        Game.GetGame().ReleaseLevel(true);
        Managers.AudioPlayer.StopAllSounds();
        Managers.AudioPlayer.PlayTrack("music_27");
        Outro.SetActive(true);
    }

    /// <summary>
    /// After the outro it shows the options and credits screens, restarts the credits scroll from
    /// the top, and after 30 seconds runs EndCreditsFinished by name.
    /// </summary>
    public void OutroFinished() {
        Managers.AudioPlayer.StopTrack();
        LoadingScreen.Show();
        Outro.SetActive(false);
        m_optionscreen.SetActive(true);
        m_creditsscreen.SetActive(true);

        Managers.AudioPlayer.StopAllSounds();
        Managers.AudioPlayer.PlayTrack("music_17");
        CreditsText.BroadcastMessage("ResetScroll", UnityEngine.SendMessageOptions.DontRequireReceiver);
        CreditsText.BroadcastMessage("StartScroll", UnityEngine.SendMessageOptions.DontRequireReceiver);
        this.Invoke("EndCreditsFinished", 30f);
    }

    /// <summary>
    /// Runs from the 30-second Invoke. It stops music and returns to the main menu behind a loading
    /// screen.
    /// </summary>
    private void EndCreditsFinished() {
        Managers.AudioPlayer.StopTrack();
        LoadingScreen.Show();
        Game.GetGame().GoToMainMenu();
    }

    public void BlendingFinished() {
        // Starts the first level with id "Start". The retro flag is false, and the dash-free id
        // later gives a map-only level-complete screen.
        Game.GetGame().StartLevel("giana_start", "Start", 0, false);
    }

    public void ChangeToFreemium() {
    }

    public void BackToMap() {
        CurrentState = MenuState.GAME;
    }

    /// <summary>
    /// Opening the retro list goes through RetroDelay, so the state stays unchanged for 0.5
    /// seconds.
    /// </summary>
    public void ChangeToRetro() {
        StartCoroutine(RetroDelay());
    }


    /// <summary>
    /// After half a second it sets RETRO, swaps the play screen for the retro list, and, with a
    /// controller, focuses entry 0 of m_retrobuttons.
    /// </summary>
    private IEnumerator RetroDelay() {
        yield return new UnityEngine.WaitForSeconds(0.5f);
        CurrentState = MenuState.RETRO;
        m_retroscreen.SetActive(true);
        m_playscreen.SetActive(false);
        if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
            m_currentbuttons = m_retrobuttons;
            m_currentbutton = 0;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Forgets the remembered retro index and scrolls the grid back to its start, so the next visit
    /// opens at the top.
    /// </summary>
    public void ExitRetro() {
        m_lastretrolevel = 0;
        m_retrogridpanel.ResetPosition();
        m_retroscreen.SetActive(false);
        m_playscreen.SetActive(true);
        ChangeToPlay();
    }

    /// <summary>
    /// Moves focus to the element under the mouse. The object itself is matched first, then its
    /// parent, so a child of a listed button also counts. Focus is refreshed only when the index
    /// changes, and unlisted elements are only logged.
    /// </summary>
    public void MouseEnteredMenuElement(UnityEngine.GameObject Obj) {
        int fb = System.Array.FindIndex(m_currentbuttons, o => o == Obj);
        if (fb != -1) {
            if (m_currentbutton != fb) {
                m_currentbutton = fb;
                ChangeActiveButton();
            }
        } else {
            fb = System.Array.FindIndex(m_currentbuttons, o => o == Obj.transform.parent.gameObject);
            if (fb != -1) {
                if (m_currentbutton != fb) {
                    m_currentbutton = fb;
                    ChangeActiveButton();
                }
            } else {
                UnityEngine.Debug.Log("Menu Element not in the CurrentButtonsList " + Obj.name + " " + fb);
            }
        }
    }

    /// <summary>
    /// Shows which entry has focus. Outside RETRO, Hover true or false is broadcast to each entry.
    /// In RETRO, the child label of each entry is tinted instead: m_retrocolour for the focused
    /// one, white for the rest.
    /// </summary>
    private void ChangeActiveButton() {
        if (CurrentState != MenuState.RETRO) {
            for (int i = 0; i < m_currentbuttons.Length; i++) {
                if (i == m_currentbutton) {
                    m_currentbuttons[i].gameObject.BroadcastMessage("Hover", true, UnityEngine.SendMessageOptions.DontRequireReceiver);
                } else {
                    m_currentbuttons[i].gameObject.BroadcastMessage("Hover", false, UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
            }
        } else {
            for (int i = 0; i < m_currentbuttons.Length; i++) {
                if (i == m_currentbutton) {
                    (m_currentbuttons[i].GetComponentInChildren<UILabel>()).color = m_retrocolour;
                } else {
                    (m_currentbuttons[i].GetComponentInChildren<UILabel>()).color = UnityEngine.Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Picks the next focus target in a direction. A probe point sits 0.05 world units from the
    /// current button along Direction. Only buttons strictly beyond the probe on that axis qualify,
    /// and the one closest to the probe in full 3D distance wins. If none qualifies, neu stays the
    /// current button, so the index is unchanged.
    /// </summary>
    private void SwitchButton(UnityEngine.Vector3 Direction) {
        UnityEngine.GameObject neu;
        UnityEngine.Vector3 tmp;
        UnityEngine.Vector3 calc;
        float dist;
        float schnuff;
        neu = m_currentbuttons[m_currentbutton];
        tmp = m_currentbuttons[m_currentbutton].transform.position + (Direction * 0.05f);
        calc = UnityEngine.Vector3.zero;
        // 99999.9 acts as an upper bound, so any real candidate distance replaces it.
        dist = 99999.9f;
        schnuff = 0;
        if (Direction.x == 0) {
            foreach (UnityEngine.GameObject o in m_currentbuttons) {
                calc = o.transform.position;
                // schnuff holds the candidate's distance to the probe point.
                schnuff = UnityEngine.Vector3.Distance(calc, tmp);
                if (o != m_currentbuttons[m_currentbutton]) {
                    if (Direction.y > 0) {
                        if ((calc.y > tmp.y) && (schnuff < dist)) {
                            dist = schnuff;
                            neu = o;
                        }
                    } else {
                        if ((calc.y < tmp.y) && (schnuff < dist)) {
                            dist = schnuff;
                            neu = o;
                        }
                    }
                }
            }
        } else {
            foreach (UnityEngine.GameObject o in m_currentbuttons) {
                calc = o.transform.position;
                schnuff = UnityEngine.Vector3.Distance(calc, tmp);
                if (o != m_currentbuttons[m_currentbutton]) {
                    if (Direction.x > 0) {
                        if ((calc.x > tmp.x) && (schnuff < dist)) {
                            dist = schnuff;
                            neu = o;
                        }
                    } else {
                        if ((calc.x < tmp.x) && (schnuff < dist)) {
                            dist = schnuff;
                            neu = o;
                        }
                    }
                }
            }
        }

        // The focus index is looked up from the chosen object. If the same object appears twice in
        // the list, the first index is used.
        if (neu != null) {
            m_currentbutton = System.Array.IndexOf(m_currentbuttons, neu);
            ChangeActiveButton();
            if (CurrentState == MenuState.RETRO) {
                // Scrolls the retro grid so the focused entry is in view. Target y is index × 93.5
                // − 17.5; index 3 gives 263. The move is that target minus the current local
                // position, so the panel ends at y = 263. Entry 0 leaves the scroll unchanged.
                if (m_currentbutton != 0) {
                    float newpos = (m_currentbutton * 93.5f) - 17.5f;
                    UnityEngine.Vector3 newposvec = new UnityEngine.Vector3(0, newpos, 0) - m_retrogridpanel.transform.localPosition;
                    m_retrogridpanel.MoveRelative(newposvec);
                }
            }
        }
    }

    //poppup
    private void OpenFreemiumPopup(WorldMap wm) {
        // Depth 0 raises the menu camera for the popup, and CloseFreemiumPopup puts it back at −2.
        // The map is stored so that pad input can be returned to it.
        MenuCamera.depth = 0;
        m_currentmap = wm;
        Game.GetGame().MyController.SetListener(this);
        m_freemiumpopup.SetActive(true);
    }

    private void CloseFreemiumPopup() {
        MenuCamera.depth = -2;
        Game.GetGame().MyController.SetListener(m_currentmap);
        m_currentmap = null;
        m_freemiumpopup.SetActive(false);
    }

    public void CloseQuitPopup() {
        ChangeToMain();
    }

    /// <summary>
    /// Subscribes the response handler before starting the purchase, so the result is not missed.
    /// </summary>
    private void BuyFull() {
        ShopManager.OnShopResponse += BuyFullResponse;
        ShopManager.Buy("com_calravel_gianasisters_full");
    }

    /// <summary>
    /// On success it records the full version and unsubscribes. Only in FREEMIUM state does it also
    /// close the popup, release the stored map, set the last played id to "2-1" and return to the
    /// play screen. On failure it stays subscribed.
    /// </summary>
    private void BuyFullResponse(bool success, string message) {
        if (success) {
            Game.GetGame().GetCurrentProfile().BuyFullVersion();
            ShopManager.OnShopResponse -= BuyFullResponse;
            if (CurrentState == MenuState.FREEMIUM) {
                m_freemiumpopup.SetActive(false);
                LoadingScreen.Show();

                m_currentmap.Release();
                GameProgress.LastPlayedId = "2-1";
                Game.GetGame().MyController.SetListener(this);
                Game.GetGame().GoToPlayScreen();
                StartCoroutine(ReloadMap());
            }
        }
    }

    /// <summary>
    /// Waits 0.2 seconds and then ends.
    /// </summary>
    private IEnumerator ReloadMap() {
        yield return new UnityEngine.WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Moves focus to the next entry and wraps at the end. With four entries, index 3 goes to 0. In
    /// RETRO it scrolls the grid the same way SwitchButton does.
    /// </summary>
    private void SelectActiveButtonDown() {
        m_currentbutton = m_currentbutton + 1;
        if (m_currentbutton >= m_currentbuttons.Length) {
            m_currentbutton = 0;
        }
        ChangeActiveButton();

        if (CurrentState == MenuState.RETRO) {
            if (m_currentbutton != 0) {
                float newpos = (m_currentbutton * 93.5f) - 17.5f;
                UnityEngine.Vector3 newposvec = new UnityEngine.Vector3(0, newpos, 0) - m_retrogridpanel.transform.localPosition;
                m_retrogridpanel.MoveRelative(newposvec);
            }
        }
    }

    /// <summary>
    /// Moves focus to the previous entry and wraps at the start. With four entries, index 0 goes to
    /// 3. The retro scroll rule matches SelectActiveButtonDown.
    /// </summary>
    private void SelectActiveButtonUp() {
        m_currentbutton = m_currentbutton - 1;
        if (m_currentbutton < 0) {
            m_currentbutton = m_currentbuttons.Length - 1;
        }
        ChangeActiveButton();

        if (CurrentState == MenuState.RETRO) {
            if (m_currentbutton != 0) {
                float newpos = (m_currentbutton * 93.5f) - 17.5f;
                UnityEngine.Vector3 newposvec = new UnityEngine.Vector3(0, newpos, 0) - m_retrogridpanel.transform.localPosition;
                m_retrogridpanel.MoveRelative(newposvec);
            }
        }
    }

    /// <summary>
    /// Left saves the current retro index and focuses entry 0. Right returns to the saved index, or
    /// to 1 if none is saved. For example, from level entry 5, left focuses 0 and right returns to
    /// 5.
    /// </summary>
    private void ChangeRetroCat(bool left) {
        if (left) {
            m_lastretrolevel = m_currentbutton;
            m_currentbutton = 0;
            ChangeActiveButton();
        } else {
            m_currentbutton = m_lastretrolevel != 0 ? m_lastretrolevel : 1;
            ChangeActiveButton();
        }
    }

    /// <summary>
    /// Broadcasts OnClick to the focused button and its children. This works the same as a click
    /// only if the button handles OnClick.
    /// </summary>
    private void PressActiveButton() {
        m_currentbuttons[m_currentbutton].BroadcastMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
    }

    public void OnPadPress(DPadKey key) { }

    /// <summary>
    /// All input is dropped while a loading screen is up or the level-complete tally is waiting or
    /// counting. Pause and escape share one handler, and only releases are acted on.
    /// </summary>
    public void OnPadRelease(DPadKey key) {
        if (LoadingScreenShown == false && CurrentSummary != SummaryState.SUMMARY_COUNTING && CurrentSummary != SummaryState.SUMMARY_WAITING) {
            switch (key) {
                case DPadKey.KEY_RIGHT:
                    // On the options screen, right and left change volume instead of focus: index
                    // 2 changes SFX and index 1 changes music, by 0.1 per release. These indices
                    // come from the list built in Start.
                    if (CurrentState == MenuState.OPTIONS && m_currentbutton == 2) {
                        Managers.AudioPlayer.AdjustSFXVolume(0.1f);
                    }
                    else if (CurrentState == MenuState.OPTIONS && m_currentbutton == 1) {
                        Managers.AudioPlayer.AdjustMusicVolume(0.1f);
                    }
                    else {
                        RightButtonPressed();
                    }
                    break;
                case DPadKey.KEY_LEFT:
                    if (CurrentState == MenuState.OPTIONS && m_currentbutton == 2) {
                        Managers.AudioPlayer.AdjustSFXVolume(-0.1f);
                    }
                    else if (CurrentState == MenuState.OPTIONS && m_currentbutton == 1) {
                        Managers.AudioPlayer.AdjustMusicVolume(-0.1f);
                    }
                    else {
                        LeftButtonPressed();
                    }
                    break;

                case DPadKey.KEY_LOOKUP:
                    UpButtonPressed();
                    break;
                case DPadKey.KEY_LOOKDOWN:
                    DownButtonPressed();
                    break;
                case DPadKey.KEY_JUMP:
                    JumpButtonPressed();
                    break;
                case DPadKey.KEY_PAUSE:
                case DPadKey.KEY_ESCAPE:
                    EscapeButtonPressed();
                    break;
                case DPadKey.KEY_FIRE:
                    FireButtonpressed();
                    break;
            }
        }
    }

    public void Swipe(SwipeDirection dir, int delta) { }
    public void SwipeEnd(SwipeDirection dir) { }

    /// <summary>
    /// The HUD check and the tally step run once per frame, in that order.
    /// </summary>
    private void Update() {
        Checkforhud();
        Summarize();
    }

    /// <summary>
    /// Waits 0.1 seconds before asking Unity to unload assets that nothing references any more,
    /// giving the atlas swap time to take effect.
    /// </summary>
    private IEnumerator UnloadAssets() {
        yield return new UnityEngine.WaitForSeconds(0.1f);
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Activates the HUD that ShowHud requested, but only on a frame with no loading screen. The
    /// flag is cleared so this happens once per request.
    /// </summary>
    private void Checkforhud() {
        if (m_shouldshowhud && LoadingScreenShown == false) {
            m_shouldshowhud = false;
            m_hud.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the summary for the world map. A tally that is still counting finishes at once, so
    /// the full score is saved before the level is left.
    /// </summary>
    private void EndLevelComplete() {
        CurrentState = MenuState.GAME;
        Managers.AudioPlayer.StopTrack();

        if (CurrentSummary == SummaryState.SUMMARY_COUNTING) {
            this.CountRemainingTime();
        }
        Game.GetGame().GoToMap();
        m_background.SetActive(false);
        m_levelcomplete.SetActive(false);

    }

    /// <summary>
    /// Per-frame tally. Waiting runs down 1 second of deltaTime, then counting moves up to 5
    /// seconds per frame into the score at 5 points each. For 12 seconds and 1000 points: 7 left
    /// and 1025, then 2 left and 1050, then 0 left and 1060, when the state becomes finished and
    /// 1060 is saved.
    /// </summary>
    private void Summarize() {
        switch (CurrentSummary) {
            case SummaryState.SUMMARY_WAITING:
                m_waitingstart -= UnityEngine.Time.deltaTime;
                if (m_waitingstart < 0) {
                    m_waitingstart = 1.0f;
                    CurrentSummary = SummaryState.SUMMARY_COUNTING;
                }
                break;
            case SummaryState.SUMMARY_COUNTING:
                // With 0 seconds left, nothing is added and the first counting frame finishes the
                // tally at once.
                var addsec = UnityEngine.Mathf.Min(5, m_timeleft);
                m_timeleft = m_timeleft - addsec;
                var addtotal = addsec * 5;
                m_basescore = m_basescore + addtotal;
                m_levelcomplete_score.text = m_basescore.ToString();
                m_levelcomplete_time.text = m_timeleft.ToString();
                // The count sound plays on every counting frame, so the tally speed and number of
                // sounds depend on frame rate.
                Managers.AudioPlayer.PlaySound("point_count");
                if (m_timeleft <= 0) {
                    m_timeleft = 0;
                    CurrentSummary = SummaryState.SUMMARY_FINISHED;
                    m_levelcomplete_time.text = m_timeleft.ToString();
                    Game.GetGame().GetGameProgress().SetScore(m_basescore);
                }
                break;
            // The finished state stays until the next SetLevelCompleteScreen starts another wait.
            case SummaryState.SUMMARY_FINISHED:
                break;
        }
    }


    /// <summary>
    /// Converts all remaining time in one step at 5 points per second. For example, 7 seconds adds
    /// 35. The state is set to finished and the score saved, as at the end of Summarize.
    /// </summary>
    private void CountRemainingTime() {
        m_basescore = m_basescore + (m_timeleft * 5);
        m_timeleft = 0;
        m_levelcomplete_score.text = m_basescore.ToString();
        m_levelcomplete_time.text = m_timeleft.ToString();
        CurrentSummary = SummaryState.SUMMARY_FINISHED;
        Game.GetGame().GetGameProgress().SetScore(m_basescore);
    }


    /// <summary>
    /// In the listed menu states, jump clicks the focused entry, but only with a controller.
    /// Highscore clicks its back button, and game over leaves through HideGameOverScreen. Other
    /// states, including GAME, ignore jump.
    /// </summary>
    private void JumpButtonPressed() {
        switch (CurrentState) {
            case MenuState.MAIN:
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.RETRO:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    PressActiveButton();
                }
                break;
            case MenuState.STEAMHIGHSCORE:
                m_SteamHighscoreBackButton.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
            case MenuState.GAME_OVER:
                HideGameOverScreen();
                break;
        }
    }

    /// <summary>
    /// Fire acts as back. It clicks the last entry of the focus list, but only with a controller.
    /// Retro and pause click entry 0 instead, and MAIN and GAME_OVER ignore fire.
    /// </summary>
    private void FireButtonpressed() {
        switch (CurrentState) {
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    m_currentbuttons[m_currentbuttons.Length - 1].gameObject.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
                break;
            case MenuState.STEAMHIGHSCORE:
                m_SteamHighscoreBackButton.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
            case MenuState.RETRO:
                m_currentbuttons[0].gameObject.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
            case MenuState.GAME_PAUSE:
                m_currentbuttons[0].gameObject.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    /// <summary>
    /// Right moves focus horizontally through SwitchButton. In RETRO it returns from entry 0 to the
    /// saved level entry. Without a controller, it does nothing.
    /// </summary>
    private void RightButtonPressed() {
        switch (CurrentState) {
            case MenuState.MAIN:
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    SwitchButton(UnityEngine.Vector3.right);
                }
                break;
            case MenuState.RETRO:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    ChangeRetroCat(false);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Left mirrors RightButtonPressed. In RETRO it jumps to entry 0 and saves the current entry.
    /// </summary>
    private void LeftButtonPressed() {
        switch (CurrentState) {
            case MenuState.MAIN:
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    UnityEngine.Debug.Log("Leftbuttonb after if");
                    SwitchButton(UnityEngine.Vector3.left);
                }
                break;
            case MenuState.RETRO:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    ChangeRetroCat(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Up uses the geometric search in SwitchButton in every listed state, RETRO included, so retro
    /// scrolling follows the button positions on screen.
    /// </summary>
    private void UpButtonPressed() {
        switch (CurrentState) {
            case MenuState.MAIN:
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.RETRO:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    SwitchButton(UnityEngine.Vector3.up);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Down uses the same geometric search downwards, with the same states and controller check as
    /// UpButtonPressed.
    /// </summary>
    private void DownButtonPressed() {
        switch (CurrentState) {
            case MenuState.MAIN:
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.LEVEL_COMPLETE:
            case MenuState.RETRO:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.GAME_PAUSE:
            case MenuState.GAME_PAUSE_CONTROLS:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    SwitchButton(UnityEngine.Vector3.down);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Escape clicks the last focus entry in the listed states when a controller is detected. In
    /// MAIN it opens the quit popup with its own focus list, in RETRO it clicks entry 0, and in
    /// GAME_PAUSE it clicks pause button 0 directly, whatever has focus.
    /// </summary>
    private void EscapeButtonPressed() {
        switch (CurrentState) {
            case MenuState.OPTIONS:
            case MenuState.PLAY:
            case MenuState.OPTIONS_CONTROL:
            case MenuState.OPTIONS_CREDIT:
            case MenuState.FREEMIUM:
            case MenuState.SHOP:
            case MenuState.QUIT:
                if (MogaInput.GetControllerState() == 1 || UnityEngine.Input.GetJoystickNames().Length > 0) {
                    m_currentbuttons[m_currentbuttons.Length - 1].gameObject.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                }
                break;
            case MenuState.STEAMHIGHSCORE:
                m_SteamHighscoreBackButton.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
            case MenuState.MAIN:
                m_quitpopup.SetActive(true);
                ChangeToQuitPopup();
                break;
            case MenuState.RETRO:
                m_currentbuttons[0].gameObject.SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
            case MenuState.GAME_PAUSE:
                m_pausebuttons[0].SendMessage("OnClick", UnityEngine.SendMessageOptions.DontRequireReceiver);
                break;
        }
    }

    /// <summary>
    /// Returns the HUD component without changing its active state or the deferred-show flag.
    /// </summary>
    public Hud GetHud() {
        return m_hud.GetComponent<Hud>();
    }

    public UILabel m_heartratepopuplabel;
    public UnityEngine.GameObject m_heartratepopupcancel;
    public UnityEngine.GameObject m_heartratepopupclose;
    /// <summary>
    /// Start deactivates this object before any other setup.
    /// </summary>
    public UnityEngine.GameObject m_heartrate;
    public UnityEngine.GameObject m_heartratepopup;
    private BleDevice m_currentdevice;

    public UnityEngine.GameObject m_heartrateContainer;
    public UILabel m_heartrateText;
    private List<int> m_heartbeats;
    public UnityEngine.GameObject m_heartrateIngame;

    public UISlicedSprite FirePauseButtonSprite;
}
