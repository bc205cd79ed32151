/*
 * Runs one tile-based platform level: it loads shared prefabs, reads the level's XML properties,
 * turns the block map into collision data and special block objects, and then drives the per-frame
 * loop of timer, delayed brick destruction, bullets and camera. Parse, with the base class
 * parsing, must run before Start, because Start uses the camera hook that Parse creates. Start
 * spawns Giana at the entry checkpoint and restores saved red diamonds. UpdateTimed runs only
 * after StartLevel has set m_levelStarted. Pad and swipe callbacks drive Giana directly, and
 * CollisionBlock handles every block hit: it picks an outcome from the collision kind, block type
 * and block parameter, then removes tiles, awards diamonds and score, spawns effects or schedules
 * the secret-level transfer.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game loop :)
/// </summary>
public class GianaLevel : TiledLevel, DPadListener
{
	/// <summary>
	/// Static flag raised in Start when a level begins running; Release does not clear it.
	/// </summary>
	public static bool s_active = false;

	private const float ATMOSOUND_VOLUME = 0.4f;

	/// <summary>
	/// Edge of one grid cell in level pixels; grid coordinates are multiplied by it to get pixel
	/// positions, so column 5 starts at x 160.
	/// </summary>
	public const int TILE_SIZE = 32;
	/// <summary>
	/// Radius in level pixels used by IsHeroNear; the hero counts as near only when the
	/// straight-line distance is strictly below it.
	/// </summary>
	private const float SOUND_DISTANCE = 275;

	private const int TILEINDEX_ORIGINAL_DIAMOND_BLUE = 3;
	private const int FIXED_TILEINDEX_DIAMOND_RED = 5;

	public Giana m_giana;
	private DPadController m_dPad;
	private CameraHook m_cameraHook;
	private HorizonManager m_Horizon;

	/// <summary>
	/// Set to true by LoadClassicHorizon and to false by LoadNewHorizonAsync.
	/// </summary>
	private bool IsClassicHorizon { get; set; }

	/// <summary>
	/// These three maps are keyed by x + y * width of the block's origin cell, taken from the
	/// library element. SetupBlocksData fills them with at most one object per key, and
	/// CollisionBlock looks them up with m_gridWidth as the row width.
	/// </summary>
	private Dictionary<uint, DiamondWallBlock> m_diamondWallBlocks = new Dictionary<uint, DiamondWallBlock>();
	private Dictionary<uint, InvisibleWarpBlock> m_invisibleWarpBlocks = new Dictionary<uint, InvisibleWarpBlock>();
	private Dictionary<uint, CrumblingBridge> m_crumblingBridges = new Dictionary<uint, CrumblingBridge>();

	/// <summary>
	/// Copied from GfxManager in Start; UpdateCamera multiplies level-pixel offsets by it to get
	/// the transform position.
	/// </summary>
	public float m_pixelScale;
	/// <summary>
	/// Vertical shift added to the level transform: the scale times half the 768-pixel target
	/// height.
	/// </summary>
	private float m_levelOffsetY;
	/// <summary>
	/// Actual screen aspect divided by 4:3. For 1920x1080 it is 1920 / (1080 * 1.3333) = 1.333, so
	/// m_pixelScreenWidth becomes 1365 while the height stays 768.
	/// </summary>
	private float m_aspectRatioOffset;

	private int m_screenWidth;
	private int m_screenHeight;

	/// <summary>
	/// Visible width in level pixels. It is recomputed from the aspect ratio in Start and whenever
	/// the resolution changes, so it exceeds 1024 on screens wider than 4:3.
	/// </summary>
	public int m_pixelScreenWidth = 1024;
	public int m_pixelScreenHeight = 768;

	/// <summary>
	/// The same list instance is handed to Giana in Start, so objects added or removed here are
	/// seen by her too.
	/// </summary>
	private List<LevelObject> m_gameObjects = new List<LevelObject>();
	private List<Enemy> m_enemies = new List<Enemy>();
	private List<Bullet> m_bullets = new List<Bullet>();
	private List<TutorialSignBalloon> m_ballons = new List<TutorialSignBalloon>();

	private const int TARGET_SCREEN_WIDTH = 1024;
	private const int TARGET_SCREEN_HEIGHT = 768;

	private const int LEVEL_PIXELOFFSET_Y = 384;

	private const float ASPECT_RATIO = 1.3333334f;

	public const int GIANA_TWO_BLOCK_HIT_RANGE = 10;

	/// <summary>
	/// The one instance returned by GetScreenRect; every call overwrites its corners from the
	/// current level position.
	/// </summary>
	private AARect m_screenRect = new AARect();

	private Material rockMaterial;
	/// <summary>
	/// Whole second of the level timer at which the last countdown alert played, so each second
	/// alerts at most once.
	/// </summary>
	private int m_timeoutAlertTick = 15;

	// game state
	private bool m_isWalkingLeft;
	/// <summary>
	/// Walking flags are exclusive: pressing or swiping one direction clears the other.
	/// OnPadRelease reads them to decide when to stop Giana.
	/// </summary>
	private bool m_isWalkingRight;

	// world freeze effect
	private bool m_worldFreezed;

	//gem sound toggle
	bool m_diamondSoundCounter = false;

	/// <summary>
	/// Built in Parse as "music_" plus the map's music property and played by PlayLevelTrack.
	/// </summary>
	private string m_musicName;

	/// <summary>
	/// Set in CreateNewGameObject when the map holds an atmosound object; StartLevel loops it only
	/// when it is non-null.
	/// </summary>
	private string m_atmoSound;

	/// <summary>
	/// Latch that plays the timeout sound once per level run.
	/// </summary>
	private bool m_timeoutSoundPlayed;

	private Hud m_hud;
	private string m_levelName;

	/// <summary>
	/// Seconds left on the clock; it never goes below zero.
	/// </summary>
	public int m_time;
	/// <summary>
	/// Total red diamonds in the level, derived in SetupBlocksData. It stays 0 in classic mode
	/// levels.
	/// </summary>
	public uint m_redDiamondCount;
	/// <summary>
	/// Red diamonds picked up so far; IsPerfect compares it with m_redDiamondCount.
	/// </summary>
	public uint m_redDiamonds;

	// non saveable
	private int m_entryId;
	/// <summary>
	/// Level time limit in seconds from the map, forced to 100 in classic mode levels.
	/// </summary>
	private uint m_timelimit;
	/// <summary>
	/// Elapsed play time in milliseconds, summed from the per-frame deltas in UpdateTimed.
	/// </summary>
	private long m_levelTimer;

	/// <summary>
	/// Pending wall destructions: the key is the block's origin cell as x + m_gridWidth * y and the
	/// value is the milliseconds left. DestroyNormalWallBlockAt sets it to 200 and UpdateTimed
	/// counts it down.
	/// </summary>
	private Dictionary<int, int> m_brickDestroyTimer = new Dictionary<int, int>();

    /// <summary>
    /// Top-left corner of the visible area in level pixels, clamped by UpdateCamera.
    /// </summary>
    private Vector2 m_levelPos = new Vector2(0, 0);

	// non gamestate
	private string m_startedFrom;
	private bool m_isSubLevel;
	/// <summary>
	/// System time in milliseconds at which an invisible warp block was hit; 0 means no transfer is
	/// pending.
	/// </summary>
	private long m_transferToSecretLevel;
	private string m_secretLevelId;
	private string m_secretLevelName;
	private bool m_classicModeLevel;
	private bool m_startLevel;

	/// <summary>
	/// True only while a horizon object is loaded; it gates the horizon offset in UpdateCamera and
	/// its release.
	/// </summary>
	private bool m_ishorizon = false;

	private string m_horizon;
	private string m_horizonfile;

	Game m_game;

	/// <summary>
	/// Found by the ExitFlag tag in Start. Its "perfect" state is set once all red diamonds are
	/// collected, or when the level has none.
	/// </summary>
	private LevelObject m_exitFlag;

	string m_levelSpecifier;

	HudLayer m_hudLayer;

	ForegroundLayerSprite m_fgLayerSprite;

	//Prefab Levelelemente
    public Texture particlePrefab = new Texture();

    public Texture smallParticlePrefab = new Texture();

    private GameObject rockPrefab;
    private Material rockPrefabMaterial;

    private List<GameObject> LoadedPrefabs = new List<GameObject>();
    /// <summary>
    /// Block-effect templates that StartBlockEffectAnim looks up by GameObject name, so a
    /// template's name must match the animation name passed in.
    /// </summary>
    private List<GameObject> BlockPrefabs = new List<GameObject>();

    private GameObject diamondexitPrefab;
    private GameObject ballPrefab;

    private GameObject flarePrefab;

    /// <summary>
    /// Loads every prefab and texture once, before Start and Parse use them.
    /// </summary>
    private void Awake()
    {
        //Particle Prefabs Bundled
        particlePrefab = (Texture) Resources.Load("levels/sprites/particle", typeof(Texture));
        smallParticlePrefab = (Texture)Resources.Load("levels/sprites_small/particle", typeof(Texture));

        //Misc Other Prefabs
        rockPrefab = (GameObject)Resources.Load("prefabs/rock", typeof(GameObject));
        rockPrefabMaterial = (Material)Resources.Load("Material_Rock");

        diamondexitPrefab = (GameObject)Resources.Load("prefabs/diamondexit", typeof(GameObject));
        ballPrefab = (GameObject)Resources.Load("prefabs/ball", typeof(GameObject));
        flarePrefab = (GameObject)Resources.Load("prefabs/flare", typeof(GameObject));

        //Replaced Objs
        UnityEngine.Object[] objects = Resources.LoadAll("effects/", typeof(GameObject));

        // Every GameObject under the effects resource folder is kept for the level's lifetime.
        for (int i = 0; i < objects.Length; i++)
        {
            LoadedPrefabs.Add(objects[i] as GameObject);
        }

        //Block Prefabs
        objects = Resources.LoadAll("BlockAnimations/Prefabs/", typeof(GameObject));

        // Each block animation asset is also instantiated once with an AutoDestroy timer of 2; the
        // list keeps the asset itself, not that temporary instance.
        for (int i = 0; i < objects.Length; i++)
        {
            GameObject gmb = UnityEngine.Object.Instantiate(objects[i]) as GameObject;
            AutoDestroy ad = gmb.AddComponent<AutoDestroy>();
            ad.DestroyTimer = 2;
            BlockPrefabs.Add(objects[i] as GameObject);
        }
    }

    /// <summary>
    /// Stores the level name and the checkpoint id that Start uses to place Giana; levelId is not
    /// stored.
    /// </summary>
    public void Init(string levelName, string levelId, int entryId)
    {
        m_levelName = levelName;
        m_entryId = entryId;
    }

    private int m_nLevelDebugOffsetX = 0;
    private int m_nLevelDebugOffsetY = 0;

    /// <summary>
    /// Sets up the screen metrics, spawns Giana and the HUD, and decides the exit flag's initial
    /// state. Parse must already have run, because m_cameraHook is created there.
    /// </summary>
    public void Start()
    {
        m_nLevelDebugOffsetX = 0;
        m_nLevelDebugOffsetY = 0;
        s_active = true;
        m_pixelScale = GfxManager.m_pixelScale;
        m_levelOffsetY = m_pixelScale * LEVEL_PIXELOFFSET_Y;
        m_screenWidth = Screen.width;
        m_screenHeight = Screen.height;

        // Derives the aspect factor from the real screen: the height times 4:3 gives the width a
        // 4:3 screen would have, and the real width is divided by it.
        float aspectratio = m_screenHeight * ASPECT_RATIO;
        aspectratio = m_screenWidth / aspectratio;
        m_aspectRatioOffset = aspectratio;
        m_pixelScreenWidth = (int)(m_aspectRatioOffset * (float)TARGET_SCREEN_WIDTH);
        m_pixelScreenHeight = TARGET_SCREEN_HEIGHT;

        // create giana and camera
        GameObject giana = CreateNewGameObject("giana", "giana", null);
        Giana obj = giana.GetComponent<Giana>();
        obj.InitAwake();
        // Places Giana at the checkpoint whose id equals m_entryId; GetEntry yields null when no
        // such checkpoint exists.
        obj.Respawn(GetEntry(m_entryId));
        obj.transform.parent = transform;
        m_giana = obj;
        m_game = Game.GetGame();

        // Camera focus must be set before UpdateCamera runs, since it reads the hook's position.
        m_cameraHook.SetFocus(obj);

        obj.SetGameObjects(m_gameObjects);
        m_hudLayer = HudLayer.Create();
        m_hud = Game.GetGame().GetMenu().ShowHud();
        m_hud.UpdateHud();

        // A level with no red diamonds shows the exit flag as perfect from the start, except in
        // levels whose name contains "classicmode".
        GameObject exitFlag = GameObject.FindGameObjectWithTag("ExitFlag");
        if (exitFlag != null)
        {
            m_exitFlag = exitFlag.GetComponent<LevelObject>();
            if (m_exitFlag != null && m_redDiamondCount == 0 && !m_levelName.Contains("classicmode"))
            {
                m_exitFlag.m_defaultAnim = "perfect";
            }
        }

        // At a classic respawn point, red diamonds collected earlier in the run are counted again
        // and their tiles removed, so they cannot be collected twice. The flag turns perfect if
        // the restored count equals the level total. At any other entry point, the stored
        // red-diamond state is reset instead.
        if (IsClassicRespawnPoint(m_entryId))
        {
            List<Rect> redDias = Game.GetGame().GetGameProgress().GetCollectedRedDiamonds();
            for (int i = 0; i < redDias.Count; i++)
            {
                m_redDiamonds++;
                RemoveBlock(redDias[i], true);
            }

            if (m_exitFlag != null && m_redDiamondCount == redDias.Count &&
                !m_levelName.Contains("classicmode"))
            {
                m_exitFlag.m_defaultAnim = "perfect";
            }

            m_hud.UpdateRedDiamonds();
        }
        else
        {
            Game.GetGame().GetGameProgress().ResetRedDiamondsState();
        }

        // Giana's InitStart is called last, after the HUD, the exit flag and the restored diamonds
        // are in place.
        obj.InitStart();
    }

    /// <summary>
    /// Nothing advances unless the game is in the play state, not paused, and StartLevel has
    /// already run.
    /// </summary>
    public void Update()
    {
        if (Game.GetGame().GetState() != Game.GameState.GAME_STATE_PLAY)
            return;

        // Smoothed frame time in whole milliseconds; 0.0166 s becomes 16.
        int delta = (int)(Time.smoothDeltaTime * 1000);
        if (!Game.GetGame().IsPaused())
        {
            if (m_levelStarted)
                UpdateTimed(delta);
        }
    }

    public void SetHudLayer(HudLayer h)
    {
        m_hudLayer = h;
    }

    /// <summary>
    /// Per-frame step: resolution check, clock and timeout, secret-level transfer, delayed brick
    /// removal, bullets, then camera. The camera runs last, so it sees the positions produced by
    /// the earlier steps.
    /// </summary>
    public void UpdateTimed(int delta)
    {
        // auto detect screen resolution change
        if (m_screenWidth != Screen.width || m_screenHeight != Screen.height)
        {
            // On a resolution change the width factor is recomputed the same way as in Start; the
            // height stays 768.
            m_screenWidth = Screen.width;
            m_screenHeight = Screen.height;
            float aspectratio = m_screenHeight * ASPECT_RATIO;
            aspectratio = m_screenWidth / aspectratio;
            m_aspectRatioOffset = aspectratio;
            m_pixelScreenWidth = (int)(m_aspectRatioOffset * (float)TARGET_SCREEN_WIDTH);
        }

        // update time
        m_levelTimer += delta;

        int old = m_time;
        // Remaining seconds use whole elapsed seconds. With a limit of 100 and a timer of 37500
        // ms, m_time is 63. The HUD is refreshed only when that value changes.
        m_time = Math.Max(0, (int)m_timelimit - (int)(m_levelTimer / 1000));
        if (m_time != old)
        {
            m_hud.UpdateTime();
        }

        // With a limit of 100, the timeout sound plays once the timer reaches 101000 ms, and the
        // level restarts once it reaches 102000 ms.
        if (m_levelTimer >= ((m_timelimit + 1) * 1000))
        {
            if (!m_timeoutSoundPlayed)
            {
                m_timeoutSoundPlayed = true;
                Managers.AudioPlayer.PlaySound("timeout");
            }

            if (m_levelTimer >= ((m_timelimit + 2) * 1000))
            {
                Game.GetGame().RestartCurrentLevel();
            }
        }
        else
        {
            // In the last 19 seconds an alert plays once per new whole second. When 10 or fewer
            // seconds remain, the count is appended: with a limit of 100 at 92000 ms, the tick is
            // 92 and "timeout_alert8" plays.
            if (m_levelTimer >= ((m_timelimit - 19) * 1000) && m_timeoutAlertTick != m_levelTimer / 1000)
            {
                m_timeoutAlertTick = (int)(m_levelTimer / 1000);
                string alertMessage = "timeout_alert";
                if (m_timelimit - m_timeoutAlertTick <= 10)
                    alertMessage = alertMessage + Convert.ToString(((int)m_timelimit - m_timeoutAlertTick));
                Managers.AudioPlayer.PlaySound(alertMessage);
            }
        }

        // The transfer waits 1.5 s after the warp block hit, and m_transferToSecretLevel is
        // cleared first so it runs once.
        if (m_transferToSecretLevel != 0)
        {
            if (m_secretLevelName != string.Empty && m_secretLevelId != string.Empty && (Util.GetSystemTime() - m_transferToSecretLevel) > 1500)
            {
                m_transferToSecretLevel = 0;
                // A classic mode secret level unlocks three retro levels and starts at once. Any
                // other secret level is unlocked if locked, the current level is marked finished,
                // and control returns to the map with the secret level as the last played.
                if (m_secretLevelName.Contains("classicmode"))
                {
                    Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode26");
                    Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode27");
                    Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode28");
                    Game.GetGame().StartLevel(m_secretLevelName, m_secretLevelId, 0, false);
                }
                else
                {
                    if (Game.GetGame().GetGameProgress().CheckLevelStatus(m_secretLevelId) ==
                        GameProgress.LevelStatus.LEVEL_LOCKED)
                    {
                        Game.GetGame().GetGameProgress().SetLevelStatus(m_secretLevelId,
                                                                        GameProgress.LevelStatus.LEVEL_UNLOCKED);
                    }
                    Game.GetGame().GetGameProgress().SetLevelFinished(Game.GameTaskParam.LEVEL_FINISHED, false);
                    GameProgress.LastPlayedId = m_secretLevelId;
                    Game.GetGame().GoToMap();
                }
            }
        }

        // update bricks and gimmicks
        List<int> doneList = new List<int>();
        // The timers are copied into a new dictionary, because writing to m_brickDestroyTimer
        // while enumerating it would throw.
        var newDict = new Dictionary<int, int>();
        foreach (var keyValue in m_brickDestroyTimer)
        {
            int newValue = keyValue.Value - delta;
            newDict[keyValue.Key] = newValue;
            if (newValue < 0)
            {
                // An expired key is decoded back to grid coordinates, and a 3x2 wall is removed
                // there. With a grid width of 200, key 1005 gives x 5 and y 5.
                RemoveBlock(new Rect(keyValue.Key % m_gridWidth, keyValue.Key / m_gridWidth, 3, 2), true);
                doneList.Add(keyValue.Key);
            }
        }

        // The expired keys are removed only after the swap, so a removed brick does not fire again
        // on the next frame.
        m_brickDestroyTimer = newDict;
        for (int i = 0; i < doneList.Count; ++i)
        {
            m_brickDestroyTimer.Remove(doneList[i]);
        }

        UpdateBullets(delta);

        UpdateCamera(delta);
    }

    bool m_levelStarted = false;

    /// <summary>
    /// The first call snaps every registered game object with CorrectPosition(0). Music starts 1.2
    /// s later through Invoke, which finds PlayLevelTrack by name, so renaming that method silences
    /// the music.
    /// </summary>
    public void StartLevel()
    {
        if (!m_levelStarted)
        {
            for (int i = 0; i < m_gameObjects.Count; ++i)
            {
                m_gameObjects[i].CorrectPosition(0);
            }
        }

        // Play track
        Invoke("PlayLevelTrack", 1.2f);

        // The atmosphere sound loops and is set to a fixed volume of 0.4.
        if (m_atmoSound != null)
        {
            AudioSource atmosound = Managers.AudioPlayer.PlayMultiSound(m_atmoSound, true);
            if (atmosound != null)
            {
                atmosound.volume = ATMOSOUND_VOLUME;
            }
        }

        // Giana's collider is enabled only here, so she takes part in physics only once the level
        // has started.
        m_giana.GetComponent<Collider2D>().enabled = true;

        // Opens the gate in Update, so UpdateTimed starts running from the next frame.
        m_levelStarted = true;
    }

    private void PlayLevelTrack()
    {
        Managers.AudioPlayer.PlayTrack(m_musicName);
    }

	/// <summary>
	/// Tears down the level-specific objects and the HUD, resets the virtual pad, and closes the
	/// UpdateTimed gate.
	/// </summary>
	public void Release()
	{
		if (m_ishorizon && m_Horizon != null)
		{
			m_Horizon.Release();
		}
		// rockMaterial is the material asset loaded in Awake; Parse assigned it a tile texture,
		// which is cleared here.
		rockMaterial.mainTexture = null;

		if (m_hudLayer != null)
		{
			Destroy(m_hudLayer.gameObject);
		}

		Game.GetGame().GetMenu().HideHud();

		// The reset applies only when the controller's runtime type is exactly
		// VirtualDpadController, not a subclass.
		if (Game.GetGame().MyController.GetType().Equals(typeof(VirtualDpadController)))
		{
			VirtualDpadController dpad = (VirtualDpadController)Game.GetGame().MyController;
			dpad.Reset();
		}

		if (m_fgLayerSprite != null)
		{
			Destroy(m_fgLayerSprite.gameObject);
		}

		m_levelStarted = false;
	}

	/// <summary>
	/// classicmode is read before base.Parse, so m_classicModeLevel is already set while base
	/// parsing runs.
	/// </summary>
	public override void Parse(XMLNode node)
	{
		string classicMode = TiledManager.Instance.ParseXmlProperty(node, "classicmode");
		m_classicModeLevel = Convert.ToBoolean(classicMode);

		base.Parse(node);

		m_levelSpecifier = TiledManager.Instance.ParseXmlProperty(node, "levelspecifier");
		string horizon = TiledManager.Instance.ParseXmlProperty(node, "horizon");
		string music = TiledManager.Instance.ParseXmlProperty(node, "music");
		string timelimit = TiledManager.Instance.ParseXmlProperty(node, "timelimit");

		ParseForegroundLayerSprite(node);

		// read timelimit
		int time = Convert.ToInt32(timelimit);
		// A missing timelimit property converts to 0, and a non-numeric one makes Convert.ToInt32
		// throw.
		m_timelimit = (uint)time;
		m_time = (int)m_timelimit;
		if (m_classicModeLevel)
		{
			m_timelimit = 100;
			m_time = (int)m_timelimit;
		}
		// Only the prefix is added here; the track name must exist in the audio player under
		// "music_" plus the property value.
		m_musicName = "music_" + music;

		// create dpad controller
		GameObject controllerobj = new GameObject("DPadController");
		// The pad is the game's shared controller with this level as its listener. The new
		// GameObject under the level only carries the CameraHook added below.
		DPadController instance = Game.GetGame().MyController;
		Game.GetGame().MyController.SetListener(this);
		controllerobj.transform.parent = transform;
		m_dPad = instance;

		// The horizon path is kept as "levels/shared/horizon/" plus the name. The 3D horizon loads
		// from "3d Horizons/" plus the name, unless the name is black_background or the profile
		// disables horizons.
		m_ishorizon = Game.GetGame().GetCurrentProfile().HorizonEnabled();

		string horizonfile = "levels/shared/horizon/";

		m_horizonfile = horizon;
		horizonfile += horizon;
		m_horizon = horizonfile;

		if (horizon != "black_background" && m_ishorizon)
		{
			LoadNewHorizon();
		}
		else
		{
			m_ishorizon = false;
		}

		// create camera hook
		m_cameraHook = controllerobj.AddComponent<CameraHook>();

		rockMaterial = rockPrefabMaterial;

		string tilePath;

		// Low-resolution games take the tile texture from the shared_small folder, and
		// high-resolution games from shared, chosen by the level specifier.
		if (Game.GetGame().IsLowRes())
		{
			tilePath = "levels/shared_small/" + m_levelSpecifier;
		}
		else
		{
			tilePath = "levels/shared/" + m_levelSpecifier;
		}

		rockMaterial.mainTexture = (Texture)Resources.Load(tilePath);

		// Both calls are inherited and run after the tile texture is set.
		SetLevelColor(m_levelSpecifier);

		SetLevelObjects();
	}

	/// <summary>
	/// Builds a horizon through HorizonManager.Create and loads it from m_horizon, the full shared
	/// path.
	/// </summary>
	void LoadClassicHorizon()
	{
		m_Horizon = HorizonManager.Create();
		m_ishorizon = true;
		m_Horizon.Load(m_horizon);
		IsClassicHorizon = true;
	}

	void LoadNewHorizon()
	{
		StartCoroutine(LoadNewHorizonAsync());
	}

	/// <summary>
	/// All the work runs synchronously before the single yield, so the horizon exists by the time
	/// LoadNewHorizon returns.
	/// </summary>
	private IEnumerator LoadNewHorizonAsync()
	{
		GameObject go = (GameObject) Instantiate(Resources.Load("3d Horizons/" + m_horizonfile));
		m_ishorizon = true;
		m_Horizon = go.GetComponent<HorizonManager>();

		IsClassicHorizon = false;

		yield return null;
	}

	void SwitchHorizon()
	{

	}

	/// <summary>
	/// Every touch is forwarded unchanged to the pad controller, which reports keys back through
	/// OnPadPress and OnPadRelease.
	/// </summary>
	public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
	{
		m_dPad.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex, realposition);
	}

	/// <summary>
	/// An object of type atmosound only records its sound name and returns null, so no GameObject
	/// is created for it.
	/// </summary>
	protected override GameObject CreateNewGameObject(string name, string type, XMLNode objNode)
	{
		if (type == "atmosound")
		{
			string atmosound = "atmosound_";
			atmosound += GetXmlProperty(objNode, "type");
			m_atmoSound = atmosound;
            return null;
        }

        // Other types load the prefab at "prefabs/" plus the type. A missing prefab is logged and
        // null returned, and the node is parsed only when one is given, as it is not for Giana.
        string path = "prefabs/" + type;
        GameObject prefab = (GameObject) Resources.Load(path, typeof (GameObject));
        if (prefab == null)
        {
            Debug.Log("Object Type " + type + " not found!");
            return null;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        obj.name = name;
        LevelObject levelObjScript = obj.GetComponent<LevelObject>();
        if (objNode != null)
        {
            levelObjScript.Parse(objNode);
        }
        return obj;
	}

	/// <summary>
	/// Returns the first Respawn-tagged object whose Checkpoint id matches, or null.
	/// </summary>
	private GameObject GetEntry(int nId)
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Respawn");
		foreach (GameObject obj in objs)
		{
			Checkpoint cp = obj.GetComponent<Checkpoint>();
			if (cp != null && cp.GetId() == nId)
			{
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetEntry; it returns false when no checkpoint matches.
	/// </summary>
	private bool IsClassicRespawnPoint(int nId)
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Respawn");
		foreach (GameObject obj in objs)
		{
			Checkpoint cp = obj.GetComponent<Checkpoint>();
			if (cp != null && cp.GetId() == nId)
			{
				return cp.IsClassicRespawnPoint();
			}
		}
		return false;
	}

	/// <summary>
	/// Input is ignored while the level start screen shows. All keys sit inside the null check on
	/// Giana, including fire, soda and bubble, which are tested independently of the movement
	/// chain.
	/// </summary>
	public void OnPadPress(DPadKey key)
	{
		if (!Game.GetGame().GetMenu().IsLevelStartScreenShowing)
		{
			if (m_giana != null)
			{
				if (key == DPadKey.KEY_LEFT)
				{
					m_giana.MoveLeft();
					m_isWalkingRight = false;
					m_isWalkingLeft = true;
				}
				else if (key == DPadKey.KEY_RIGHT)
				{
					m_giana.MoveRight();
					m_isWalkingRight = true;
					m_isWalkingLeft = false;
				}
				else if (key == DPadKey.KEY_LOOKUP)
				{
					m_giana.LookUp(-20);
				}
				else if (key == DPadKey.KEY_LOOKDOWN)
				{
					m_giana.LookDown(20);
				}
				else if (key == DPadKey.KEY_JUMP)
				{
					m_giana.JumpStart();
				}
			if (key == DPadKey.KEY_FIRE)
			{
				if (m_giana != null)
                    {
                        m_giana.Shoot();
                    }
             }
			if (key == DPadKey.KEY_SODA)
			{
			        m_giana.ActivateSoda();
			}
			if (key == DPadKey.KEY_BUBBLE)
			{
				m_giana.ActivateBubble();
			}
			}
		}
	}

	/// <summary>
	/// Movement stops only when neither direction flag remains. Hold right, press left (the right
	/// flag clears), then release right: Giana keeps walking left until left is released.
	/// </summary>
	public void OnPadRelease(DPadKey key)
	{
		if (m_giana == null)
			return;

		if (key == DPadKey.KEY_LEFT)
		{
			m_isWalkingLeft = false;
			if (!m_isWalkingLeft && !m_isWalkingRight)
			{
				m_giana.MoveStop();
			}
		}
		else if (key == DPadKey.KEY_RIGHT)
		{
			m_isWalkingRight = false;
			if (!m_isWalkingLeft && !m_isWalkingRight)
			{
				m_giana.MoveStop();
			}
		}
		else if (key == DPadKey.KEY_LOOKUP)
		{
			m_giana.LookEnd();
		}
		else if (key == DPadKey.KEY_LOOKDOWN)
		{
			m_giana.LookEnd();
		}
		else if (key == DPadKey.KEY_JUMP)
		{
			// A failure in JumpStop is logged rather than allowed to abort input handling.
			try
			{
				m_giana.JumpStop();
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}
		else if (key == DPadKey.KEY_ESCAPE)
		{
			// Escape and pause both go through the HUD's pause button.
			Game.GetGame().GetMenu().GetHud().SimulatePauseClick();
		}
		else if (key == DPadKey.KEY_PAUSE)
		{
			Game.GetGame().GetMenu().GetHud().SimulatePauseClick();
		}
	}

	/// <summary>
	/// Ignored while fading. Toggling into pause opens the pause menu, and toggling out continues
	/// the game.
	/// </summary>
	public void ToggleEscapeKey()
	{
		if (!Game.GetGame().IsFading())
		{
			Game.GetGame().TogglePause();
			if (Game.GetGame().IsPaused())
			{
				Game.GetGame().GoToPauseMenu();
			}
			else
			{
				Game.GetGame().ContinueGame();
			}
		}
	}

	/// <summary>
	/// Same as ToggleEscapeKey, except that pausing goes to the map instead of the pause menu.
	/// </summary>
	public void TogglePauseKey()
	{
		if (!Game.GetGame().IsFading())
		{
			Game.GetGame().TogglePause();
			if (Game.GetGame().IsPaused())
			{
				Game.GetGame().GoToMap();
			}
			else
			{
				Game.GetGame().ContinueGame();
			}
		}
	}

	public void Swipe(SwipeDirection dir, int move)
	{
		if (dir == SwipeDirection.SWIPE_VERTICALLY)
		{
			// move is an int, so the 0.3 thresholds pass any value of 1 or more. A positive
			// vertical move calls LookUp with the negated value: 5 gives LookUp(-5).
			if (move > 0.3)
			{
				m_giana.LookUp(move * -1);
			}
			else if (move < -0.3)
			{
				m_giana.LookDown(move * -1);
			}
		}
		else if (dir == SwipeDirection.SWIPE_HORIZONTAL)
		{
			if (move > 0.3)
			{
				m_giana.MoveRight();
				m_isWalkingRight = true;
				m_isWalkingLeft = false;
			}
			else if (move < -0.3)
			{
				m_giana.MoveLeft();
				m_isWalkingRight = false;
				m_isWalkingLeft = true;
			}
		}
	}

	/// <summary>
	/// A vertical swipe end stops looking; a horizontal one clears both walking flags and stops
	/// Giana.
	/// </summary>
	public void SwipeEnd(SwipeDirection dir)
	{
		//responsible for looking above her head and below feet
		if (dir == SwipeDirection.SWIPE_VERTICALLY)
		{
			m_giana.LookEnd();
		}
        if (dir == SwipeDirection.SWIPE_HORIZONTAL)
		{
			StopWalking();
			m_giana.MoveStop();
		}
	}

	public bool IsWalkingLeft()
	{
		return m_isWalkingLeft;
	}

	public bool IsWalkingRight()
	{
		return m_isWalkingRight;
	}

	/// <summary>
	/// These queries read the pad's current key state, not the walking flags.
	/// </summary>
	public bool IsActionKeyActive()
	{
		return m_dPad.IsKeyActive(DPadKey.KEY_JUMP);
	}

	public bool IsLeftKeyActive()
	{
		return m_dPad.IsKeyActive(DPadKey.KEY_LEFT);
	}

	public bool IsRightKeyActive()
	{
		return m_dPad.IsKeyActive(DPadKey.KEY_RIGHT);
	}

	public void StopWalking()
	{
		m_isWalkingRight = false;
		m_isWalkingLeft = false;
	}

	public void SetSecretLevel(string secretLevelId, string secretLevelName)
	{
		m_secretLevelId = secretLevelId;
		m_secretLevelName = secretLevelName;
	}

	public bool IsStartLevel()
	{
		return m_startLevel;
	}

	public bool IsClassicModeLevel()
	{
		return m_classicModeLevel;
	}

	/// <summary>
	/// Clears collected red diamonds; the level total is kept.
	/// </summary>
	public void OnGameOver()
	{
		m_redDiamonds = 0;
	}

	/// <summary>
	/// True only when exactly the level total has been collected; a level with none is perfect from
	/// the start.
	/// </summary>
	public bool IsPerfect()
	{
		return m_redDiamonds == m_redDiamondCount;
	}

	public int GetTime()
	{
		return m_time;
	}

	/// <summary>
	/// Adds to the persisted score and refreshes the HUD score.
	/// </summary>
	public void UpdateScore(int score)
	{
		m_game.GetGameProgress().UpdateScore(score);
		m_hud.UpdateScore();
	}

	public void SetSubLevel(bool status)
	{
		m_isSubLevel = status;
	}

	public bool IsSubLevel()
	{
		return m_isSubLevel;
	}

	//diamond collected
	public int GetRedDiamondsCollected()
	{
		return (int)m_redDiamonds;
	}

	public int GetRedDiamondCount()
	{
		return (int)m_redDiamondCount;
	}

	public void SetRedDiamondCount(uint count)
	{
		m_redDiamondCount = count;
	}

	public void SetRedDiamondsCollected(uint count)
	{
		m_redDiamonds = count;
	}

	public void RefreshHudLayer()
	{
		m_hud.UpdateHud();
	}

	public void SpawnDiamondExit(Vector2 pos)
	{
		StartCoroutine(SpawnDiamondExitAsync(pos));
	}

	/// <summary>
	/// Creates the diamond exit under the level transform at the given level position.
	/// </summary>
	private IEnumerator SpawnDiamondExitAsync(Vector2 pos)
	{
		GameObject prefab = this.diamondexitPrefab;

		if (prefab == null)
		{
			yield return false;
		}

		GameObject obj = Instantiate(prefab) as GameObject;
		obj.name = "diamondexit";
		obj.transform.parent = transform;
		LevelObject diamondExit = obj.GetComponent<LevelObject>();
		diamondExit.SetPosition(pos);

		yield return null;
	}

	/// <summary>
	/// Lets each registered tutorial balloon re-read its text.
	/// </summary>
	public void ReloadTexts()
	{
		for (int i = 0; i < m_ballons.Count; ++i)
		{
			m_ballons[i].ReloadText();
		}
	}

	/// <summary>
	/// Walks every grid cell; ushort.MaxValue marks an empty cell. Cells of one block share a
	/// library element, so the per-block objects are created once per origin and the first cell's
	/// changes apply to all the others.
	/// </summary>
	public override void SetupBlocksData(int width, int height)
	{
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				// A cell at (x, y) has its collision set at pixel (x * 32, y * 32).
				if (m_blocksMap[x, y] != ushort.MaxValue)
				{
					int px = x * TILE_SIZE;
					int py = y * TILE_SIZE;

					int blockType = m_blocksLibrary[m_blocksMap[x, y]].BlockType;
                    int parameter = m_blocksLibrary[m_blocksMap[x, y]].BlockParam;

                    // Only the low byte of the block type is kept, and it is written back into the
                    // shared library element.
                    m_blocksLibrary[m_blocksMap[x, y]].BlockType = (ushort) (blockType & 0xFF);

					switch (m_blocksLibrary[m_blocksMap[x, y]].BlockType)
					{
						case 3: // normal wall
                            // Normal walls with parameter 3 or 4 get collision type 72, and their
                            // 3x2 collision-layer tiles are hidden; other normal walls block like
                            // plain walls.
                            if (parameter == 3 || parameter == 4)
							{
								CollisionHandler.Instance.SetCollisionCollType32(px, py, 72);
								HideBlock(new Rect(x, y, 3, 2));
							}
							else
							{
								CollisionHandler.Instance.SetCollisionCollType32(px, py, (int)(CollisionType.Collide | CollisionType.Normal | CollisionType.Block));
							}
							break;
						case 1: // wall
						case 4: // crumbling bridge
						case 5: // crumbling bridge
							CollisionHandler.Instance.SetCollisionCollType32(px, py, (int)(CollisionType.Collide | CollisionType.Normal | CollisionType.Block));
							break;
						default:
							// Any block type not listed gets collision type 64.
							CollisionHandler.Instance.SetCollisionCollType32(px, py, 64);
							break;
					}

					switch (m_blocksLibrary[m_blocksMap[x, y]].BlockType)
					{
						case 4: // crumbling bridge
						case 5: // crumbling bridge
							Vector2 arrayPos = new Vector2(m_blocksLibrary[m_blocksMap[x, y]].x, m_blocksLibrary[m_blocksMap[x, y]].y);
							// The key uses the library element's origin, so all cells of one
							// bridge map to a single CrumblingBridge.
							uint arrayIndex = (uint)((ushort)arrayPos.x + (ushort)arrayPos.y * width);
							if (!m_crumblingBridges.ContainsKey(arrayIndex))
							{
								CrumblingBridge block = new CrumblingBridge(arrayPos);
								m_crumblingBridges[arrayIndex] = block;
							}
							break;
						case 3:
							switch (m_blocksLibrary[m_blocksMap[x, y]].BlockParam)
							{
								case 2:
								case 3:
									Vector2 arrayPos1 = new Vector2(m_blocksLibrary[m_blocksMap[x, y]].x, m_blocksLibrary[m_blocksMap[x, y]].y);
									uint arrayIndex1 = (uint)((ushort)arrayPos1.x + (ushort)arrayPos1.y * width);
									if (!m_diamondWallBlocks.ContainsKey(arrayIndex1))
									{
										// Parameter 3 creates the big diamond wall block;
										// parameter 2 creates the small one. Each is placed at its
										// origin cell times 32.
										bool big = (m_blocksLibrary[m_blocksMap[x, y]].BlockParam == 3);
										DiamondWallBlock block = DiamondWallBlock.Create("diamondwallblock", arrayPos1, big);
										m_diamondWallBlocks[arrayIndex1] = block;
										block.transform.parent = transform;
										block.SetPosition((int)(arrayPos1.x * 32), (int)(arrayPos1.y * 32));
									}
									break;
								case 4:
									Vector2 arrayPos2 = new Vector2(m_blocksLibrary[m_blocksMap[x, y]].x, m_blocksLibrary[m_blocksMap[x, y]].y);
									uint arrayIndex2 = (uint)((ushort)arrayPos2.x + (ushort)arrayPos2.y * width);
									if (!m_invisibleWarpBlocks.ContainsKey(arrayIndex2))
									{
										InvisibleWarpBlock block = InvisibleWarpBlock.Create("warpblock", arrayPos2);
										m_invisibleWarpBlocks[arrayIndex2] = block;
										block.transform.parent = transform;
										block.SetPosition((int)(arrayPos2.x * 32), (int)(arrayPos2.y * 32));
									}
									break;
							}
							break;
						case 0: // collectables
							// Classic levels turn red diamonds blue by rewriting the shared
							// parameter, so the remaining cells of that diamond see 0 and are not
							// counted.
							int blockParam = m_blocksLibrary[m_blocksMap[x, y]].BlockParam;
							if(blockParam == 1){
                                if (m_classicModeLevel)
                                {
                                    //force red diamonds in classic levels to be blue.
                                    m_blocksLibrary[m_blocksMap[x, y]].BlockParam = 0;
                                }
                                else
                                {
                                    //only increment redDiamondCount in none classicMode levels.
                                    m_redDiamondCount++;
                                }
							}
							break;
					}
				}
			}
		}

		// The count rises once per cell, and each red diamond covers 2x2 cells, as the 2x2 removal
		// in CollisionBlock shows; 3 diamonds give 12 cells, which divide to 3.
		m_redDiamondCount = m_redDiamondCount / 4;
	}

	/// <summary>
	/// Resolves one collision report: it gathers the blocks at the point, then acts on each one by
	/// collision kind, block type and parameter.
	/// </summary>
	public void CollisionBlock(CollisionSpecs specs, Vector2 position, int param, CollisionBoxType cbox)
	{
		List<TiledLevel.BlocksLibraryElement> blocks;
		// Hits from below use Giana's collision box in level pixels, so a head hit can also reach
		// a neighbouring wall block.
		if (specs == CollisionSpecs.COLLISION_TOP_WALL)
		{
			Rect box = m_giana.GetCollisionBox();
			box.x += (int)m_giana.GetPosition().x;
			box.y += (int)m_giana.GetPosition().y;
			blocks = GetBlocksAt(position, true, box);
		}
		else
		{
			blocks = GetBlocksAt(position, false, new Rect());
		}

		for (int i = 0; i < blocks.Count; ++i)
		{
			switch (specs)
			{
				case CollisionSpecs.COLLISION_BOTTOM_WALL:
					switch (blocks[i].BlockType)
					{
						case 4:
						case 5: // crumbling bridge
							if (!m_worldFreezed)
							{
								// Bridges collapse only while the world is not frozen; the key is
								// built the same way as in SetupBlocksData.
								m_crumblingBridges[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Collapse(param);
							}
							break;
					}
					break;
				case CollisionSpecs.COLLISION_COLLECTABLE:
					switch (blocks[i].BlockType)
					{
						case 0: // collectables
							// The toggle flips before the sound plays, so successive pickups
							// alternate between gem_1 and gem_2.
							m_diamondSoundCounter = !m_diamondSoundCounter;

							// A collectable diamond covers 2x2 cells from its origin.
							RemoveBlock(new Rect(
											 blocks[i].x,
											 blocks[i].y,
											 2, 2), true);

							switch (blocks[i].BlockParam)
							{
								case 0: // blue
									Managers.AudioPlayer.PlaySound(m_diamondSoundCounter ? "gem_1" : "gem_2");

									// The sparkle is centred on the 2x2 diamond: origin (10, 4)
									// gives (352, 160).
									StartBlockEffectAnim(
										"diamondeffect",
										"blue_diamond",
										new Vector2((blocks[i].x + 1) * TILE_SIZE, (blocks[i].y + 1) * TILE_SIZE));
									// The flare starts 16 pixels up and left of the origin;
									// StartFlareEffect then adds two tiles, so origin x 10 ends at
									// 320 - 16 + 64 = 368.
									StartFlareEffect(
										"flare",
										new Vector2(blocks[i].x * TILE_SIZE - 16, blocks[i].y * TILE_SIZE - 16));

									m_game.GetGameProgress().UpdateBlueDiamondCount(1);
									m_hud.UpdateBluediamonds();
									m_hud.UpdateLifes();
									m_game.GetGameProgress().UpdateScore(50);
									m_hud.UpdateScore();
									break;

								case 1: // red
									Managers.AudioPlayer.PlaySound("red_diamond");

									m_game.GetGameProgress().CollectRedDiamond(new Rect(
							blocks[i].x,
							blocks[i].y,
							2, 2));

									m_redDiamonds++;
									// The exit flag turns perfect as soon as the collected count
									// reaches the level total.
									if (m_exitFlag != null && m_redDiamonds >= m_redDiamondCount)
									{
										m_exitFlag.StartAnimation("perfect");
									}
									StartBlockEffectAnim(
										"diamondredeffect",
										"red_diamond",
										new Vector2((blocks[i].x + 1) * TILE_SIZE, (blocks[i].y + 1) * TILE_SIZE));
									StartFlareEffect(
										"flare",
										new Vector2(blocks[i].x * TILE_SIZE - 16, blocks[i].y * TILE_SIZE - 16));

									m_hud.UpdateRedDiamonds();
									break;
							}
							break;

						// Big diamonds cover 3x3 cells, centre their effect 1.5 tiles in, and
						// award 10 blue diamonds and 500 points.
						case 2: // big diamond
							m_diamondSoundCounter = !m_diamondSoundCounter;
							Managers.AudioPlayer.PlaySound(m_diamondSoundCounter ? "gem_1" : "gem_2");

							RemoveBlock(new Rect(
											 blocks[i].x,
											 blocks[i].y,
											 3, 3), true);

							StartBlockEffectAnim(
								"diamondeffect",
								"big_diamond",
								new Vector2((blocks[i].x + 1.5f) * 32, (blocks[i].y + 1.5f) * 32));
							StartFlareEffect(
								"flare",
								new Vector2(blocks[i].x * TILE_SIZE - 16, blocks[i].y * TILE_SIZE - 16));

							m_game.GetGameProgress().UpdateBlueDiamondCount(10);
							m_hud.UpdateBluediamonds();
							m_hud.UpdateLifes();
							m_game.GetGameProgress().UpdateScore(500);
							m_hud.UpdateScore();
							break;

						case 6: // flag for axis -> end level if not dying
							// The block only acts when Giana's core box touches it.
							if ((CollisionBoxType)cbox == CollisionBoxType.CBOX_CORE)
							{
								m_giana.DeadlyCollision(3);
							}
							break;
					}
					break;

				case CollisionSpecs.COLLISION_TOP_WALL:
					switch (blocks[i].BlockType)
					{
						case 1: // wall
							// Enemies standing on an item block are popped but not killed.
							PopGameObjectAboveBlock(blocks[i], false);
							switch (blocks[i].BlockParam)
							{
								case 0: // sp gem
									Managers.AudioPlayer.PlaySound("stone_gem");

									RemoveBlock(new Rect(
										blocks[i].x,
										blocks[i].y,
										3, 2), true);
									// The texture region at column 0, row 3, size 3x2, is written
									// over the used block with collision.
									SetGridTile(
										new Rect(0, 3, 3, 2),
										new Vector2(blocks[i].x, blocks[i].y), true);

									StartBlockEffectAnim(
										"blockeffect",
										"itemblock_diamond",
										new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

									m_game.GetGameProgress().UpdateBlueDiamondCount(1);
									m_hud.UpdateBluediamonds();
									m_hud.UpdateLifes();
									m_game.GetGameProgress().UpdateScore(50);
									// achievements unlock check

									m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
									m_hud.UpdateScore();
									break;

								case 1: // item or gem
									RemoveBlock(new Rect(
										blocks[i].x,
										blocks[i].y,
										3, 2), true);
									SetGridTile(
										new Rect(0, 3, 3, 2),
										new Vector2(blocks[i].x, blocks[i].y), true);

									// Without the punk state the hit spawns a ball; with it, the
									// block pays out 10 blue diamonds and 500 points instead.
									if (!m_giana.IsPunk())
									{
										Managers.AudioPlayer.PlaySound("stone_punk");

										StartBlockEffectAnim(
											"blockeffect",
											"itemblock_item",
											new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

										PopBall(new Vector2(blocks[i].x, blocks[i].y));
									}
									else
									{
										Managers.AudioPlayer.PlaySound("stone_gem");

										StartBlockEffectAnim(
											"blockeffect",
											"itemblock_diamond_big",
											new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));
										m_game.GetGameProgress().UpdateBlueDiamondCount(10);
										m_hud.UpdateBluediamonds();
										m_hud.UpdateLifes();
										m_game.GetGameProgress().UpdateScore(500);
										m_hud.UpdateScore();
									}
									break;
							}
							break;

						case 3: // normal wall
							switch (blocks[i].BlockParam)
							{
								case 0: // normal
									// Plain walls break only for punk Giana, and they kill enemies
									// standing on them.
									if (m_giana.IsPunk())
									{
                                        PopGameObjectAboveBlock(blocks[i], true);

                                        Managers.AudioPlayer.PlaySound("stone_destroyed");

										RemoveBlock(new Rect(
										blocks[i].x,
										blocks[i].y,
										3, 2), true);

										StartBlockEffectAnim(
											"blockeffect",
											"wallblock_destroy",
											new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

										m_game.GetGameProgress().UpdateScore(GIANA_TWO_BLOCK_HIT_RANGE);

										m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
										m_hud.UpdateScore();
									}
									break;

								case 1: // rock
									if (m_giana.IsPunk())
									{
										PopGameObjectAboveBlock(blocks[i], true);
										Managers.AudioPlayer.PlaySound("stone_destroyed");

										RemoveBlock(new Rect(
										blocks[i].x,
										blocks[i].y,
										3, 2), true);

										StartBlockEffectAnim(
											"blockeffect",
											"wallblock_destroy",
											new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

										// Without a rock prefab the whole method returns here, so
										// this hit gives no score and later blocks in the list go
										// unprocessed.
										GameObject prefab = this.rockPrefab;

										if (prefab == null)
										{
											return;
										}

										GameObject obj = Instantiate(prefab) as GameObject;
										obj.name = "RockTest";
										LevelObject levelObjScript = obj.GetComponent<LevelObject>();
										obj.transform.parent = transform;
										// The rock appears 48 pixels right of the block's left
										// edge and two rows below its top; origin (5, 3) gives
										// (208, 160).
										Vector2 pos = new Vector2(
											blocks[i].x * TILE_SIZE + 64 - 16.0f, (blocks[i].y + 2) * TILE_SIZE);
										levelObjScript.SetPosition((int)pos.x, (int)pos.y);

										m_game.GetGameProgress().UpdateScore(GIANA_TWO_BLOCK_HIT_RANGE);

										m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
										m_hud.UpdateScore();
									}
									break;

								case 2: // big diamond red
								case 3: // big diamond blue
									PopGameObjectAboveBlock(blocks[i], false);
									Managers.AudioPlayer.PlaySound("stone_gem");

									// The diamond wall object is found by its origin key and pays
									// out one blue diamond per hit.
									m_diamondWallBlocks[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Hit();

									m_game.GetGameProgress().UpdateBlueDiamondCount(1);
									m_hud.UpdateBluediamonds();
									m_hud.UpdateLifes();
									m_game.GetGameProgress().UpdateScore(50);

									m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
									m_hud.UpdateScore();
									break;

								case 4:
									m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(
										AchievementsManager.AchievementId.ACM_GEHEIMAGENT);

									Managers.AudioPlayer.PlaySound("stone_gem");
									m_invisibleWarpBlocks[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Hit();
									// Stamping the time arms the secret-level transfer that
									// UpdateTimed carries out 1.5 s later.
									m_transferToSecretLevel = Util.GetSystemTime();
									break;
							}
							break;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Returns the library element at a pixel position and, when asked, the wall or item blocks
	/// beside it within the collision box.
	/// </summary>
	private List<TiledLevel.BlocksLibraryElement> GetBlocksAt(
		Vector2 position, bool checkNeighborBlocks, Rect collisionBox)
	{
		List<TiledLevel.BlocksLibraryElement> retList = new List<TiledLevel.BlocksLibraryElement>();

		int val = 0;

		try
		{
			// Pixels map to cells by dividing by 32. If the index throws, the exception is logged
			// and val keeps 0.
			val = m_blocksMap[(int)(position.x / 32.0f), (int)(position.y / 32.0f)];
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}

		// The element is added unless the cell is empty; cells cleared by RemoveBlock hold 0,
		// which passes this check.
		if (val != ushort.MaxValue)
		{
			retList.Add(m_blocksLibrary[val]);
		}

		if (checkNeighborBlocks)
		{
			if (retList.Count > 0)
			{
				if (retList[0].BlockType == 3 || retList[0].BlockType == 1)
				{
					// Probes up to 10 pixels right, clamped to the box. The integer cell is
					// compared with the fractional cell: at x 318 (cell 9.94) with a box right
					// edge of 400, it probes x 328, which is cell 10.
					int px_right = (int)Mathf.Min(collisionBox.x + collisionBox.width, position.x + 10.0f);
					if (px_right / TILE_SIZE != position.x / 32.0f)
					{
						int val_right = m_blocksMap[px_right / TILE_SIZE, (int)(position.y / 32.0f)];
						// A neighbour is added only if it is non-empty, not 0, and not the same
						// element as the centre one.
						if (val_right != ushort.MaxValue && val_right != 0 && val_right != val)
						{
							retList.Add(m_blocksLibrary[val_right]);
						}
					}

					int px_left = (int)Mathf.Max(collisionBox.x, position.x - 10.0f);
					if (px_left / TILE_SIZE != position.x / 32.0f)
					{
						int val_left = m_blocksMap[px_left / TILE_SIZE, (int)(position.y / 32.0f)];
						if (val_left != ushort.MaxValue && val_left != 0 && val_left != val)
						{
							retList.Add(m_blocksLibrary[val_left]);
						}
					}
				}
			}
		}

		return retList;
	}

	/// <summary>
	/// Hides only tiles already in the grid; any collision-layer tile other than 0 or 1 becomes 1.
	/// </summary>
	public void HideBlock(Rect rect)
	{
		int x_end = (int)Mathf.Min(rect.x + rect.width, m_collisionLayer.GetGridWidth());
		int y_end = (int)Mathf.Min(rect.y + rect.height, m_collisionLayer.GetGridHeight());

		for (int y = (int)rect.y; y < y_end; y++)
		{
			for (int x = (int)rect.x; x < x_end; x++)
			{
				// Tiles that are 0 or already 1 are left unchanged.
				if (m_collisionLayer.GetTile(x, y) != 0 && m_collisionLayer.GetTile(x, y) != 1)
				{
					m_collisionLayer.SetTile(x, y, 1);
				}
			}
		}
	}

	public void RemoveBlock(Rect rect, bool collision)
	{
		// Bounds are clamped to the grid; the block data object at the rectangle's origin is
		// deleted first.
		int x_end = (int)Mathf.Min(rect.x + rect.width, m_collisionLayer.GetGridWidth());
		int y_end = (int)Mathf.Min(rect.y + rect.height, m_collisionLayer.GetGridHeight());

		//reset.
		BlockDataObjects.instance.DeleteObject((int)rect.x, (int)rect.y);

		//reset
		for (int y = (int)rect.y; y < y_end; y++)
		{
			for (int x = (int)rect.x; x < x_end; x++)
			{
				if (collision && m_collisionLayer.GetTile(x, y) != 1)
				{
					m_collisionLayer.SetTile(x, y, 1);
				}

				// Cleared cells are set to 0, which GetBlocksAt skips as a neighbour. When
				// collision is true, the tile also becomes 1 and its collision is cleared.
				m_blocksMap[x, y] = 0;

				if (collision)
				{
					CollisionHandler.Instance.ClearCollision(x, y);
				}
			}
		}
	}

	/// <summary>
	/// Tests the object's collision box, placed at its position, against the current screen
	/// rectangle; objects without a LevelObject count as off screen.
	/// </summary>
	public bool IsSpriteOnScreen(GameObject spriteObject)
	{
		LevelObject levelObject = spriteObject.GetComponent<LevelObject>();
		if (levelObject == null)
		{
			return false;
		}

		AARect spriteRect = new AARect(
			(int)(levelObject.GetCollisionBox().x + levelObject.GetPosition().x),
			(int)(levelObject.GetCollisionBox().y + levelObject.GetPosition().y),
			(int)(levelObject.GetCollisionBox().x + levelObject.GetCollisionBox().width + levelObject.GetPosition().x),
			(int)(levelObject.GetCollisionBox().y + levelObject.GetCollisionBox().height + levelObject.GetPosition().y));
		return GetScreenRect().Overlaps(spriteRect);
	}

	/// <summary>
	/// The screen rectangle is widened by the extension on each side and tested against the
	/// sprite's display rectangle.
	/// </summary>
	public bool IsSpriteNearScreen(GameObject spriteObject, Vector2 screenExtension)
	{
		AnimSprite sprite = spriteObject.GetComponent<AnimSprite>();
		if (sprite == null)
		{
			return false;
		}

		AARect screenRect = GetScreenRect();
		screenRect.m_vMin.x -= screenExtension.x;
		screenRect.m_vMax.x += screenExtension.x;
		screenRect.m_vMin.y -= screenExtension.y;
		screenRect.m_vMax.y += screenExtension.y;
		return screenRect.Overlaps(sprite.GetAbsoluteDisplayRect());
	}

	/// <summary>
	/// Euclidean distance from the hero; a point 200 right and 200 down is about 283 away and so
	/// counts as far.
	/// </summary>
	public bool IsHeroNear(Vector2 position)
	{
		float dx = position.x - m_giana.GetPosition().x;
		float dy = position.y - m_giana.GetPosition().y;
		float dist = Mathf.Sqrt(dx * dx + dy * dy);
		return (dist < SOUND_DISTANCE);
	}

	//collision
	public void SetGridTileCollision(Rect tileRect, Vector2 gridPos, bool collidable)
	{
		// For each collidable tile, every one of its 32x32 pixels is set with its own call, 1024
		// calls per tile; non-collidable tiles are skipped.
		for (int y = 0; y < tileRect.height; y++)
		{
			for (int x = 0; x < tileRect.width; x++)
			{
				int xpos = (int)gridPos.x + x;
				int ypos = (int)gridPos.y + y;

				if (collidable)
				{
					for (int yy = 0; yy < TILE_SIZE; yy++)
					{
						for (int xx = 0; xx < TILE_SIZE; xx++)
						{
							CollisionHandler.Instance.SetCollisionCollType32(xpos * TILE_SIZE + xx, ypos * TILE_SIZE + yy, (int)(CollisionType.Collide | CollisionType.Normal));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies a rectangle of tile indices from the GP layer texture into the grid at gridPos,
	/// optionally making those cells solid.
	/// </summary>
	public void SetGridTile(Rect tileRect, Vector2 gridPos, bool collidable)
	{
		TiledLayer tileLayer = GetLayer(LayerType.Layer_GP);

		int textureWidth = tileLayer.GetTextureWidth();

		int arrayWidth = 0;

		if (!Game.GetGame().IsLowRes())
			arrayWidth = textureWidth / 64;
		else
			arrayWidth = textureWidth / 32;

		for (int y = 0; y < tileRect.height; y++)
		{
			for (int x = 0; x < tileRect.width; x++)
			{
				// The texture has width / 64 columns at high resolution and width / 32 at low. For
				// a 1024-wide high-resolution texture that is 16, so the region at (0, 3) starts
				// at index 48.
				int tileValue = (int)(y * arrayWidth + x + tileRect.x + tileRect.y * arrayWidth);

				int xpos = (int)(gridPos.x + x);
				int ypos = (int)(gridPos.y + y);

				m_collisionLayer.SetTile(xpos, ypos, tileValue);

				if (collidable)
				{
					CollisionHandler.Instance.SetCollisionTileCollType(xpos, ypos, (int)(CollisionType.Collide | CollisionType.Normal));
				}
			}
		}
	}

	/// <summary>
	/// Walks the rectangle in 32-pixel steps, offset by pos; the collision type is cut to a byte.
	/// </summary>
	public void SetCollision(Rect rect, Vector2 pos, int collisionType)
	{
		for (int y = 0; y < rect.height; y += 32)
		{
			for (int x = 0; x < rect.width; x += 32)
			{
				int posx = (int)(pos.x + rect.x + x);
				int posy = (int)(pos.y + rect.y + y);
				CollisionHandler.Instance.SetCollisionCollType32(posx, posy, (byte)collisionType);
			}
		}
	}

	/// <summary>
	/// Shifts existing tile indices within a 32-column layout.
	/// </summary>
	public void UpdateGridTile(Vector2 offset, Vector2 size, Vector2 gridPos)
	{
		for (int y = 0; y < size.y; y++)
		{
			for (int x = 0; x < size.x; x++)
			{
				int xpos = (int)(gridPos.x + x);
				int ypos = (int)(gridPos.y + y);
				int tile = m_collisionLayer.GetTile(xpos, ypos);
				// An offset of (3, 1) adds 35 to each tile in the area.
				tile += (int)(offset.x + offset.y * 32);
				m_collisionLayer.SetTile(xpos, ypos, tile);
			}
		}
	}

	/// <summary>
	/// Schedules plain walls (type 3, parameter 0) at a point for removal 200 ms later and starts
	/// the break animation; a wall already pending is not scheduled twice.
	/// </summary>
	public void DestroyNormalWallBlockAt(Vector2 position)
	{
		List<TiledLevel.BlocksLibraryElement> blocks = GetBlocksAt(position, false, new Rect());

		for (int i = 0; i < blocks.Count; ++i)
		{
			if (blocks[i].BlockType == 3)
			{
				if (blocks[i].BlockParam == 0)
				{
					int index = blocks[i].x + m_gridWidth * blocks[i].y;
					if (!m_brickDestroyTimer.ContainsKey(index))
					{
						// The key matches the decoding in UpdateTimed, so the 3x2 removal lands on
						// this block's origin.
						m_brickDestroyTimer[index] = 200;
						StartBlockEffectAnim(
							"blockanimations",
							"wallblock_destroy",
							new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));
					}
				}
			}
		}
	}


    /// <summary>
    /// Copies the template whose name equals animName, parents it to the level, and places it in
    /// level pixels.
    /// </summary>
    private void StartBlockEffectAnim(string effectName, string animName, Vector2 position)
    {
        GameObject foundPrefab = BlockPrefabs.Find(delegate(GameObject t) { return t.name == animName; });
        foundPrefab = (GameObject) Instantiate(foundPrefab);
        foundPrefab.transform.parent = transform;

        // The break animation's first child is tinted with the level colour.
        if (animName == "wallblock_destroy")
        {
            GameObject childObj = foundPrefab.transform.GetChild(0).gameObject;
            SpriteRenderer render = childObj.GetComponent<SpriteRenderer>();
            render.color = LevelColor;
        }

        LevelObject obj = foundPrefab.GetComponent<LevelObject>();

        obj.SetPosition((int)position.x, (int)position.y);
    }

	/// <summary>
	/// Moves Giana to another checkpoint and recentres the camera; an unknown id does nothing.
	/// </summary>
	public void TeleportToEntry(int entryId)
	{
		GameObject entry = GetEntry(entryId);

		if (entry != null)
		{
			m_giana.Respawn(entry);
			m_cameraHook.CenterFocus();
		}
		else
		{
		}
	}

	/// <summary>
	/// Pops each enemy whose box meets a 1-pixel strip one tile wide on the row above the block.
	/// Block (4, 6) gives the strip x 128 to 160 at y 160.
	/// </summary>
	private void PopGameObjectAboveBlock(TiledLevel.BlocksLibraryElement block, bool killEnemy)
	{
		int minY = Mathf.Max(0, block.y - 1) * TILE_SIZE;
		int minX = Mathf.Max(0, (int)block.x) * TILE_SIZE;
		int maxX = minX + TILE_SIZE;

		for (int i = 0; i < m_enemies.Count; ++i)
		{
			Rect enemyBox = m_enemies[i].GetCollisionBox();
			enemyBox.x += m_enemies[i].GetPosition().x;
			enemyBox.y += m_enemies[i].GetPosition().y;

			Rect blockBox = new Rect((int)minX, (int)minY, (int)(maxX - minX), 1);

			if (Util.RectsIntersect(enemyBox, blockBox))
			{
				m_enemies[i].Pop(killEnemy);
			}
		}
	}

	/// <summary>
	/// The ball spawns 48 pixels right of the block's left edge at its top row, and it joins
	/// m_gameObjects so Giana can see it.
	/// </summary>
	private void PopBall(Vector2 position)
	{

		GameObject prefab = this.ballPrefab;

		if (prefab == null)
		{
			return;
		}

		GameObject obj = Instantiate(prefab) as GameObject;
		obj.name = "ball";
		obj.transform.parent = transform;
		LevelObject levelObjScript = obj.GetComponent<LevelObject>();

		levelObjScript.SetPosition((int)(position.x * TILE_SIZE + 48), (int)position.y * TILE_SIZE);

		AddGameObject(levelObjScript);
	}

	private string GetBlockEffectTexture()
	{
		return m_levelSpecifier;
	}

	public Vector2 GetLevelPos()
	{
		return m_levelPos;
	}

	/// <summary>
	/// Destroys the ball and starts Giana's transition unless she is already punk.
	/// </summary>
	public void PickupBall(LevelObject gameObject)
	{
		RemoveGameObject(gameObject);
		if (!m_giana.IsPunk())
		{
			m_giana.StartTransition();
		}
	}

	public void AddGameObject(LevelObject obj)
	{
		m_gameObjects.Add(obj);
	}

	/// <summary>
	/// Removes the object from the list and destroys its GameObject.
	/// </summary>
	public void RemoveGameObject(LevelObject obj)
	{
        m_gameObjects.Remove(obj);
        GameObject.Destroy(obj.gameObject);
	}

	public void AddBalloonSign(TutorialSignBalloon balloon)
	{
		m_ballons.Add(balloon);
	}

	/// <summary>
	/// Bullets are checked against the hero, then enemies, then the environment. The first hit ends
	/// the pass, because BulletHit removes that bullet from the list being indexed.
	/// </summary>
	public void UpdateBullets(int delta)
	{
		for (int bullet1 = 0; bullet1 < m_bullets.Count; ++bullet1)
		{
			if (m_bullets[bullet1] == null)
				continue;

			if (m_bullets[bullet1].CheckHeroCollision(m_giana))
			{
				BulletHit(m_bullets[bullet1], Bullet.HitTarget.HERO);
				m_giana.DeadlyCollision(5);
				return;
			}

			for (int enemy = 0; enemy < m_enemies.Count; ++enemy)
			{
				if (m_bullets[bullet1].CheckEnemyCollision(m_enemies[enemy]))
				{
					BulletHit(m_bullets[bullet1], Bullet.HitTarget.ENEMY);
					// Enemies with flag bit 2 raise the kill-by-bullet level event before they
					// die.
					if ((m_enemies[enemy].GetOtherFlags() & 2) == 2)
					{
						this.OnLevelEvent(LevelEvent.LEVEL_EVENT_ENEMY_KILLED_BY_BULLET);
					}
					m_enemies[enemy].SendMessage(
						(int)Character.MessageType.MESSAGE_DIE,
						5);
					return;
				}
			}

			Bullet.EnvironmentCollision col = m_bullets[bullet1].CheckEnvironmentCollision();
			if (col != Bullet.EnvironmentCollision.NONE)
			{
				BulletHit(m_bullets[bullet1], col == Bullet.EnvironmentCollision.WATER_COLLISION ?
										Bullet.HitTarget.WATER : Bullet.HitTarget.ENVIRONMENT);
				return;
			}
		}
	}

	/// <summary>
	/// Lets the bullet react to its target, then drops it from the active list.
	/// </summary>
	public override void BulletHit(Bullet bullet, Bullet.HitTarget target)
	{
		if (bullet != null)
		{
			bullet.Hit(target);
			RemoveBullet(bullet);
		}
	}

	public void AddBullet(Bullet bullet)
	{
		m_bullets.Add(bullet);
	}

	public void RemoveBullet(Bullet bullet)
	{
		m_bullets.Remove(bullet);
	}

	/// <summary>
	/// Centres the view on the camera hook in level pixels, clamps it, and moves the level
	/// transform and the horizon to match. It does nothing while Giana is dead.
	/// </summary>
	public void UpdateCamera(int delta)
	{
		if (!m_giana.IsAlive())
		{
			return;
		}

		// The view is biased 8 pixels left and 50 up. A hook at x 600 on a 1024-wide view gives
		// 600 - 512 - 8 = 80.
		int xOffset = ((int)m_cameraHook.GetPosition().x - (m_pixelScreenWidth >> 1)) - 8;
		int yOffset = ((int)m_cameraHook.GetPosition().y - (m_pixelScreenHeight >> 1)) - 50;

		// Min is applied after Max, so when the level is smaller than the view the upper clamp
		// wins.
		xOffset = Mathf.Max(xOffset, 1);
		xOffset = Mathf.Min(xOffset, m_width - m_pixelScreenWidth);

		yOffset = Mathf.Max(yOffset, 1);
		yOffset = Mathf.Min(yOffset, m_height - m_pixelScreenHeight);

		m_levelPos = new Vector2(xOffset, yOffset);
		// The level moves opposite to the view. The aspect term shifts it left on wide screens,
		// and m_levelOffsetY lifts it by half the target height.
		transform.position = new Vector2(
		((-(xOffset + m_nLevelDebugOffsetX)) * m_pixelScale) - ((m_aspectRatioOffset - 1.0f)),
		((yOffset + m_nLevelDebugOffsetY) * m_pixelScale) + m_levelOffsetY);

		if (m_ishorizon)
		{
			// The horizon receives the offset mirrored against the level's, plus 0.5 vertically.
			m_Horizon.SetOffset(new Vector2(
			((xOffset + m_nLevelDebugOffsetX) * m_pixelScale) - (m_aspectRatioOffset - 1.0f),
			-((yOffset + m_nLevelDebugOffsetY) * m_pixelScale) + m_levelOffsetY + 0.5f));
		}
	}

	public void AddEnemy(Enemy enemy)
	{
		m_enemies.Add(enemy);
	}

    /// <summary>
    /// Places the flare two tiles right of and below the given point; textureName does not affect
    /// the prefab used.
    /// </summary>
    private void StartFlareEffect(string textureName, Vector2 position)
    {
        GameObject prefab = this.flarePrefab;

        if (prefab == null)
        {
            return;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        obj.name = "flare";
        obj.transform.parent = transform;
        FlareEffect randFlare = obj.GetComponent<FlareEffect>();


        randFlare.Init(1);
        // This two-tile shift turns the caller's -16 offset into a net shift of 48 pixels.
        position.x += TILE_SIZE * 2;
        position.y += TILE_SIZE * 2;
        randFlare.SetPosition(position);
    }

    /// <summary>
    /// While frozen, crumbling bridges do not collapse when stepped on.
    /// </summary>
    public void FreezeWorld()
	{
		m_worldFreezed = true;
	}

	public void UnfreezeWorld()
	{
		m_worldFreezed = false;
	}

	/// <summary>
	/// Callers get the shared instance, refreshed from the last camera position.
	/// </summary>
	public AARect GetScreenRect()
	{
		m_screenRect.m_vMin.x = m_levelPos.x;
		m_screenRect.m_vMin.y = m_levelPos.y;
		m_screenRect.m_vMax.x = m_levelPos.x + m_pixelScreenWidth;
		m_screenRect.m_vMax.y = m_levelPos.y + m_pixelScreenHeight;
		return m_screenRect;
	}

	/// <summary>
	/// Only the kill-by-bullet event has an effect: it unlocks an achievement and notifies Giana.
	/// </summary>
	protected virtual void OnLevelEvent(LevelEvent levelEvent)
	{
		LevelEvent levelEvent1 = levelEvent;
		if (levelEvent1 != LevelEvent.LEVEL_EVENT_ENEMY_KILLED_BY_BULLET)
		{
			return;
		}
		else
		{
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(
					AchievementsManager.AchievementId.ACM_FREISCHUSS);
			m_giana.OnHeroEvent(Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED);
			return;
		}
	}

	protected enum LevelEvent
	{
		LEVEL_EVENT_ENEMY_KILLED_BY_BULLET,
	}

	public List<LevelObject> GetGameObjects()
	{
		return m_gameObjects;
	}


	/// <summary>
	/// Returns the value of the named property under the node's first properties element, or null
	/// when it is absent.
	/// </summary>
	private static string GetXmlProperty(XMLNode node, string name)
	{
		XMLNodeList propertyList = node.GetNodeList("properties>0>property");
		if (propertyList == null)
		{
			return null;
		}

		foreach (XMLNode propertyNode in propertyList)
		{
			string propertyName = propertyNode.GetValue("@name");
			if (propertyName == name)
			{
				string value = propertyNode.GetValue("@value");
				return value;
			}
		}

		return null;
	}

	/// <summary>
	/// Expects a "x y" direction string. The sprite is parented to the level's parent, so
	/// UpdateCamera does not move it with the level, and Release destroys it.
	/// </summary>
	private void ParseForegroundLayerSprite(XMLNode node)
	{
		XMLNodeList propertyList = node.GetNodeList("map>0>gianaprops>0>foregroundlayersprite");
		if (propertyList == null)
		{
			return;
		}

		XMLNode propertyNode = (XMLNode)propertyList[0];
		string typeStr = propertyNode.GetValue("@type");
		string directionStr = propertyNode.GetValue("@direction");
		string[] dirValues = directionStr.Split(' ');
		float directionX = dirValues[0].ToFloat();
		float directionY = dirValues[1].ToFloat();
		Vector2 direction;
		direction.x = directionX;
		direction.y = directionY;

		GameObject obj = new GameObject("ForegroundLayer");
		// Parenting outside the level transform keeps the foreground independent of the camera
		// offset.
		obj.transform.parent = transform.parent;
		ForegroundLayerSprite fgLayerSprite = obj.AddComponent<ForegroundLayerSprite>();
		fgLayerSprite.Create(typeStr, direction);

		m_fgLayerSprite = fgLayerSprite;
	}

	private void ParseNoGoadgetArea(XMLNode node)
	{
	}
}
