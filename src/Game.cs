/*
 * Runs the game's top-level state machine as a single Unity component that other scripts reach
 * through GetGame(). Callers request a screen change by setting a pending task and starting a
 * user-interface fade. The fade then calls back into OnCrossFade, which looks at the current state
 * and the pending task to pick the next state. SetState records the new state, and
 * UpdateStateChanges applies it: it first tears down the old state, then enters the new one, so
 * level and map objects are created and released only at those points. The same component also
 * routes touches and pre-mapped keyboard and joystick input to the world map, the menu or the
 * level, and it owns the single profile that is read at start and written whenever the game
 * reaches play or the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Receives input as an InputListener; Start registers this instance with the InputController it
/// creates, and IncomingTouchEvent is the entry point for touches.
/// </summary>
public class Game : MonoBehaviour , InputListener {

    /// <summary>
    /// One value per screen or phase. GAME_STATE_NONE is also the marker for "no pending change" in
    /// m_newState, so it is never applied as a target.
    /// </summary>
    public enum GameState {
        GAME_STATE_LOADING_SEQUENCE,
        GAME_STATE_NONE,
        GAME_STATE_MAINMENU,
        GAME_STATE_MAP,
        GAME_STATE_LEVEL_SUMMARY,
        GAME_STATE_PLAY,
        GAME_STATE_LOADING_LEVEL,
        GAME_STATE_LOADING_CONTINUE_LEVEL,
        GAME_STATE_LOADING_MAP,
        GAME_STATE_GAME_OVER_SCREEN,
        GAME_STATE_LEVEL_START,
        GAME_STATE_PAUSE_MENU,
		GAME_STATE_RESTARTING_LEVEL,
        GAME_STATE_OPTIONS,
        GAME_STATE_UPGRADE,
        GAME_STATE_OPENFEINT_APPROVAL
    };
    /// <summary>
    /// Destination recorded before a fade starts. OnCrossFade reads it together with the current
    /// state once the fade reaches its midpoint, and several branches reset it to TASK_NONE
    /// afterwards.
    /// </summary>
    public enum GameTask {
        TASK_NONE,
        TASK_GOTO_MAP,
        TASK_RESTART_LEVEL,
        TASK_GOTO_MAINMENU,
        TASK_START_LEVEL,
        TASK_GOTO_GAME_OVER_SCREEN,
        TASK_GOTO_PAUSE_MENU,
        TASK_GOTO_LEVEL_SUMMARY,
        TASK_GOTO_OPTIONS,
        TASK_GOTO_OUTRO,
        TASK_GOTO_RETRO_LEVEL_SELECTION
    };
	/// <summary>
	/// Finish status of the parent level, kept in m_parentLevelStatus while a sub-level is being
	/// played.
	/// </summary>
	public enum GameTaskParam {
		LEVEL_NOT_FINISHED,
		LEVEL_FINISHED,
		LEVEL_FINISHED_PERFECT
	};

    /// <summary>
    /// Codes stored in the profile and passed to LoadLanguage, which maps them to text file names;
    /// GetSystemLanguage returns one of these.
    /// </summary>
    public const string LANGUAGE_EN = "en";
    public const string LANGUAGE_FR = "fr";
    public const string LANGUAGE_IT = "it";
    public const string LANGUAGE_DE = "de";
    public const string LANGUAGE_ES = "es";
    public const string LANGUAGE_SE = "se";

    public Material GlobalMaterial;

    /// <summary>
    /// State currently in effect; it changes only inside UpdateStateChanges.
    /// </summary>
    private GameState m_state = GameState.GAME_STATE_NONE;
    /// <summary>
    /// Pending target state; GAME_STATE_NONE means nothing is pending.
    /// </summary>
    private GameState m_newState = GameState.GAME_STATE_NONE;

    public static int MAJOR_VERSION = 1;
    public static int MINOR_VERSION;
    public static int BUILD_VERSION = 1;
    public static string VERSION_SUFFIX = " ";

    /// <summary>
    /// Only key 0 is ever filled (in Start), and SaveProfileData and LoadProfile access that key
    /// directly.
    /// </summary>
    private Dictionary<int, Profile> m_profiles = new Dictionary<int, Profile>();
    private GameServices m_gameservice;
    private GianaLevel m_level;
    private UserInterface m_oGui;
    public WorldMap m_worldMap = null;
    public bool isOtherWorld; 
    public DPadController MyController { get; private set; }
    public DynamicSpriteManager SpriteManager { get; private set; }
    /// <summary>
    /// Task consumed by the next OnCrossFade; StartLevel, the GoTo methods and RestartCurrentLevel
    /// set it just before they start a fade.
    /// </summary>
    private GameTask m_task = GameTask.TASK_NONE;
    bool s_liteVersion;
    /// <summary>
    /// Toggled by TogglePause. Entering GAME_STATE_PLAY while it is set flips it back and stops the
    /// player moving.
    /// </summary>
    bool m_paused;
    /// <summary>
    /// Set while the application is backgrounded or ending, and cleared by OnApplicationResume.
    /// </summary>
    bool m_interrupted;

    // current level
    public string m_currentLevelName;
    public string m_currentLevelId;
    /// <summary>
    /// Entry point inside the level where the player appears; LoadLevel passes it to the level's
    /// Init, and SetLevelEntryId updates it at checkpoints.
    /// </summary>
    private int m_entryId = 0;
    public Profile m_currentProfile = null;

    // parent/our level (for sub-levels)
    [HideInInspector]
    public string m_parentLevelName = "";
    /// <summary>
    /// Parent-level id. While a sub-level is loaded, GetCurrentLevelId returns this value instead
    /// of m_currentLevelId.
    /// </summary>
    public string m_parentLevelId;
    [HideInInspector]
    public string m_lastParentLevelId;
    [HideInInspector]
    public GameTaskParam m_parentLevelStatus = GameTaskParam.LEVEL_NOT_FINISHED;
    [HideInInspector]
    public int m_parentLevelRedDiamondsCollected = 0;
    [HideInInspector]
    public int m_parentLevelRedDiamondCount = 0;

    /// <summary>
    /// Chooses whether loading a level passes through GAME_STATE_LEVEL_START, which shows the start
    /// screen, or goes straight to play.
    /// </summary>
    bool m_showStartScreen = true;
    private bool m_firstStart = false;
    public bool m_firstGameStart = false;

    /// <summary>
    /// Completion flags set by the loaders. Update waits for each flag and for the loading
    /// animation to finish, then starts the fade out of the loading screen.
    /// </summary>
    private bool m_levelLoadingCompleted = false;
    private bool m_mapLoadingCompleted = false;
    private bool m_reloadingLevelCompleted = false;

    /// <summary>
    /// Visibility of the soda and bubble gadget buttons. LoadLevel resets both to hidden, and
    /// SetKeyVisible/IsKeyVisible read and write them.
    /// </summary>
    private bool m_SodaGadgetKey = false;
    private bool m_BubbleGadgetKey = false;

    /// <summary>
    /// Cached instance returned by GetGame.
    /// </summary>
    private static Game m_game = null;
    
    public bool m_canshop = false;

    public Texture2D cursor;
    public TextAsset m_TestLevel;

    public int m_nWorld;

    /// <summary>
    /// Persisted in PlayerPrefs as an int under "CustomInput": any non-zero value reads as true,
    /// and writing stores 1 or 0.
    /// </summary>
    public static bool CustomInput
    {
        get { return PlayerPrefs.GetInt("CustomInput", 0) != 0; }
        set { PlayerPrefs.SetInt("CustomInput", value ? 1 : 0); }
    }

    /// <summary>
    /// Finds the scene object named "Game" on the first call and caches its Game component; later
    /// calls return the cached reference without searching again.
    /// </summary>
    public static Game GetGame()
    {
        if (m_game == null) {
            m_game = (Game)(GameObject.Find("Game").GetComponent("Game"));
        }
        return m_game;
    }
    public static int GetWorld() { return GetGame().m_nWorld; }

    /// <summary>
    /// One fixed binding. When ButtonAxis is empty the entry is a key bound through ButtonKey;
    /// otherwise it is a joystick axis, and PreMappedInput reads only the axis and ignores
    /// ButtonKey.
    /// </summary>
    public struct PreMappedButtons{
        public DPadKey InGameKey;
        public KeyCode ButtonKey;
        public string ButtonAxis;
        public float DeltaValue;

        public PreMappedButtons(DPadKey PadKey, KeyCode key, string axis){
            InGameKey = PadKey;
            ButtonKey = key;
            ButtonAxis = axis;
            DeltaValue = 0;
        }

        public PreMappedButtons(DPadKey PadKey, KeyCode key, string axis, float deltaValue)
        {
            InGameKey = PadKey;
            ButtonKey = key;
            ButtonAxis = axis;
            DeltaValue = deltaValue;
        }
    }

    void Awake()
    {
        // Asks Unity for a frame rate of 60; Update's millisecond delta is derived from the real
        // frame time.
        Application.targetFrameRate = 60;
    }

    void EnableCursor()
    {
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
    }

    // Use this for initialization
    void Start() {
        // One slot per UniversalButtons entry plus one. PreMappedInput increments its index before
        // using it, so entries use slots 1..Count and slot 0 stays unused. The size is fixed from
        // the list's count at this moment.
        SetupPreMappedButtons();
        DeltaUniversalButtons = new float[UniversalButtons.Count + 1];
        // Keeps the screen awake during play; OnApplicationPause restores the system setting while
        // the game is in the background.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        gameObject.AddComponent<ShopManager>();

        m_gameservice = new GameServices();
        m_level = null;
        MyController = this.gameObject.AddComponent<VirtualDpadController>();
        SpriteManager = this.gameObject.AddComponent<DynamicSpriteManager>();
        m_task = GameTask.TASK_NONE;
        m_entryId = 0;
        m_paused = false;
        m_interrupted = false;
        m_parentLevelStatus = GameTaskParam.LEVEL_NOT_FINISHED;
        m_parentLevelRedDiamondCount = 0;
        m_parentLevelRedDiamondsCollected = 0;
        m_showStartScreen = true;

        // Creates the only profile and makes it current before anything reads m_currentProfile.
        // ProfileExitsts, LoadProfile and LoadLanguage below all depend on this.
        Profile profile = new Profile();
        m_profiles[0] = profile;

        SelectProfile(0);

        // The PlayerPrefs result is overwritten on the next line, so m_firstGameStart ends up
        // false on every start.
        if (PlayerPrefs.GetInt("FirstStart", 0) == 0)
            m_firstGameStart = true;
        else
            m_firstGameStart = false;
        m_firstGameStart = false;
        m_firstStart = false;

        // With no "Init" key in PlayerPrefs, the profile is marked empty, read and then written
        // straight away. With the key present, the stored profile is only read.
        if (!ProfileExitsts()) {
            m_firstStart = true;
            m_currentProfile.GetGameProgress().SetProfileEmpty(true);
            LoadProfile();
            SaveProfileData();
        }
        else {
            LoadProfile();
        }

        // The controller forwards input events to this component through the InputListener
        // interface.
        GameObject objInputController = new GameObject("InputController");
        InputController controller = objInputController.AddComponent<InputController>();
        controller.SetListener(this);

        m_oGui = UserInterface.Create();
        m_oGui.Init();

        // Texts must exist before LoadLanguage, which fetches them with Texts.GetTexts, and the
        // language comes from the profile loaded above.
        Texts.Create();
        LoadLanguage(m_currentProfile.GetLanguage());

        // With a test level assigned, the menu state is applied at once and the level is started
        // with id "0-0", entry 0 and no start screen. This skips the normal menu flow.
        if (m_TestLevel != null)
        {
            this.SetState(GameState.GAME_STATE_MAINMENU, true);
            StartLevel(m_TestLevel.name, "0-0", 0, false);

            return;
        }

        this.SetState(GameState.GAME_STATE_MAINMENU, true);
    }

    /// <summary>
    /// Billing callback; records whether purchases are available on this device.
    /// </summary>
    void billingSupportedEvent(bool isSupported)
    {
        m_canshop = isSupported; 
    }

    void transactionsRestored()
    {
    }

    /// <summary>
    /// Only the "lvlpack_1" identifier has an effect: it unlocks the player pack on the current
    /// profile and writes the profile straight away, so the unlock survives a restart. Any other
    /// product is only logged.
    /// </summary>
    void purchaseSuccessful(string productIdentifier)
    {
        Debug.Log("purchased product: " + productIdentifier);
        if (productIdentifier == "lvlpack_1")
        {
            GetGame().GetCurrentProfile().SetPlayerPack(true);
            GetGame().GetCurrentProfile().Write();
        }
    }

    void purchaseRefunded(string productidentifier)
    {
    }

    void purchaseFailed(string error)
    {
        Debug.Log("purchaseFailed: " + error);
    }

    void purchaseCancelled(string error)
    {
        Debug.Log("purchaseCancelled: " + error);
    }

    // Update is called once per frame
    void Update() {
        // Frame time in whole milliseconds, truncated; for example, 0.0166 s becomes 16. The world
        // map is advanced by this value.
        int nDelta = (int)(Time.deltaTime * 1000.0f);
        // Applies any state change requested since the last frame before the per-state work below
        // runs.
        UpdateStateChanges();
        PreMappedInput(UniversalButtons);
        switch (m_state)
        {
            // When a level name is stored in the progress, the game pauses and fades to the pause
            // menu. OnCrossFade in this state then turns TASK_GOTO_PAUSE_MENU into
            // GAME_STATE_PAUSE_MENU. With no stored level, it goes straight to the main menu.
            case GameState.GAME_STATE_NONE:
                // should only happen when coming from loading sequence
                // (we assume we have loaded profile)
                if (GetGameProgress().GetCurrentLevelName() != "") {
                    m_paused = true;
                    GoToPauseMenu();
                }
                else {
                    SetState(GameState.GAME_STATE_MAINMENU,true);
                }
                break;

            case GameState.GAME_STATE_MAP:
                m_worldMap.UpdateTimed(nDelta);
                break;

            case GameState.GAME_STATE_PLAY:
                if (!m_paused)
                {
                    if (!m_interrupted)
                    {
                    }
                }
                break;

            // Both the level and the loading animation must be done. Clearing the flag keeps the
            // fade from starting again on the next frame, and the fade's callback then moves on
            // from GAME_STATE_LOADING_LEVEL.
            case GameState.GAME_STATE_LOADING_LEVEL:
                if (m_levelLoadingCompleted &&
                    m_oGui.LoadingAnimationCompleted()) {
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
                    m_levelLoadingCompleted = false;
                }
                break;

            case GameState.GAME_STATE_LOADING_MAP:
                if (m_mapLoadingCompleted &&
                    m_oGui.LoadingAnimationCompleted()) {
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
                    m_mapLoadingCompleted = false;
                }
                break;

            // Same handshake for continuing a loaded level; the flag is set from OnCrossFadeEnd by
            // ReloadingLevelTexturesCompleted.
            case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
                if (m_reloadingLevelCompleted &&
                    m_oGui.LoadingAnimationCompleted()) {
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
                    m_reloadingLevelCompleted = false;
                }
                break;
        }
    }

    /// <summary>
    /// Bindings filled by SetupPreMappedButtons or set on the component; PreMappedInput walks them
    /// in this order.
    /// </summary>
    public List<PreMappedButtons> UniversalButtons = new List<PreMappedButtons>();

    /// <summary>
    /// Last axis value seen for each binding, indexed like PreMappedInput's counter. Comparing it
    /// with the current value turns a threshold crossing into a single press or release.
    /// </summary>
    public float[] DeltaUniversalButtons;

    /// <summary>
    /// Turns the bindings into pad events for whichever InputListener MyController currently holds:
    /// the world map, the menu or the level. If the listener is none of these, nothing is sent.
    /// Keys produce events on key down and key up. Axes produce events only when the value crosses
    /// ±0.5, so holding a stick sends one press, not one per frame.
    /// </summary>
    public void PreMappedInput(List<PreMappedButtons> MappedButtons)
    {
        int i = 0;
        foreach (var button in MappedButtons)
        {
            // Incremented before use, so the first binding uses slot 1 of DeltaUniversalButtons.
            i++;
            if (button.ButtonAxis == string.Empty)
            {
                // Keys that appear in the player's ControlsLayout are skipped here, so a custom
                // mapping is not reported twice.
                if (Input.GetKeyDown(button.ButtonKey) && !ControlsLayout.GetKeys().ContainsValue(button.ButtonKey))
                {
                    if (MyController.GetListener() == (DPadListener)m_worldMap)
                    {
                        m_worldMap.OnPadPress(button.InGameKey);
                    }
                    else if (MyController.GetListener() == (DPadListener)m_menu)
                    {
                        m_menu.OnPadPress(button.InGameKey);
                    }
                    else if (MyController.GetListener() == (DPadListener)m_level)
                    {
                        // For the level, the held state is also stored on the controller, so code
                        // that polls keys sees the key as down until the matching key up.
                        MyController.SetActiveKey(button.InGameKey, true);
                        m_level.OnPadPress(button.InGameKey);
                    }
                    
                }
                // On the world map, releasing a direction key sends a 20-unit swipe instead of a
                // pad release; for example, releasing the left arrow gives a horizontal swipe of
                // -20. Other keys on the map get a normal release.
                if (Input.GetKeyUp(button.ButtonKey) && !ControlsLayout.GetKeys().ContainsValue(button.ButtonKey))
                {
                    if (MyController.GetListener() == (DPadListener)m_worldMap)
                    {
                        if (button.InGameKey == DPadKey.KEY_LOOKDOWN)
                        {
                            m_worldMap.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
                        }
                        else if (button.InGameKey == DPadKey.KEY_RIGHT)
                        {
                            m_worldMap.Swipe(SwipeDirection.SWIPE_HORIZONTAL, 20);
                        }
                        else if (button.InGameKey == DPadKey.KEY_LOOKUP)
                        {
                            m_worldMap.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
                        }
                        else if (button.InGameKey == DPadKey.KEY_LEFT)
                        {
                            m_worldMap.Swipe(SwipeDirection.SWIPE_HORIZONTAL, -20);
                        }
                        else
                        {
                            m_worldMap.OnPadRelease(button.InGameKey);
                        }
                    }
                    else if (MyController.GetListener() == (DPadListener)m_menu)
                    {
                        m_menu.OnPadRelease(button.InGameKey);
                    }
                    else if (MyController.GetListener() == (DPadListener)m_level)
                    {
                        MyController.SetActiveKey(button.InGameKey, false);
                        m_level.OnPadRelease(button.InGameKey);
                    }
                }
            }
            else
            {
                // Negative half of the axis. A press fires only on the frame the value drops below
                // -0.5 after being at or above it; for example, 0 then -0.8 fires once, and a
                // second -0.8 fires nothing.
                if (Input.GetAxis(button.ButtonAxis) < -0.5f && DeltaUniversalButtons[i] >= -0.5f)
                {
                    // Each axis is listed twice, once per direction. Only the LOOKUP and LEFT
                    // bindings react to the negative side, so one stick push never presses both
                    // directions.
                    if (button.InGameKey != DPadKey.KEY_LOOKDOWN && button.InGameKey != DPadKey.KEY_RIGHT)
                    {
                        // Skips the axis when the player's own layout already uses it for this
                        // key.
                        if (!IsAxisUsed(button.InGameKey, button))
                        {
                            if (MyController.GetListener() == (DPadListener)m_worldMap)
                            {
                                m_worldMap.OnPadPress(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_menu)
                            {
                                m_menu.OnPadPress(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_level)
                            {
                                m_level.OnPadPress(button.InGameKey);
                            }
                            
                            // On the map, a stick press also scrolls by 20 units in the pressed
                            // direction, matching the swipe that the arrow keys send on release.
                            if (button.InGameKey == DPadKey.KEY_LOOKUP && m_worldMap != null)
                            {
                                m_worldMap.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
                            }
                            if (button.InGameKey == DPadKey.KEY_LEFT && m_worldMap != null)
                            {
                                m_worldMap.Swipe(SwipeDirection.SWIPE_HORIZONTAL, -20);
                            }
                        }
                    }
                }
                // Positive half: only the RIGHT and LOOKDOWN bindings react, and only when the
                // value rises above 0.5 from at or below it.
                if (Input.GetAxis(button.ButtonAxis) > 0.5f && DeltaUniversalButtons[i] <= 0.5f)
                {
                    if (button.InGameKey != DPadKey.KEY_LOOKUP && button.InGameKey != DPadKey.KEY_LEFT)
                    {
                        if (!IsAxisUsed(button.InGameKey, button))
                        {
                            if (MyController.GetListener() == (DPadListener)m_worldMap)
                            {
                                m_worldMap.OnPadPress(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_level)
                            {
                                m_level.OnPadPress(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_menu)
                            {
                                m_menu.OnPadPress(button.InGameKey);
                            }

                            if (button.InGameKey == DPadKey.KEY_LOOKDOWN && m_worldMap != null)
                            {
                                m_worldMap.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
                            }
                            if (button.InGameKey == DPadKey.KEY_RIGHT && m_worldMap != null)
                            {
                                m_worldMap.Swipe(SwipeDirection.SWIPE_HORIZONTAL, 20);
                            }
                        }
                    }
                }

                // Release of the negative side: the previous value was at or below -0.5 and the
                // current one is back at or above it. This also ends any vertical swipe in the
                // level and any swipe on the map.
                if (DeltaUniversalButtons[i] <= -0.5f && Input.GetAxis(button.ButtonAxis) >= -0.5f)
                {
                    if (button.InGameKey != DPadKey.KEY_RIGHT && button.InGameKey != DPadKey.KEY_LOOKDOWN)
                    {
                        if (!IsAxisUsed(button.InGameKey, button))
                        {
                            if (MyController.GetListener() == (DPadListener)m_worldMap)
                            {
                                m_worldMap.OnPadRelease(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_menu)
                            {
                                m_menu.OnPadRelease(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_level)
                            {
                                m_level.OnPadRelease(button.InGameKey);
                            }

                            if (button.InGameKey == DPadKey.KEY_LOOKUP)
                            {
                                if (m_level != null)
                                {
                                    m_level.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
                                }
                                if (m_worldMap != null)
                                {
                                    m_worldMap.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
                                }
                            }
                            if (button.InGameKey == DPadKey.KEY_LEFT)
                            {
                                if (m_worldMap != null)
                                {
                                    m_worldMap.SwipeEnd(SwipeDirection.SWIPE_HORIZONTAL);
                                }
                            }
                        }
                    }
                }
                
                // Release of the positive side, mirroring the negative case. For example, 0.9
                // followed by 0.2 releases RIGHT or LOOKDOWN once.
                if (DeltaUniversalButtons[i] >= 0.5f && Input.GetAxis(button.ButtonAxis) <= 0.5f)
                {
                    if (button.InGameKey != DPadKey.KEY_LEFT && button.InGameKey != DPadKey.KEY_LOOKUP)
                    {
                        if (!IsAxisUsed(button.InGameKey, button))
                        {
                            if (MyController.GetListener() == (DPadListener)m_worldMap)
                            {
                                m_worldMap.OnPadRelease(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_menu)
                            {
                                m_menu.OnPadRelease(button.InGameKey);
                            }
                            else if (MyController.GetListener() == (DPadListener)m_level)
                            {
                                m_level.OnPadRelease(button.InGameKey);
                            }

                            if (button.InGameKey == DPadKey.KEY_LOOKDOWN)
                            {
                                if (m_level != null)
                                {
                                    m_level.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
                                }
                                if (m_worldMap != null)
                                {
                                    m_worldMap.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
                                }
                            }
                            if (button.InGameKey == DPadKey.KEY_RIGHT)
                            {
                                if (m_worldMap != null)
                                {
                                    m_worldMap.SwipeEnd(SwipeDirection.SWIPE_HORIZONTAL);
                                }
                            }
                        }
                    }
                }

                // Stores this frame's value, so the next frame can detect threshold crossings.
                DeltaUniversalButtons[i] = Input.GetAxis(button.ButtonAxis);
            }
        }
    }

    /// <summary>
    /// The check is a substring test on the layout's axis name. An empty layout entry means the
    /// axis is free, and a layout axis of "Joy1 Axis 10" also counts as using "Joy1 Axis 1".
    /// </summary>
    private bool IsAxisUsed(DPadKey key, PreMappedButtons button)
    {
        if (ControlsLayout.GetAxis(key) == string.Empty)
        {
            return false;
        }
        return (ControlsLayout.GetAxis(key).Contains(button.ButtonAxis));
    }

    /// <summary>
    /// Adds 19 key bindings: 9 keyboard keys and two sets of five joystick buttons. It then adds 20
    /// axis bindings for each of joysticks 1 to 10, for 219 entries in all. DeltaUniversalButtons
    /// must be sized after this list is filled.
    /// </summary>
    private void SetupPreMappedButtons()
    {
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_PAUSE, KeyCode.Escape, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_JUMP, KeyCode.Return, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.DownArrow, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.RightArrow, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.UpArrow, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.LeftArrow, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_FIRE, KeyCode.LeftControl, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_SODA, KeyCode.X, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_BUBBLE, KeyCode.C, string.Empty));

        // Two joystick button sets map the same five actions, so either layout triggers jump,
        // fire, bubble, soda and pause.
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_JUMP, KeyCode.JoystickButton0, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_FIRE, KeyCode.JoystickButton1, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_BUBBLE, KeyCode.JoystickButton2, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_SODA, KeyCode.JoystickButton3, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_PAUSE, KeyCode.JoystickButton6, string.Empty));

        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_JUMP, KeyCode.JoystickButton4, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_FIRE, KeyCode.JoystickButton5, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_BUBBLE, KeyCode.JoystickButton8, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_SODA, KeyCode.JoystickButton9, string.Empty));
        UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_PAUSE, KeyCode.JoystickButton7, string.Empty));

        // Axes 1, 4, 6, 8 and 10 drive left and right; axes 2, 3, 5, 7 and 9 drive up and down.
        // Each axis is added once per direction so its two halves keep separate previous values.
        for (int i = 1; i <= 10; i++)
        {
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.A, "Joy" + i + " Axis 1"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.A, "Joy" + i + " Axis 1"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.A, "Joy" + i + " Axis 2"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.A, "Joy" + i + " Axis 2"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.A, "Joy" + i + " Axis 4"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.A, "Joy" + i + " Axis 4"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.A, "Joy" + i + " Axis 3"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.A, "Joy" + i + " Axis 3"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.A, "Joy" + i + " Axis 6"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.A, "Joy" + i + " Axis 6"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.A, "Joy" + i + " Axis 5"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.A, "Joy" + i + " Axis 5"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.A, "Joy" + i + " Axis 8"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.A, "Joy" + i + " Axis 8"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.A, "Joy" + i + " Axis 7"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.A, "Joy" + i + " Axis 7"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_RIGHT, KeyCode.A, "Joy" + i + " Axis 10"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LEFT, KeyCode.A, "Joy" + i + " Axis 10"));

            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKDOWN, KeyCode.A, "Joy" + i + " Axis 9"));
            UniversalButtons.Add(new PreMappedButtons(DPadKey.KEY_LOOKUP, KeyCode.A, "Joy" + i + " Axis 9"));
        }
    }

    /// <summary>
    /// During play the level receives every touch with its index. On the map, only touch 0 is
    /// passed on, with coordinates truncated to ints. The user interface also receives touch 0 in
    /// every state, after the state-specific handler.
    /// </summary>
    public void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
    {
        if (m_state == GameState.GAME_STATE_PLAY)
        {
            m_level.IncomingTouchEvent(touchEvent, position, lastPosition, nTouchIndex, realposition);
        }
        else if (m_state == GameState.GAME_STATE_MAP)
        {
            if (nTouchIndex == 0)
            {
                m_worldMap.IncomingTouchEvent(touchEvent, (int)position.x, (int)position.y, (int)lastPosition.x, (int)lastPosition.y);
            }
        }

        if (nTouchIndex == 0)
        {
            m_oGui.IncomingTouchEvent(touchEvent, position, lastPosition);
        }
    }

    /// <summary>
    /// Logs every named texture with an estimated size of half a byte per pixel; for example,
    /// 1024×1024 gives 0.5 MB. At index 500 the text gathered so far is logged and reset, so the
    /// output arrives in two log entries.
    /// </summary>
    void ListLoadedTextures()
    {
        Texture[] result;
        result = (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
        string dump = string.Empty;

        for (int i = 0; i < result.Length; i++)
        {
            if (result[i].name == string.Empty)
            {
                continue;
            }

            float size = result[i].width * result[i].height * 0.5f / 1024.0f / 1024.0f;
            dump += i.ToString() + ". " + result[i].name + ": " + size.ToString() + " MB\n";
            if (i == 500)
            {
                Debug.Log(dump);
                dump = string.Empty;
            }
        }

        Debug.Log(dump);
    }

    /// <summary>
    /// Logs the names of all loaded materials, split at index 500 in the same way.
    /// </summary>
    void ListLoadedMaterials()
    {
        Object[] primitives = (Object[])Resources.FindObjectsOfTypeAll(typeof(Material));
        string dump = string.Empty;

        for (int i = 0; i < primitives.Length; i++)
        {
            if (primitives[i].name == string.Empty)
            {
                continue;
            }

            dump += i.ToString() + ". " + primitives[i].name + "\n";
            if (i == 500)
            {
                Debug.Log(dump);
                dump = string.Empty;
            }
        }

        Debug.Log(dump);
    }

    /// <summary>
    /// Builds a fresh level object for m_currentLevelName and m_currentLevelId at entry m_entryId,
    /// loads it from "levels/&lt;name&gt;" and makes it the current level. It is called from
    /// OnCrossFadeEnd for a normal load and, after a delay, for a restart.
    /// </summary>
    private void LoadLevel() {
        // Gadget buttons start hidden in every level until SetKeyVisible shows them.
        m_SodaGadgetKey = false;
        m_BubbleGadgetKey = false;

        GianaLevel levelNew = (GianaLevel)TiledLevel.Create("LevelProject", "GianaLevel");
        levelNew.Init(m_currentLevelName, m_currentLevelId, m_entryId);

        string filename = "levels/";
        filename += m_currentLevelName;
        levelNew.Load(filename);

        levelNew.transform.position = new Vector3(0, 0, 0);

        m_level = levelNew;

        // A stored parent name means this level was entered from another level, so it is flagged
        // as a sub-level.
        if (m_parentLevelName != "") {
            m_level.SetSubLevel(true);
        }

        // The secret-level target depends on the current level. Ids "4-3" and "6-7" and the level
        // named "classicmode25" each get a fixed id and name, and every other level gets empty
        // strings.
        if (m_currentLevelId == "4-3") 
        {
            m_level.SetSecretLevel("10-1", "intro_day");
        }
        else if (m_currentLevelId == "6-7") 
        {
            m_level.SetSecretLevel("10-2", "snow07");
        }
        else if (m_currentLevelName == "classicmode25")
        {
            m_level.SetSecretLevel("0-0", "classicmode28");
        }
        else
        {
            m_level.SetSecretLevel("", "");
        }
    }

    public void ReleaseLevel() {
        ReleaseLevel(true);
    }

    /// <summary>
    /// Releases and destroys the current level object. Passing true also clears the animated sprite
    /// cache and unloads unused assets. The restart path passes false.
    /// </summary>
    public void ReleaseLevel(bool bFreeresources) {
        m_level.Release();

        if (m_level)
            Destroy(m_level.gameObject);
        if (bFreeresources) {
            AnimSpriteManager.Cleanup();
            FreeUnusedResources();
        }
    }

    /// <summary>
    /// Records the target state. With now set to true, the change is applied before returning;
    /// otherwise the next Update applies it.
    /// </summary>
    public void SetState(GameState state, bool now) {
        m_newState = state;
        if (now) {
            UpdateStateChanges();
        }
    }

    public void SetState(GameState state) {
        SetState(state, false);
    }

    /// <summary>
    /// Runs the exit work for m_state and then the entry work for m_newState, and only then stores
    /// the new state. Entry code can therefore still compare against the old state, as the main
    /// menu and play cases do.
    /// </summary>
    void UpdateStateChanges() {
        if (m_newState != GameState.GAME_STATE_NONE) {
            switch (m_state) {
                default: break;
                // Leaving play always stops sounds and music. Any target other than the pause menu
                // or a restart releases the level with full cleanup. The pause menu keeps the
                // level so play can resume, and a restart releases it without freeing resources.
                case GameState.GAME_STATE_PLAY:
                    Managers.AudioPlayer.StopAllSounds();
                    Managers.AudioPlayer.StopTrack();
                    switch (m_newState) {
                        default:
                            // Release level only, when not at the pause-screen.
						ReleaseLevel();
                        break;
                        case GameState.GAME_STATE_PAUSE_MENU:
                        // Do nothing.
                        break;
					case GameState.GAME_STATE_RESTARTING_LEVEL:
						ReleaseLevel(false);
						break;
                    }
                    break;
                // Leaving the map releases it and frees unused assets, so the map and a level are
                // not held in memory together.
                case GameState.GAME_STATE_MAP:
                    m_worldMap.Release();
                    Managers.AudioPlayer.StopAllSounds();
                    Managers.AudioPlayer.StopTrack();
                    FreeUnusedResources();
                    break;
                case GameState.GAME_STATE_MAINMENU:
                    break;
            }
            
            switch (m_newState) {
                case GameState.GAME_STATE_LOADING_SEQUENCE:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_STARTUP);
                    break;
                case GameState.GAME_STATE_MAINMENU:
                    // Arriving at the menu straight from play shows the credits screen instead of
                    // the main menu; the outro task takes this path.
                    if (m_state == GameState.GAME_STATE_PLAY)
                    {
                        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_CREDITS);
                    }
                    else
                    {
                        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
                    }                    
                    break;
                // The loading states show the loading screen. Its fade-end callback starts the
                // actual load in OnCrossFadeEnd.
                case GameState.GAME_STATE_LOADING_MAP:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback, true);
                    break;
                case GameState.GAME_STATE_LOADING_LEVEL:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback, true);
                    break;
                case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback, true);
                    break;
                // The new level is built 0.4 s later by Invoke, while the start music plays and
                // the level-start screen is shown.
                case GameState.GAME_STATE_RESTARTING_LEVEL:
                    Invoke("LoadLevel", 0.4f);
                    Managers.AudioPlayer.PlayTrack("music_21",false);
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_START);
                    break;
                // Coming back from the pause menu, the pause flag is cleared and the player is
                // stopped, so no input held during the pause carries over.
                case GameState.GAME_STATE_PLAY:
                    if (IsPaused())
                    {
                        // Pause was definitely called from the pause menu, undo that
                        TogglePause();
                        // we don't want anyone walking around now.
                        GetCurrentLevel().StopWalking();
                        GetCurrentLevel().m_giana.MoveStop();
                    }
                                     
                    m_level.StartLevel();                    

                    // A continue keeps the level as it was. Any other entry re-applies the
                    // sub-level setup: every level whose name contains "classicmode" becomes a
                    // sub-level with 0 of 1 red diamonds, and any sub-level takes the parent's
                    // diamond counts and refreshes its HUD.
                    switch (m_state) {
                        // On a continue we do not restart the level itself, just reset all the stuff.
                    case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
                        break;
                    default:
					// Classic mode is on MP the "sequels" become sub-levels
					// On normal mode the sequels are always standalone levels
					if (m_currentLevelName.Contains("classicmode")) {
                            m_parentLevelRedDiamondsCollected = 0;
                            m_parentLevelRedDiamondCount = 1;
							m_level.SetSubLevel(true);
					}
					
					if (m_level.IsSubLevel()) {
                            m_level.SetRedDiamondCount((uint)m_parentLevelRedDiamondCount);
                            m_level.SetRedDiamondsCollected((uint)m_parentLevelRedDiamondsCollected);
                            m_level.RefreshHudLayer();
					}
						break;
                    }

                    // The profile is written every time play or the map is entered.
                    SaveProfileData();
                    break;
                case GameState.GAME_STATE_MAP:
                    Managers.AudioPlayer.PlayTrack("music_0");
                    SaveProfileData();
                    break;
                case GameState.GAME_STATE_GAME_OVER_SCREEN:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_GAME_OVER);
                    break;
                case GameState.GAME_STATE_LEVEL_START:
                    // The start screen shows the level id and remaining lives. Without it, the
                    // player object is activated and a fade with TASK_START_LEVEL is started,
                    // which OnCrossFade turns into play.
                    if (m_showStartScreen) {
                        Managers.AudioPlayer.PlayTrack("music_21",false);
                        m_menu.SetLevelStartScreen(GetGame().GetCurrentLevelId(), GetGame().GetGameProgress().GetLives());
                        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_START);
                    } else {
						// Sub-Levels start without showing the START screen.
						GetGame().GetCurrentLevel().m_giana.gameObject.SetActive(true);
                        m_task = GameTask.TASK_START_LEVEL;
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
                    }

                    break;
                case GameState.GAME_STATE_LEVEL_SUMMARY:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_SUMMARY);
                    break;
                case GameState.GAME_STATE_PAUSE_MENU:
                    m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PAUSE);
                    break;
                case GameState.GAME_STATE_OPTIONS:
                    break;
                case GameState.GAME_STATE_UPGRADE:
                    break;
                case GameState.GAME_STATE_OPENFEINT_APPROVAL:
                    break;
                case GameState.GAME_STATE_NONE:
                    return; // don't change state
            }
            // Committing the state and clearing the pending value ends the transition; a second
            // call does nothing until SetState is called again.
            m_state = m_newState;
            m_newState = GameState.GAME_STATE_NONE;
        }
    }

    /// <summary>
    /// Does nothing in the editor. When the application is paused, the profile is saved, the game
    /// is flagged as interrupted and music and effects are muted. When it returns, the screen is
    /// kept awake again and default volumes are restored.
    /// </summary>
    public void OnApplicationPause(bool goToPauseMenu) {
        if (Application.isEditor)
        {
            return;
        }

        Debug.Log("Application Pause " + goToPauseMenu);
        if (goToPauseMenu)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            SaveProfileData();

            m_interrupted = goToPauseMenu;
            Managers.AudioPlayer.SetMusicVolume(0);
            Managers.AudioPlayer.SetSFXVolume(0);
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Managers.AudioPlayer.SetMusicDefaultVolume();
            Managers.AudioPlayer.SetSFXDefaultVolume();
        }
    }

    /// <summary>
    /// Does nothing in the editor; otherwise clears the interrupted flag and restores default
    /// volumes.
    /// </summary>
    public void OnApplicationResume(bool resetDelta)
	{
        if (Application.isEditor)
        {
            return;
        }
        Debug.Log("Application Resume");
        m_interrupted = false;
        Managers.AudioPlayer.SetMusicDefaultVolume();
        Managers.AudioPlayer.SetSFXDefaultVolume();
	}

    /// <summary>
    /// Saves the profile and flags the game as interrupted.
    /// </summary>
    public void OnApplicationEnd()
    {
        SaveProfileData();
        m_interrupted = true;
    }

    /// <summary>
    /// Fade callbacks route through GetGame(), so they reach the cached instance even when
    /// registered from a different reference.
    /// </summary>
    void OnCrossFadeEndCallback()
    {
        GetGame().OnCrossFadeEnd();
    }

    void OnCrossFadeCallback()
    {
        GetGame().OnCrossFade();
    }

    /// <summary>
    /// Called when a fade reaches its midpoint. The current state, and for most states m_task,
    /// decide the next state, which is applied at once. For example, on the map with
    /// TASK_START_LEVEL it moves to GAME_STATE_LOADING_LEVEL and clears the task.
    /// </summary>
    void OnCrossFade()
    {
        switch (m_state)
        {
            default:
                break;
            case GameState.GAME_STATE_LOADING_MAP:
                SetState(GameState.GAME_STATE_MAP, true);
                break;
            case GameState.GAME_STATE_LOADING_LEVEL:
                // After a load, the start screen is shown if requested; otherwise the player
                // object is activated and play begins directly.
                if (m_showStartScreen)
                {
                    SetState(GameState.GAME_STATE_LEVEL_START, true);
                }
                else
                {                   
                    GetGame().GetCurrentLevel().m_giana.gameObject.SetActive(true);
                    SetState(GameState.GAME_STATE_PLAY, true);
                }
                break;
            case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
                SetState(GameState.GAME_STATE_PLAY, true);
                break;
			case GameState.GAME_STATE_RESTARTING_LEVEL:
				SetState(GameState.GAME_STATE_PLAY, true);
				break;
            case GameState.GAME_STATE_LEVEL_START:
                SetState(GameState.GAME_STATE_PLAY, true);
                break;

            // Both names for the start level lead to the same loading state.
            case GameState.GAME_STATE_MAINMENU:
            case GameState.GAME_STATE_LEVEL_SUMMARY:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_MAP:
                        SetState(GameState.GAME_STATE_LOADING_MAP, true);
                        break;
                    case GameTask.TASK_START_LEVEL:
                        if (m_currentLevelName == "giana_start") {
                            SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
                        }
                        else {
                            SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
                        }
                        break;
                }
                break;
            case GameState.GAME_STATE_MAP:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_MAINMENU:
                        SetState(GameState.GAME_STATE_MAINMENU, true);
                        break;
                    case GameTask.TASK_START_LEVEL:
                        SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
                        break;
                }
                m_task = GameTask.TASK_NONE;
                break;
            // From play, the task picks game over, summary, map, another level, restart, pause or the
            // main menu (after the outro).
            // The outro case sets the menu state without applying it, so the next Update applies
            // it and shows the credits.
            case GameState.GAME_STATE_PLAY:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_GAME_OVER_SCREEN:
                        SetState(GameState.GAME_STATE_GAME_OVER_SCREEN, true);
                        break;
                    case GameTask.TASK_GOTO_LEVEL_SUMMARY:
                        SetState(GameState.GAME_STATE_LEVEL_SUMMARY, true);
                        break;
                    case GameTask.TASK_GOTO_MAP:
                        SetState(GameState.GAME_STATE_LOADING_MAP, true);
                        break;
                    case GameTask.TASK_START_LEVEL:
                        SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
                        break;
					case GameTask.TASK_RESTART_LEVEL:
						SetState(GameState.GAME_STATE_RESTARTING_LEVEL, true);
						break;
                    case GameTask.TASK_GOTO_PAUSE_MENU:
                        SetState(GameState.GAME_STATE_PAUSE_MENU, true);
                        break;
                    case GameTask.TASK_GOTO_OUTRO:
                        SetState(GameState.GAME_STATE_MAINMENU);
                        break;
                    case GameTask.TASK_GOTO_MAINMENU:
                        SetState(GameState.GAME_STATE_MAINMENU, true);
                        break;
                }
                m_task = GameTask.TASK_NONE;
                break;
            case GameState.GAME_STATE_GAME_OVER_SCREEN:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_MAP:

                        SetState(GameState.GAME_STATE_LOADING_MAP, true);
                        break;
                    // Moves to the main menu and then switches that menu to its retro level
                    // selection.
                    case GameTask.TASK_GOTO_RETRO_LEVEL_SELECTION:
                        SetState(GameState.GAME_STATE_MAINMENU, true);
                        GetMenu().ChangeToRetro();
                        break;
                }
                m_task = GameTask.TASK_NONE;
                break;
            case GameState.GAME_STATE_PAUSE_MENU:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_OPTIONS:
                        SetState(GameState.GAME_STATE_OPTIONS, true);
                        break;
                    case GameTask.TASK_GOTO_MAINMENU:
                        // Leaving the pause menu for the menu or the map unpauses and releases the
                        // level here. Play was already exited when the pause menu was entered, so
                        // the exit code for play does not do it.
                        m_paused = false;
                        ReleaseLevel();
                        SetState(GameState.GAME_STATE_MAINMENU, true);
                        break;
                    case GameTask.TASK_GOTO_MAP:
                        m_paused = false;
                        ReleaseLevel();
                        SetState(GameState.GAME_STATE_LOADING_MAP, true);
                        break;
                }
                break;
            case GameState.GAME_STATE_OPTIONS:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_MAINMENU:
                        SetState(GameState.GAME_STATE_MAINMENU, true);
                        break;
                    case GameTask.TASK_GOTO_PAUSE_MENU:
                        SetState(GameState.GAME_STATE_PAUSE_MENU, true);
                        break;
                }
                break;
            case GameState.GAME_STATE_NONE:
                switch (m_task) {
                    default:
                        break;
                    case GameTask.TASK_GOTO_PAUSE_MENU:
                        SetState(GameState.GAME_STATE_PAUSE_MENU, true);
                        break;
                }
                break;
            case GameState.GAME_STATE_UPGRADE:
                SetState(GameState.GAME_STATE_MAINMENU, true);
                break;
        }
    }

    /// <summary>
    /// Called when the loading screen has fully faded in. It performs the load for the current
    /// loading state, and Update later sees the completion flag.
    /// </summary>
    void OnCrossFadeEnd() {
        switch (m_state) {
            default:
                break;

            case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
                m_reloadingLevelCompleted = false;
                ReloadLevelTextures();
                ReloadingLevelTexturesCompleted();
                break;

            // The level loads synchronously inside this call, so the flag is true before Update
            // next looks at it.
            case GameState.GAME_STATE_LOADING_LEVEL:
                m_levelLoadingCompleted = false;
                LoadLevel();
                m_levelLoadingCompleted = true;
                break;

            case GameState.GAME_STATE_LOADING_MAP:
                m_mapLoadingCompleted = false;
                StartCoroutine(LoadMap());
                break;
        }
    }

    /// <summary>
    /// Coroutine that frees unused assets and waits 0.5 s. It then creates and initialises the
    /// world map, reads one of two map files chosen by isOtherWorld, and finally sets the
    /// completion flag that Update is waiting for.
    /// </summary>
    IEnumerator LoadMap() {        
        FreeUnusedResources();

        yield return new WaitForSeconds(0.5f);

        m_worldMap = WorldMap.Create();
        m_worldMap.Init();
        
        if (!isOtherWorld)
        {
            m_worldMap.isOtherWorld = false;
            m_worldMap.ReadMapFile("map/giana-map");
        }
        else
        {
            m_worldMap.isOtherWorld = true;
            m_worldMap.ReadMapFile("map/giana-map2");
        }

        m_mapLoadingCompleted = true;
    }

    void ReloadLevelTextures() {
    }

    /// <summary>
    /// Acts only while GianaLevel.s_active is set. It clears the flag before starting the level, so
    /// a second request before the flag is set again has no effect. It also stores the parent's
    /// name, id, status and red diamond counts for the sub-level to use.
    /// </summary>
    public void StartSubLevel(string parentLevelName,
                                string parentLevelId,
                                int redDiamondsCollected,
                                int redDiamondCount,
                                GameTaskParam parentLevelStatus,
                                string levelName,
                                string levelId,
                                int entryId,
                                bool showStartScreen) {
        if (GianaLevel.s_active) {
            m_parentLevelName = parentLevelName;
            m_parentLevelId = parentLevelId;
            m_parentLevelStatus = parentLevelStatus;
            m_parentLevelRedDiamondsCollected = redDiamondsCollected;
            m_parentLevelRedDiamondCount = redDiamondCount;
            // Sub-levels of "giana_start" always start with level id "1-1", whatever id was passed
            // in.
            if (parentLevelName == "giana_start") {
                GianaLevel.s_active = false;
                StartLevel(levelName, "1-1", entryId, showStartScreen);
            }
            else {
                GianaLevel.s_active = false;
                StartLevel(levelName, levelId, entryId, showStartScreen);
            }
        }
    }

    /// <summary>
    /// Ignored while a fade is running. Otherwise it stores the level choice, records it in the
    /// progress as the current level with its respawn entry, resets per-level progress, and fades
    /// with TASK_START_LEVEL.
    /// </summary>
    public void StartLevel(string levelName, string levelId, int entryId, bool showStartScreen) {
        if (m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE) {
            m_showStartScreen = showStartScreen;
            m_entryId = entryId;
            m_currentLevelName = levelName;
            m_currentLevelId = levelId;
            GetGameProgress().SetCurrentLevel(levelName, levelId);
            GetGameProgress().SetRespawnEntryId(entryId);
            GetGameProgress().ResetForNewLevel();

            m_task = GameTask.TASK_START_LEVEL;
            m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
        }
    }

    public void StartLevel(string levelName, string levelId) {
        StartLevel(levelName, levelId, 0, true);
    }

    /// <summary>
    /// Fades to the main menu and leaves TASK_GOTO_MAINMENU for OnCrossFade.
    /// </summary>
    public void GoToMainMenu() {
        m_task = GameTask.TASK_GOTO_MAINMENU;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_MAINMENU, OnCrossFadeCallback, null, true);
    }

    /// <summary>
    /// Fades to the play screen, using the same main-menu task as GoToMainMenu.
    /// </summary>
    public void GoToPlayScreen() {
        m_task = GameTask.TASK_GOTO_MAINMENU;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PLAY, OnCrossFadeCallback, null, true);
    }

    /// <summary>
    /// Fills the summary screen with score, remaining time truncated to an int, and lives before
    /// fading to it.
    /// </summary>
    public void GoToLevelSummary() {
        m_menu.SetLevelCompleteScreen(GetGame().GetGameProgress().GetScore(), (int)GetGame().GetGameProgress().GetTimeLeft(), GetGame().GetGameProgress().GetLives());
        m_task = GameTask.TASK_GOTO_LEVEL_SUMMARY;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_SUMMARY, OnCrossFadeCallback, null);
    }

    /// <summary>
    /// Leaves the level-start screen. The fade's callback in GAME_STATE_LEVEL_START moves to play.
    /// </summary>
    public void ExitStartScreen() {
		m_task = GameTask.TASK_START_LEVEL;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
    }

    /// <summary>
    /// Only while a level is active. Clearing the flag makes repeated calls during the fade do
    /// nothing.
    /// </summary>
    public void GoToOutro() {        
        if (GianaLevel.s_active) {
            GianaLevel.s_active = false;
            m_task = GameTask.TASK_GOTO_OUTRO;
            m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
        }
    }

    /// <summary>
    /// Clears the parent-level data because the map never holds sub-levels, then fades with the map
    /// task.
    /// </summary>
    public void GoToMap() {
        // clear parent level info (no sub-levels on the map)
        m_parentLevelName = "";
        m_parentLevelId = "";
        m_parentLevelRedDiamondsCollected = 0;
        m_parentLevelRedDiamondCount = 0;

        GianaLevel.s_active = false;
        m_task = GameTask.TASK_GOTO_MAP;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
    }

    /// <summary>
    /// Sets the map task and runs OnCrossFade directly, without a fade.
    /// </summary>
    public void SetGoToMapTask() {
        m_task = GameTask.TASK_GOTO_MAP;
        OnCrossFade();
    }

    /// <summary>
    /// Clears the parent-level data and fades to the play screen. The retro-selection task set last
    /// is the one OnCrossFade sees.
    /// </summary>
    public void SetGoToRetroLevelSelectionTask() {
        m_parentLevelName = "";
        m_parentLevelId = "";
        m_parentLevelRedDiamondsCollected = 0;
        m_parentLevelRedDiamondCount = 0;

        m_task = GameTask.TASK_GOTO_MAINMENU;

        GianaLevel.s_active = false;
        m_task = GameTask.TASK_GOTO_RETRO_LEVEL_SELECTION;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PLAY, OnCrossFadeCallback, null, true);
    }

    public void GoToPauseMenu() {
        GoToPauseMenu(false);
    }

    /// <summary>
    /// With now set to true, the state switches at once without a fade; otherwise the pause screen
    /// fades in and OnCrossFade applies the state.
    /// </summary>
    public void GoToPauseMenu(bool now) {
        if (now) {
            SetState(GameState.GAME_STATE_PAUSE_MENU, true);
        } else {
            m_task = GameTask.TASK_GOTO_PAUSE_MENU;
            m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PAUSE, OnCrossFadeCallback, null);
        }
    }

    /// <summary>
    /// Fades to options. The pause-menu branch of OnCrossFade turns the task into
    /// GAME_STATE_OPTIONS.
    /// </summary>
    public void GoToOptions() {
        m_task = GameTask.TASK_GOTO_OPTIONS;
        m_oGui.SetScreen(UserInterface.eScreens.SCREEN_OPTIONS, OnCrossFadeCallback, null);
    }

    public void GoToUpgrade() {
    }

    /// <summary>
    /// With no level loaded, the last level, id and respawn entry are read back from the progress
    /// and loaded without the start screen. With a level loaded, it switches to the
    /// continue-loading state, which keeps the level as it is.
    /// </summary>
    public void ContinueGame() {
        if (GetCurrentLevel() == null) {
            m_currentLevelName = GetGameProgress().GetCurrentLevelName();
            m_currentLevelId = GetGameProgress().GetCurrentLevelId();
            m_entryId = GetGameProgress().GetRespawnEntryId();
            m_showStartScreen = false;
            SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
        } else {
            SetState(GameState.GAME_STATE_LOADING_CONTINUE_LEVEL, true);
        }
    }

    /// <summary>
    /// Makes a checkpoint the respawn point, both for this session and in the saved progress.
    /// </summary>
    public void SetLevelEntryId(int id) {
		m_entryId = id;
		GetGameProgress().SetCheckpointActivated(id);
		GetGameProgress().SetRespawnEntryId(id);
    }

    /// <summary>
    /// Ignored while fading. With lives left, the start screen is prepared with one life fewer
    /// before the life is taken; for example, 3 lives shows 2. The walk is stopped, collected
    /// diamonds are reset and a restart is queued. At 0 lives the game-over path runs instead.
    /// </summary>
    public void RestartCurrentLevel() {
        if (m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE) {
            if (GetGameProgress().GetLives() > 0)
            {
                m_menu.SetLevelStartScreen(GetGame().GetCurrentLevelId(), GetGame().GetGameProgress().GetLives() - 1);
                GetGameProgress().UpdateLives(-1);
                GetCurrentLevel().StopWalking();
                GetGameProgress().ResetCollectedDiamonds();
                m_task = GameTask.TASK_RESTART_LEVEL;
            }
            else
            {
                m_menu.ShowGameOverScreen();
                OnGameOver();
                GetGameProgress().OnGameOver();
                GetCurrentLevel().OnGameOver();
                m_task = GameTask.TASK_GOTO_GAME_OVER_SCREEN;
            }

            m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
        }
    }

    /// <summary>
    /// Forgets the parent level, so a game over never returns into a sub-level's parent.
    /// </summary>
    void OnGameOver()
    {
        m_parentLevelName = "";
        m_parentLevelId = "";
        m_parentLevelRedDiamondsCollected = 0;
        m_parentLevelRedDiamondCount = 0;
    }

    public void TogglePause() {
        m_paused = !m_paused;
    }

    public bool IsPaused() {
        return m_paused;
    }

    public GianaLevel GetCurrentLevel() {
        return m_level;
    }

    /// <summary>
    /// Progress always comes from the current profile, which Start selects before anything reads
    /// it.
    /// </summary>
    public GameProgress GetGameProgress() {
        return GetCurrentProfile().GetGameProgress();
    }

    public MenuManager GetMenu() { return m_menu; }
    public void SetMenu(MenuManager m) { this.m_menu = m; }

    private MenuManager m_menu;

    /// <summary>
    /// The "Init" key in PlayerPrefs marks that a profile has been saved before.
    /// </summary>
    bool ProfileExitsts() {
        if (PlayerPrefs.HasKey("Init"))
            return true;

        return false;
    }

    /// <summary>
    /// Writes profile 0 only. A missing entry is logged rather than thrown.
    /// </summary>
    public void SaveProfileData() {
        if (m_profiles != null)
        {
            try
            {
                Profile profile = m_profiles[0];
                profile.Write();
            }
            catch (KeyNotFoundException e)
            {
                Debug.Log(e.ToString());
            }
        }
    }

    void LoadProfile() {
        m_profiles[0].Read();
    }

    /// <summary>
    /// An unknown id leaves the current profile unchanged.
    /// </summary>
    void SelectProfile(int id) {
        if (m_profiles.ContainsKey(id)) {
            m_currentProfile = m_profiles[id];
        }
    }

    /// <summary>
    /// Inside a sub-level this returns the parent's id, so the start screen and other callers show
    /// the parent's level id.
    /// </summary>
    public string GetCurrentLevelId() {
		if (GetCurrentLevel() != null && GetCurrentLevel().IsSubLevel()) {
            return m_parentLevelId;
        }
        return m_currentLevelId;
    }

    string GetLastParentLevelId() {
        return m_lastParentLevelId;
    }

    void SetLastParentLevelId(string id) {
        m_lastParentLevelId = id;
    }

    public string GetCurrentLevelName() {
        return m_currentLevelName;
    }

    public Profile GetCurrentProfile() {
        return m_currentProfile;
    }

    public GameServices GetGS() {
        return m_gameservice;
    }

    public WorldMap GetWorldMap() { return m_worldMap; }

    public bool IsFirstStart() {
        return m_firstStart;
    }

    public void OpenBrowserMoreApps() {
        Application.OpenURL("http://www.ralletec.de/bmmoreapps.html");
    }

    public void OpenBrowserAppStoreGiana() {
    }

    public void OpenBrowserShop() {
    }

    /// <summary>
    /// Sets the localization language, loads the matching text file, sets the user-interface
    /// language prefix and refreshes a loaded level's texts. For "se" or any other unlisted code no
    /// file is loaded, so the previously loaded texts stay, while the language and prefix still
    /// change.
    /// </summary>
    public void LoadLanguage(string langCode) {
        Texts txt = Texts.GetTexts();
        Localization.instance.currentLanguage = langCode;
        string langfilename = "texts/";
        if (langCode == LANGUAGE_EN) {
            txt.Load(langfilename + "english");
        }
        else if (langCode == LANGUAGE_FR) {
            txt.Load(langfilename + "french");
        }
        else if (langCode == LANGUAGE_IT) {
            txt.Load(langfilename + "italian");
        }
        else if (langCode == LANGUAGE_DE) {
            txt.Load(langfilename + "german");
        }
        else if (langCode == LANGUAGE_ES) {
            txt.Load(langfilename + "spanish");
        }

        UserInterface.SetLanguagePrefix(langCode);

        if (m_level) {
            m_level.ReloadTexts();
        }
    }

    /// <summary>
    /// Completion markers read by Update's loading states.
    /// </summary>
    void LoadingLevelCompleted() {
        Debug.Log("LoadingLevelCompleted");
        m_levelLoadingCompleted = true;
    }

    void LoadingMapCompleted() {
        m_mapLoadingCompleted = true;
    }

    void ReloadingLevelTexturesCompleted() {
        m_reloadingLevelCompleted = true;
    }

    bool IsLite() {
        return s_liteVersion;
    }

    void FinishLevel() {
    }

    /// <summary>
    /// Maps the device language to one of the supported codes; any language other than German,
    /// French, Italian or Spanish gives English.
    /// </summary>
    string GetSystemLanguage() {
        if (Application.systemLanguage == SystemLanguage.German) {
            return LANGUAGE_DE;
        }
        else if (Application.systemLanguage == SystemLanguage.French) {
            return LANGUAGE_FR;
        }
        else if (Application.systemLanguage == SystemLanguage.Italian) {
            return LANGUAGE_IT;
        }
        else if (Application.systemLanguage == SystemLanguage.Spanish) {
            return LANGUAGE_ES;
        }
        else {
            return LANGUAGE_EN;
        }
    }

    /// <summary>
    /// Unloads unreferenced assets first, then forces a garbage collection and waits for
    /// finalizers, so memory freed by both steps is reclaimed before the next load.
    /// </summary>
    public static void FreeUnusedResources() {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
    }

    public GameState GetState() { return m_state; }

    /// <summary>
    /// True whenever the user interface reports any fade state other than none; StartLevel and
    /// RestartCurrentLevel use the same test to ignore calls during a fade.
    /// </summary>
    public bool IsFading() {
        if (m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only the soda and bubble keys are tracked; any other key value is ignored.
    /// </summary>
    public void SetKeyVisible(int key, bool val)
    {
        if (key == (int)DPadKey.KEY_SODA)
        {
            m_SodaGadgetKey = val;
            return;
        }

        if (key == (int)DPadKey.KEY_BUBBLE)
        {
            m_BubbleGadgetKey = val;
            return;
        }
    }

    /// <summary>
    /// Reports false for every key other than soda and bubble.
    /// </summary>
    public bool IsKeyVisible(int key)
    {
        if (key == (int)DPadKey.KEY_SODA)
        {
            return m_SodaGadgetKey;
        }

        if (key == (int)DPadKey.KEY_BUBBLE)
        {
            return m_BubbleGadgetKey;
        }
        return false;
    }

    public bool IsLowRes() { return false; }
}
