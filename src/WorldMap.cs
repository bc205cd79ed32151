/*
 * Runs a world map of level markers that is driven by touch, swipe and pad input. Init builds a
 * 4x4 grid of LevelGroup screens for one of two worlds, links group numbers to grid cells,
 * restores the saved cell and fills a pool of path-dot sprites. ReadMapFile must come after Init:
 * it loads levels, exits and paths from an XML resource into those groups through s_groupToGrid
 * and m_levelgroups. Input handlers choose a neighbouring level by path angle, update the static
 * ActualLevelId and ActualLevelName, swap marker animations through ResetGianaHead and
 * setGianaHead, and call MoveMap to scroll to an adjacent cell. UpdateTimed then slides the
 * current and previous groups and redraws the path dots on each tick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour, DPadListener
{
    /// <summary>
    /// TAP_STARTED is set when a touch begins while idle, and any release or cancel resets the
    /// state to TAP_NONE.
    /// </summary>
    public enum TapState
    {
        TAP_NONE,
        TAP_STARTED,
        TAP_FINISHED
    }
	
	/// <summary>
	/// Set in IncomingTouchEvent once movement on one axis passes TOUCH_SCROLL_DISTANCE. After that
	/// only the same direction is tested again, until a release at the tracked point resets it.
	/// </summary>
	public enum SwipeState
	{
		SWIPE_NONE,
		SWIPE_LEFT,
		SWIPE_RIGHT,
		SWIPE_UP,
		SWIPE_DOWN,
	}

    /// <summary>
    /// Grid cell (column, row) of the group being shown, used as an index into m_grid. Being
    /// static, it outlives a WorldMap instance, and MoveMap writes it to the profile.
    /// </summary>
    static Vector2 s_currentPos = new Vector2(1, 3);
    public bool isOtherWorld = false;
	
	/// <summary>
	/// The cell being scrolled away from. It is a copy of s_currentPos's starting value, because
	/// Vector2 is a struct.
	/// </summary>
	static Vector2 s_pastPos = s_currentPos;
	
	Vector2 m_touchBegin;

	private const int c_nBackButtonXOffset = 96;
	private const int c_nBackButtonYOffset = 64;

    /// <summary>
    /// A swipe direction is chosen only when the offset is strictly greater than this, so 11 pixels
    /// counts and 10 does not.
    /// </summary>
    private const int TOUCH_SCROLL_DISTANCE = 10;
    private Vector2 actMapPos;
    public static string[] s_LastUnlockedLevel = new string[2];
	public static bool b_MapChange = false;
	
	/// <summary>
	/// True while a group-to-group transition animates. Taps are ignored and both the old and the
	/// new group are drawn during that time.
	/// </summary>
	static bool s_scrolling = false;
	/// <summary>
	/// Runs from 0 to 1 during a transition. UpdateScrolling adds delta * 0.001, so the deltas must
	/// sum to 1000 before the transition ends.
	/// </summary>
	static float s_scrollProgress = 0;
	private const int SCROLL_TIME = 500;
    /// <summary>
    /// A release counts as a tap only when it lies strictly within 40 pixels of the touch start on
    /// both axes.
    /// </summary>
    private static Vector2 s_maxTapDistance = new Vector2(40, 40);
	
	SwipeState m_swipeState = SwipeState.SWIPE_NONE;
	Vector2 m_swipeStartPos;
	Vector2 m_swipeCurrentPos;
    Vector2 m_tapPosition;

    TapState m_tapState = TapState.TAP_NONE;
    int m_tapStart;

    const int c_nGridSize = 4;
    /// <summary>
    /// Maps a group number (1 to 9 in the main world, 11 to 19 in the other) to its cell in m_grid.
    /// GetGroupNumber does the reverse lookup. It is an instance field despite its prefix and is
    /// filled by Init.
    /// </summary>
    Dictionary<int, Vector2> s_groupToGrid = new Dictionary<int, Vector2>();
	/// <summary>
	/// Indexed [x, y], where x is the column and y the row. Cells without a group stay null, so any
	/// code that indexes at s_currentPos relies on Init having left it on a non-null cell.
	/// </summary>
	LevelGroup[,] m_grid = new LevelGroup[c_nGridSize,c_nGridSize];
	
    /// <summary>
    /// Keyed by the group part of a level id as a string, for example "3" for "3-5". Filled by
    /// FillLevelGroups with the same cells as s_groupToGrid.
    /// </summary>
    Dictionary<string, LevelGroup> m_levelgroups = new Dictionary<string, LevelGroup>();

	/// <summary>
	/// While true, move events leave the swipe state alone. A release or cancel at the tracked
	/// point clears it.
	/// </summary>
	bool m_stopSwipe = false;

	/// <summary>
	/// Latch so that one Swipe call sequence moves the selection by only one level. It is set in
	/// Swipe and cleared by SwipeEnd and at the start of every UpdateTimed.
	/// </summary>
	bool m_buttonActive = false;
	/// <summary>
	/// Set before a scripted map move. While it is true, IncomingTouchEvent drops all touches, and
	/// UpdateScrolling clears it when a transition completes.
	/// </summary>
	bool m_autoScroll = false;

	/// <summary>
	/// Pool size for path dots. DrawPath takes sprites from index m_nPathSpriteDrawCount upward,
	/// and UpdateTimed hides every sprite left over in the frame.
	/// </summary>
	int MAX_PATHSPRITES = 160;
	AnimSprite[] m_aPathSprites;
	int m_nPathSpriteDrawCount = 0;

    /// <summary>
    /// Every path read by ReadMapFile, stored once, from the level that lists it. Lookups by
    /// direction check both its start and its end, so each path works both ways.
    /// </summary>
    List<LevelGroup.MapObjPath> m_paths = new List<LevelGroup.MapObjPath>();
    /// <summary>
    /// All levels read from the map file, keyed by id, including levels that the free version
    /// leaves out of the grid.
    /// </summary>
    public Dictionary<string, LevelGroup.MapObjLevel> m_levels = new Dictionary<string, LevelGroup.MapObjLevel>();

    /// <summary>
    /// ActualLevelName and ActualLevelId together describe the selected level. Ids have the form
    /// "group-level", and much of the code splits them on '-' and parses both parts as numbers.
    /// </summary>
    public static string ActualLevelName = "grass01";
    public static string ActualLevelId = "1-1";

    UIDisplayObject m_oBackButton;
	UIDisplayObject m_oBackButtonActive;

    /// <summary>
    /// Static flag that blocks the next and previous map pad buttons for the 0.4 seconds that
    /// LevelChangeTimer waits.
    /// </summary>
    public static bool m_changeLevelTimerIsOn = false;

    public static WorldMap Create()
    {
        // Create resets the selection to "1-1" before the component exists. Init and ReadMapFile
        // still have to build the grid before the map can be used.
        ActualLevelId = "1-1";
        GameObject oParent = new GameObject( "WorldMap" );
        return (WorldMap)oParent.AddComponent( typeof( WorldMap ) );
    }
	
	/// <summary>
	/// Hides the menu's world map and queues this GameObject for destruction, then runs
	/// AnimSpriteManager.Cleanup. The static position and selection fields keep their values.
	/// </summary>
	public void Release()
	{
        Game.GetGame().GetMenu().HideWorldmap();
		Destroy(gameObject);

		AnimSpriteManager.Cleanup();
	}
	
	/// <summary>
	/// Registers this object as the controller listener and clears the input state. It then builds
	/// the grid for the active world and version and settles s_currentPos: first on the saved cell,
	/// then on the game's selected world if one is set. Finally it creates the path sprites, fills
	/// m_levelgroups and shows the world-map menu.
	/// </summary>
	public void Init()
	{
		m_swipeState = SwipeState.SWIPE_NONE;
        m_tapState = TapState.TAP_NONE;

		Game.GetGame().MyController.SetListener(this);
		
		m_stopSwipe = false;
		m_autoScroll = false;

        // Main world, full version: nine groups are laid out as a snake from (1,3) across and up
        // to (0,0). Each group number n points through s_groupToGrid to the cell holding map0n,
        // which is the layout MoveMaponLevelChange steps through.
        if (!Game.GetGame().isOtherWorld)
        {
            if (Game.GetGame().GetCurrentProfile().FullVersion())
            {
                m_grid[0, 0] = LevelGroup.Create(gameObject, "map09", "map/map_09");
                m_grid[1, 0] = LevelGroup.Create(gameObject, "map08", "map/map_08");
                m_grid[2, 0] = LevelGroup.Create(gameObject, "map07", "map/map_07");
                m_grid[3, 0] = null;
                m_grid[0, 1] = null;
                m_grid[1, 1] = null;
                m_grid[2, 1] = LevelGroup.Create(gameObject, "map06", "map/map_06");
                m_grid[3, 1] = LevelGroup.Create(gameObject, "map05", "map/map_05");
                m_grid[0, 2] = null;
                m_grid[1, 2] = null;
                m_grid[2, 2] = LevelGroup.Create(gameObject, "map03", "map/map_03");
                m_grid[3, 2] = LevelGroup.Create(gameObject, "map04", "map/map_04");
                m_grid[0, 3] = null;
                m_grid[1, 3] = LevelGroup.Create(gameObject, "map01", "map/map_01");
                m_grid[2, 3] = LevelGroup.Create(gameObject, "map02", "map/map_02");
                m_grid[3, 3] = null;
                s_groupToGrid[1] = new Vector2(1, 3);
                s_groupToGrid[2] = new Vector2(2, 3);
                s_groupToGrid[3] = new Vector2(2, 2);
                s_groupToGrid[4] = new Vector2(3, 2);
                s_groupToGrid[5] = new Vector2(3, 1);
                s_groupToGrid[6] = new Vector2(2, 1);
                s_groupToGrid[7] = new Vector2(2, 0);
                s_groupToGrid[8] = new Vector2(1, 0);
                s_groupToGrid[9] = new Vector2(0, 0);
            }
            else
            {
                m_grid[0, 0] = null;
                m_grid[1, 0] = null;
                m_grid[2, 0] = null;
                m_grid[3, 0] = null;
                m_grid[0, 1] = null;
                m_grid[1, 1] = null;
                m_grid[2, 1] = null;
                m_grid[3, 1] = null;
                m_grid[0, 2] = null;
                m_grid[1, 2] = null;
                m_grid[2, 2] = null;
                m_grid[3, 2] = null;
                m_grid[0, 3] = null;
                m_grid[1, 3] = LevelGroup.Create(gameObject, "map01", "map/map_01_sign");
                m_grid[2, 3] = null;
                m_grid[3, 3] = null;
                s_groupToGrid[1] = new Vector2(1, 3);
            }
        }
        else
        {
            // Other world: the start cell becomes (2,3), and groups 11 to 19 map to the cells
            // holding map01 to map09 in a different snake.
            s_currentPos = new Vector2(2, 3);
            m_grid[0, 0] = null;
            m_grid[1, 0] = LevelGroup.Create(gameObject, "map07", "map2/map_07");
            m_grid[2, 0] = LevelGroup.Create(gameObject, "map08", "map2/map_08");
            m_grid[3, 0] = LevelGroup.Create(gameObject, "map09", "map2/map_09");
            m_grid[0, 1] = LevelGroup.Create(gameObject, "map05", "map2/map_05");
            m_grid[1, 1] = LevelGroup.Create(gameObject, "map06", "map2/map_06");
            m_grid[2, 1] = null;
            m_grid[3, 1] = null;
            m_grid[0, 2] = LevelGroup.Create(gameObject, "map04", "map2/map_04");
            m_grid[1, 2] = LevelGroup.Create(gameObject, "map03", "map2/map_03");
            m_grid[2, 2] = null; 
            m_grid[3, 2] = null;
            m_grid[0, 3] = null;
            m_grid[1, 3] = LevelGroup.Create(gameObject, "map02", "map2/map_02");
            m_grid[2, 3] = LevelGroup.Create(gameObject, "map01", "map2/map_01");
            m_grid[3, 3] = null;
            s_groupToGrid[11] = new Vector2(2, 3);
            s_groupToGrid[12] = new Vector2(1, 3);
            s_groupToGrid[13] = new Vector2(1, 2);
            s_groupToGrid[14] = new Vector2(0, 2);
            s_groupToGrid[15] = new Vector2(0, 1);
            s_groupToGrid[16] = new Vector2(1, 1);
            s_groupToGrid[17] = new Vector2(1, 0);
            s_groupToGrid[18] = new Vector2(2, 0);
            s_groupToGrid[19] = new Vector2(3, 0);
        }

        // The saved cell is used only when the grid just built has a group there. For example, a
        // saved (2,3) in the free layout resets to (1,3). Each world has its own saved position.
        if (!Game.GetGame().isOtherWorld)
        {
            s_currentPos = Game.GetGame().GetCurrentProfile().GetSavedMapPosition();
            if (m_grid[(int)s_currentPos.x, (int)s_currentPos.y] == null)
            {
                s_currentPos = new Vector2(1, 3);
            }
        }
        else
        {
            s_currentPos = Game.GetGame().GetCurrentProfile().GetSavedMapPosition2();
            if (m_grid[(int)s_currentPos.x, (int)s_currentPos.y] == null)
            {
                s_currentPos = new Vector2(2, 3);
            }
        }
        // A non-zero world from Game overrides the saved cell. It must be a key of s_groupToGrid
        // for this layout, or the lookup throws KeyNotFoundException.
        int levelgroup = Game.GetWorld();
        if (levelgroup != 0)
        {
            s_currentPos = s_groupToGrid[levelgroup];
        }

        // All 160 path dots are created up front and hidden. DrawPath sets each dot's real
        // position before it shows it, so the i * 8 placement never appears on screen.
        m_aPathSprites = new AnimSprite[MAX_PATHSPRITES];
        for (int i = 0; i < MAX_PATHSPRITES; i++)
        {
            m_aPathSprites[i] = AnimSprite.CreateFromXML(gameObject, "path", "map/levelmarker", true);
            m_aPathSprites[i].PlayAnim("Path");
            m_aPathSprites[i].Hide(true);
            m_aPathSprites[i].SetPos(new Vector3(i * 8, i * 8, 4));
        }

        Cursor.visible = true;

        FillLevelGroups();

        Game.GetGame().GetMenu().ShowWorldmap();
	}

    /// <summary>
    /// Links the group key strings used in level ids to grid cells, mirroring s_groupToGrid. In the
    /// free version the cells for keys 2 to 9 are null, so those entries hold null.
    /// </summary>
    private void FillLevelGroups()
    {
        if (!Game.GetGame().isOtherWorld)
        {
            m_levelgroups["1"] = m_grid[1, 3];
            m_levelgroups["2"] = m_grid[2, 3];
            m_levelgroups["3"] = m_grid[2, 2];
            m_levelgroups["4"] = m_grid[3, 2];
            m_levelgroups["5"] = m_grid[3, 1];
            m_levelgroups["6"] = m_grid[2, 1];
            m_levelgroups["7"] = m_grid[2, 0];
            m_levelgroups["8"] = m_grid[1, 0];
            m_levelgroups["9"] = m_grid[0, 0];
        }
        else
        {
            m_levelgroups["11"] = m_grid[2, 3];
            m_levelgroups["12"] = m_grid[1, 3];
            m_levelgroups["13"] = m_grid[1, 2];
            m_levelgroups["14"] = m_grid[0, 2];
            m_levelgroups["15"] = m_grid[0, 1];
            m_levelgroups["16"] = m_grid[1, 1];
            m_levelgroups["17"] = m_grid[1, 0];
            m_levelgroups["18"] = m_grid[2, 0];
            m_levelgroups["19"] = m_grid[3, 0];
        }
    }

    /// <summary>
    /// Presses are ignored; every pad action happens on release.
    /// </summary>
    public void OnPadPress(DPadKey key)
    {
    }

    /// <summary>
    /// Handles four keys. Jump starts the selected level unless it is locked, and Fire returns to
    /// the play screen; both are skipped while a loading screen shows. The map-next and map-before
    /// keys jump to the first or last level of a neighbouring group and scroll the map there. Pause
    /// hands off to the menu.
    /// </summary>
    public void OnPadRelease(DPadKey key)
    {
        if (key == DPadKey.KEY_JUMP)
        {	
            //Load Level
            if(!MenuManager.LoadingScreenShown)
            {
                // A locked selection is not started, even though Jump was pressed.
                if (Game.GetGame().GetGameProgress().CheckLevelStatus(ActualLevelId) != GameProgress.LevelStatus.LEVEL_LOCKED)
                {
					Game.GetGame().StartLevel(ActualLevelName, ActualLevelId);
                }
            }
        }
        //Back to Play Screen
        else if (key == DPadKey.KEY_FIRE)
        {
            if(!MenuManager.LoadingScreenShown)
            {
                Game.GetGame().GoToPlayScreen();
            }
        }
        //Next Map button
        else if (key == DPadKey.KEY_MAPNEXT && !m_changeLevelTimerIsOn && Game.GetGame().GetCurrentProfile().FullVersion())
        {
            // For example, with "3-5" selected, i_pos becomes 4. If "4-1" is not locked and the
            // group is below 9, the selection becomes "4-1" and MoveMaponLevelChange(3, true) is
            // called, which adds 1 back and scrolls to group 4.
            string[] s_Path = ActualLevelId.Split('-');
            int i_pos = System.Convert.ToInt16(s_Path[0]);
            int i_LastPos = i_pos;
            i_pos++;
            if (Game.GetGame().GetGameProgress().CheckLevelStatus(i_pos.ToString() + '-' + '1') != GameProgress.LevelStatus.LEVEL_LOCKED && i_LastPos < 9)
            {
                ActualLevelId = i_pos.ToString() + '-' + '1';
                MoveMaponLevelChange(i_pos - 1, true);
                // ResetGianaHead gets the old id's parts, so the previous marker returns to its
                // plain animation before setGianaHead marks the new one.
                ResetGianaHead(s_Path);
                setGianaHead(ActualLevelId);

                // The flag goes up before the coroutine starts, because LevelChangeTimer only
                // waits while the flag is set.
                m_changeLevelTimerIsOn = true;
                StartCoroutine(LevelChangeTimer());
            }
        }
        //Before Map button
        else if (key == DPadKey.KEY_MAPBEFOR && !m_changeLevelTimerIsOn && Game.GetGame().GetCurrentProfile().FullVersion())
        {
            // For example, "3-5" selects "2-9" and calls MoveMaponLevelChange(3, false) to scroll
            // back out of group 3. Group 1 has nothing before it, so there nothing happens.
            string[] s_Path = ActualLevelId.Split('-');
            int i_pos = System.Convert.ToInt16(s_Path[0]);
            int i_LastPos = i_pos;
            i_pos--;
            if (i_LastPos != 1)
            {
                ActualLevelId = i_pos.ToString() + '-' + '9';
                MoveMaponLevelChange(i_pos + 1, false);
                ResetGianaHead(s_Path);
                setGianaHead(ActualLevelId);

                m_changeLevelTimerIsOn = true;
                StartCoroutine(LevelChangeTimer());
            }
        }
        else if (key == DPadKey.KEY_PAUSE)
        {
            Game.GetGame().GetMenu().AndroidFakeCloseCompleteAndGameOver();
        }
    }

    /// <summary>
    /// Turns a swipe into a one-level move along a map path. Vertical positive looks north,
    /// vertical negative south, horizontal positive east and horizontal negative west. Because move
    /// is an int, move &gt; 0.5f means at least 1 and move &lt; -0.5f means at most -1.
    /// m_buttonActive stops repeat calls until SwipeEnd or the next UpdateTimed.
    /// </summary>
    public void Swipe(SwipeDirection dir, int move)
    {
        if (dir == SwipeDirection.SWIPE_VERTICALLY)
        {
            if (move > 0.5f && !m_buttonActive)
            {
                m_buttonActive = true;
                // s_Path starts as the current id and is replaced by the path's other end when a
                // path is found. s_Destination keeps the current id as the fallback.
                string[] s_Path = ActualLevelId.Split('-');
                string[] s_Destination = ActualLevelId.Split('-');
                if(!Game.GetGame().GetCurrentProfile().FullVersion())
                {
                    // In the free version a north swipe from "1-9" opens the freemium screen
                    // instead of moving.
                    if(ActualLevelId.Equals("1-9"))
                    {
                        Game.GetGame().GetMenu().ChangeToFreemium();
                    }
                    else
                    {
                        // Collects the paths that leave the current level within the northern
                        // half-circle, then picks the one closest to straight north.
                        List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.NORTH);
                        LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.NORTH);
                        // Nothing moves unless the chosen path names a destination.
                        if (!string.IsNullOrEmpty(path.destination))
                        {
                            // Paths are stored from the level that lists them, so when the current
                            // level is the stored destination the move goes back to the path's
                            // start.
                            if (path.destination == ActualLevelId)
                            {
                                s_Path = path.start.id.Split('-');
                            }
                            else
                            {
                                s_Path = path.end.id.Split('-');
                            }
                            int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
                            int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
                            int i_pos = System.Convert.ToInt16(s_Path[0]);
                            // A move that crosses into another group scrolls the map as well. For
                            // example, "3-9" to "4-1" has level 9 and 4 > 3, so
                            // MoveMaponLevelChange(3, true) scrolls forward. "4-1" to "3-9" has
                            // level 1 and 3 < 4, so MoveMaponLevelChange(4, false) scrolls back.
                            // Sources in groups 10 and 11 never trigger these scrolls.
                            if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
                            {
                                if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
                                {
                                    MoveMaponLevelChange(i_pos - 1, true);
                                }
                                else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
                                {
                                    MoveMaponLevelChange(i_pos + 1, false);
                                }
                            }
                            // The old marker is restored first. The selection moves only when the
                            // target is unlocked; otherwise it stays on the old id, and
                            // setGianaHead marks that id again.
                            ResetGianaHead(s_Destination);
                            if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
                            {
                                ActualLevelId = s_Path[0] + '-' + s_Path[1];
                            }
                            else
                            {
                                ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
                            }
                            // The name comes from the target's group. If the group or level is
                            // missing, the KeyNotFoundException falls back to m_levels under the
                            // selected id. setGianaHead then overwrites ActualLevelName from
                            // m_levels when the selected level is found there and unlocked.
                            try
                            {
                                ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
                            }
                            catch (KeyNotFoundException e)
                            {
                                Debug.Log(e);
                                ActualLevelName = m_levels[ActualLevelId].name;
                            }
                            setGianaHead(ActualLevelId);
                        }
                    }
                }
                else
                {
						// The full version runs the same north-move steps as the branch above,
						// without the "1-9" gate.
						List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.NORTH);
						LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.NORTH);
						if (!string.IsNullOrEmpty(path.destination))
						{
							if (path.destination == ActualLevelId)
							{
								s_Path = path.start.id.Split('-');
							}
							else
							{
								s_Path = path.end.id.Split('-');
							}
							int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
							int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
							int i_pos = System.Convert.ToInt16(s_Path[0]);
							if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
							{
								if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
								{
									MoveMaponLevelChange(i_pos - 1, true);
								}
								else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
								{
									MoveMaponLevelChange(i_pos + 1, false);
								}
							}
							ResetGianaHead(s_Destination);
							if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
							{
								ActualLevelId = s_Path[0] + '-' + s_Path[1];
							}
							else
							{
								ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
							}
							try
							{
								ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
							}
							catch (KeyNotFoundException e)
							{
								Debug.Log(e);
								ActualLevelName = m_levels[ActualLevelId].name;
							}
							setGianaHead(ActualLevelId);
						}
                }
            }
            else if (move < -0.5f && !m_buttonActive)
            {
                m_buttonActive = true;
                string[] s_Path = ActualLevelId.Split('-');
                string[] s_Destination = ActualLevelId.Split('-');
                // South swipes run the same selection steps in every version, without a freemium
                // gate.
                List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.SOUTH);
                LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.SOUTH);
                if (!string.IsNullOrEmpty(path.destination))
                {
                    if (path.destination == ActualLevelId)
                    {
                        s_Path = path.start.id.Split('-');
                    }
                    else
                    {
                        s_Path = path.end.id.Split('-');
                    }
                    int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
                    int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
                    int i_pos = System.Convert.ToInt16(s_Path[0]);
                    if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
                    {
                        if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
                        {
                            MoveMaponLevelChange(i_pos - 1, true);
                        }
                        else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
                        {
                            MoveMaponLevelChange(i_pos + 1, false);
                        }
                    }
                }
                // This also runs when no path matched. s_Path then still holds the current id, so
                // the marker is reset and set again on the same level, and the selection does not
                // change.
                ResetGianaHead(s_Destination);
                if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
                {
                    ActualLevelId = s_Path[0] + '-' + s_Path[1];
                }
                else
                {
                    ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
                }
                try
                {
                    ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
                }
                catch (KeyNotFoundException e)
                {
                    Debug.Log(e);
                    ActualLevelName = m_levels[ActualLevelId].name;
                }
                setGianaHead(ActualLevelId);
            }
        }
        else if (dir == SwipeDirection.SWIPE_HORIZONTAL)
        {
            if (move > 0.5f && !m_buttonActive)
            {
                m_buttonActive = true;
                string[] s_Path = ActualLevelId.Split('-');
                string[] s_Destination = ActualLevelId.Split('-');
                // In the free version an east swipe from "1-9" also opens the freemium screen.
                if(!Game.GetGame().GetCurrentProfile().FullVersion())
                {
                    if(ActualLevelId.Equals("1-9"))
                    {
                        Game.GetGame().GetMenu().ChangeToFreemium();
                    }
                    else
                    {
                        List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.EAST);
                        LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.EAST);
                        if (!string.IsNullOrEmpty(path.destination))
                        {
                            if (path.destination == ActualLevelId)
                            {
                                s_Path = path.start.id.Split('-');
                            }
                            else
                            {
                                s_Path = path.end.id.Split('-');
                            }
                            int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
                            int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
                            int i_pos = System.Convert.ToInt16(s_Path[0]);
                            if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
                            {
                                if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
                                {
                                    MoveMaponLevelChange(i_pos - 1, true);
                                }
                                else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
                                {
                                    MoveMaponLevelChange(i_pos + 1, false);
                                }
                            }
                        }
                        // Here the reset and reselect run even when no east path matched, which
                        // leaves the selection where it was.
                        ResetGianaHead(s_Destination);
                        if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
                        {
                            ActualLevelId = s_Path[0] + '-' + s_Path[1];
                        }
                        else
                        {
                            ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
                        }
                        try
                        {
                            ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
                        }
                        catch (KeyNotFoundException e)
                        {
                            Debug.Log(e);
                            ActualLevelName = m_levels[ActualLevelId].name;
                        }
                        setGianaHead(ActualLevelId);
                    }
                }
                else
                {
                    // The full version's east swipe repeats the path choice and group-crossing
                    // scroll used for north.
                    List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.EAST);
                    LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.EAST);
                    if (!string.IsNullOrEmpty(path.destination))
                    {
                        if (path.destination == ActualLevelId)
                        {
                            s_Path = path.start.id.Split('-');
                        }
                        else
                        {
                            s_Path = path.end.id.Split('-');
                        }
                        int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
                        int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
                        int i_pos = System.Convert.ToInt16(s_Path[0]);
                        if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
                        {
                            if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
                            {
                                MoveMaponLevelChange(i_pos - 1, true);
                            }
                            else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
                            {
                                MoveMaponLevelChange(i_pos + 1, false);
                            }
                        }
                    }
                    ResetGianaHead(s_Destination);
                    if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
                    {
                        ActualLevelId = s_Path[0] + '-' + s_Path[1];
                    }
                    else
                    {
                        ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
                    }
                    try
                    {
                        ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
                    }
                    catch (KeyNotFoundException e)
                    {
                        Debug.Log(e);
                        ActualLevelName = m_levels[ActualLevelId].name;
                    }
                    setGianaHead(ActualLevelId);
                }
            }
            else if (move < -0.5f && !m_buttonActive)
            {
                m_buttonActive = true;
                string[] s_Path = ActualLevelId.Split('-');
                string[] s_Destination = ActualLevelId.Split('-');
                // West swipes run the same steps in every version, without a freemium gate.
                List<LevelGroup.MapObjPath> pathForLevelAndDirection = GetPathForLevelAndDirection(ActualLevelId, PathDirection.WEST);
                LevelGroup.MapObjPath path = GetPathFromListWithDirection(pathForLevelAndDirection, PathDirection.WEST);
                if (!string.IsNullOrEmpty(path.destination))
                {
                    if (path.destination == ActualLevelId)
                    {
                        s_Path = path.start.id.Split('-');
                    }
                    else
                    {
                        s_Path = path.end.id.Split('-');
                    }
                    int i_LastPosWeltpos = System.Convert.ToInt16(s_Destination[0]);
                    int i_LastPosLevelpos = System.Convert.ToInt16(s_Destination[1]);
                    int i_pos = System.Convert.ToInt16(s_Path[0]);
                    if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED && Game.GetGame().GetCurrentProfile().FullVersion())
                    {
                        if (i_LastPosLevelpos == 9 && i_LastPosWeltpos != 10 && i_pos > i_LastPosWeltpos)
                        {
                            MoveMaponLevelChange(i_pos - 1, true);
                        }
                        else if (i_LastPosLevelpos == 1 && i_LastPosWeltpos != 10 && i_LastPosWeltpos > 1 && i_LastPosWeltpos != 11 && i_pos < i_LastPosWeltpos)
                        {
                            MoveMaponLevelChange(i_pos + 1, false);
                        }
                    }
                }
                ResetGianaHead(s_Destination);
                if (Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + '-' + s_Path[1]) != GameProgress.LevelStatus.LEVEL_LOCKED)
                {
                    ActualLevelId = s_Path[0] + '-' + s_Path[1];
                }
                else
                {
                    ActualLevelId = s_Destination[0] + '-' + s_Destination[1];
                }
                try
                {
                    ActualLevelName = m_levelgroups[s_Path[0]].GetLevel(s_Path[0] + "-" + s_Path[1]).name;
                }
                catch (KeyNotFoundException e)
                {
                    Debug.Log(e);
                    ActualLevelName = m_levels[ActualLevelId].name;
                }
                setGianaHead(ActualLevelId);
            }
        }
    }

    public void SwipeEnd(SwipeDirection dir)
    {
        // Releases the swipe latch so the next swipe can move again.
        m_buttonActive = false;
    }

    /// <summary>
    /// Clears m_changeLevelTimerIsOn 0.4 seconds after a map-button jump. If the flag is already
    /// false, the coroutine ends at once.
    /// </summary>
    IEnumerator LevelChangeTimer()
    {
        if (m_changeLevelTimerIsOn)
        {
            yield return new WaitForSeconds(.4f);

            m_changeLevelTimerIsOn = false;
        }
    }

    /// <summary>
    /// On each tick it advances the scroll and positions the current group, plus the previous one
    /// during a transition. It then redraws the path dots from scratch and hides the pool sprites
    /// that were not used this frame.
    /// </summary>
    public void UpdateTimed(int delta)
    {
        m_buttonActive = false;
		UpdateScrolling(delta);
		
		int screenWidth = UserInterface.GetPixelScreenWidth();
        // The vertical slide distance is the group texture height, not the pixel height of the
        // screen.
        int screenHeight = LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
		
        Vector2 currentOffset = new Vector2(0, 0);
        Vector2 pastOffset = new Vector2(0, 0);
		if (s_scrolling)
		{
			// assert: current and past position differ by 1 in exactly one value
			Vector2 direction = (s_pastPos - s_currentPos);
			direction.y *= -1;
			
			currentOffset.x = direction.x * screenWidth * (s_scrollProgress - 1);
			currentOffset.y = direction.y * screenHeight * (s_scrollProgress - 1);
			
			pastOffset.x = direction.x * screenWidth * s_scrollProgress;
			pastOffset.y = direction.y * screenHeight * s_scrollProgress;
		}
		
		// Every group is hidden first, so only the one or two groups set visible below are drawn.
		for (int gridY = 0; gridY < c_nGridSize; gridY++)
		{
			for (int gridX = 0; gridX < c_nGridSize; gridX++)
			{
				if (m_grid[gridX, gridY] != null)
				{
					m_grid[gridX, gridY].SetVisible(false);
				}
			}
		}
		
		// This assumes the current cell holds a group, which Init makes sure of when it restores
		// the saved position.
		LevelGroup currentLevelGroup = m_grid[(int)s_currentPos.x, (int)s_currentPos.y];
		currentLevelGroup.SetVisible(true);
		currentLevelGroup.SetBGPos((int)currentOffset.x, (int)currentOffset.y);
		
		currentLevelGroup.Move(currentOffset);
		
		
		if (s_scrolling)
		{
			LevelGroup pastLevelGroup =  m_grid[(int)s_pastPos.x, (int)s_pastPos.y];
			pastLevelGroup.SetVisible(true);
			pastLevelGroup.SetBGPos((int)pastOffset.x, (int)pastOffset.y);
			pastLevelGroup.Move(pastOffset);
		}
		
		// Dots are handed out from index 0 again, first for the current group and then, during a
		// transition, for the previous group.
		m_nPathSpriteDrawCount = 0;
		DrawPaths(s_currentPos, currentOffset, false);
		if (s_scrolling)
		{
			DrawPaths(s_pastPos, pastOffset, true);
		}

		// Sprites not claimed by DrawPath this frame are hidden, so dots from an earlier frame
		// don't linger.
		while (m_nPathSpriteDrawCount < MAX_PATHSPRITES)
		{
			m_aPathSprites[m_nPathSpriteDrawCount].Hide(true);
			m_nPathSpriteDrawCount++;
		}
    }
	
	/// <summary>
	/// Ends the transition once progress reaches 1, then drops any overshoot and resets progress to
	/// 0. For example, deltas of 16 add 0.016 each, so the transition ends on the 63rd tick.
	/// Clearing m_autoScroll here lets touch input through again.
	/// </summary>
	void UpdateScrolling(int delta)
	{
		if (s_scrolling)
		{
			s_scrollProgress += delta * 0.001f;
			if (s_scrollProgress >= 1)
			{
				s_scrolling = false;
				s_scrollProgress = 0;
				m_autoScroll = false;
			}
		}
	}

    /// <summary>
    /// Reads the map in two passes over the same node list. The first pass creates every level and
    /// exit. The second builds paths, which look up both ends in m_levels and so need every level
    /// to exist first. It then sets the group offsets, fixes the default selection for the other
    /// world, marks the selection and scrolls to its group if another group is shown.
    /// </summary>
    public void ReadMapFile(string filename)
    {
        TextAsset oFile = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
        XMLNode oMainNode = XMLParser.Parse(oFile.text);
        XMLNodeList oMapobjList = oMainNode.GetNodeList("map>0>mapobj");
        // The last-played id is handed to every AddLevel call so each group can compare its levels
        // against it.
        string playerProgress = GameProgress.LastPlayedId;
        
        foreach (XMLNode oChild in oMapobjList)
        {
            string m_class = oChild.GetValue("@class");
            
            string position_string = oChild.GetValue("@position");
            // The position attribute holds "x y" and is scaled by 4. In the other world x is
            // mirrored first, so "100 200" gives (400, 800) in the main world and (3696, 800) in
            // the other. This branch reads the component's own isOtherWorld field.
            string[] pos_grid = position_string.Split(" "[0]);

            int pos_grid_x;

            if (!isOtherWorld)
            {
                pos_grid_x = System.Convert.ToInt32(pos_grid[0]) * 4;
            }
            else
            {
                int temp_grid_x = System.Convert.ToInt32(pos_grid[0]);
                pos_grid_x = (1024 - temp_grid_x) * 4;
            }
            int pos_grid_y = System.Convert.ToInt32(pos_grid[1]) * 4;

            if (m_class == "level")
            {
                LevelGroup.MapObjLevel level = new LevelGroup.MapObjLevel();
                level.id = oChild.GetValue("@id");
                level.name = oChild.GetValue("@name");
                level.position = new Vector2(pos_grid_x, pos_grid_y);
                // The optional attributes are recognised by a null GetValue. A non-empty
                // secretInGroup switches the marker animations to their secret_ forms, and a
                // missing value becomes string.Empty so those comparisons still work.
                if (oChild.GetValue("@secretingroup") != null)
                {
                    level.secretInGroup = oChild.GetValue("@secretingroup");
                }
                else
                {
                    level.secretInGroup = string.Empty;
                }
                if (oChild.GetValue("@savepoint") != null)
                {
                    level.savepoint = true;
                }
                else
                {
                    level.savepoint = false;
                }
                if (oChild.GetValue("@entryid") != null)
                {
                    level.entryId = oChild.GetValue("@entryid");
                }
                else
                {
                    level.entryId = string.Empty;
                }
                // Every level is registered with game progress, whatever the version or world.
                Game.GetGame().GetGameProgress().AddLevel(level.id);
                string[] levelid = level.id.Split('-');
                int group = System.Convert.ToInt32(levelid[0]);
				// In the free main world only group 1 levels go into the grid. m_levels still gets
				// all of them below.
				if (group == 1 ||  Game.GetGame().GetCurrentProfile().FullVersion() || Game.GetGame().isOtherWorld)
				{
	                // Group 10 has no cell of its own. Level 10-1 is added to group 4 (14 in the
	                // other world) and 10-2 to group 6 (or 16); other group 10 levels are added to
	                // no group.
	                if (group != 10)
	                {
	                    m_grid[(int)s_groupToGrid[group].x, (int)s_groupToGrid[group].y].AddLevel(level, playerProgress);
	                }
	                else
	                {
	                    int lastPlayed = System.Convert.ToInt32(levelid[1]);
	                    if (!Game.GetGame().isOtherWorld)
	                    {
	                        if (lastPlayed == 1)
	                        {
	                            m_grid[(int)s_groupToGrid[4].x, (int)s_groupToGrid[4].y].AddLevel(level, playerProgress);
	                        }
	                        else if (lastPlayed == 2)
	                        {
	                            m_grid[(int)s_groupToGrid[6].x, (int)s_groupToGrid[6].y].AddLevel(level, playerProgress);
	                        }
	                    }
	                    else
	                    {
	                        if (lastPlayed == 1)
	                        {
	                            m_grid[(int)s_groupToGrid[14].x, (int)s_groupToGrid[14].y].AddLevel(level, playerProgress);
	                        }
	                        else if (lastPlayed == 2)
	                        {
	                            m_grid[(int)s_groupToGrid[16].x, (int)s_groupToGrid[16].y].AddLevel(level, playerProgress);
	                        }
	                    }
	                    
	                } 
				}               
                m_levels[level.id] = level;
            }
            else if (m_class == "exit")
            {
                // The exit's target is scaled like a position, but in the other world it is
                // mirrored as 1024 minus the scaled x. Both the target and the exit's own position
                // are then turned into grid cells by integer division by the texture size. For
                // example, if LEVEL_GROUP_TEXTURE_SIZE_X were 1024, a pixel x of 2100 would land
                // in column 2.
                LevelGroup.MapObjExit exit = new LevelGroup.MapObjExit();
                string target_string = oChild.GetValue("@target");
                exit.position = new Vector2(pos_grid_x, pos_grid_y);
                string[] target_grid = target_string.Split(" "[0]);

                int target_x;
                if (!Game.GetGame().isOtherWorld)
                {
                    target_x = System.Convert.ToInt32(target_grid[0]) * 4;
                }
                else
                {
                    target_x = 1024 - (System.Convert.ToInt32(target_grid[0]) * 4);
                }
                int target_y = System.Convert.ToInt32(target_grid[1]) * 4;

                exit.target.x = target_x / LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
                exit.target.y = target_y / LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
                target_x = pos_grid_x / LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
                target_y = pos_grid_y / LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
                int actWorld = Game.GetWorld();
                // Exits are only added in the main world, when no world is preselected and the
                // exit's cell holds a group.
                if ( (actWorld == 0) && !Game.GetGame().isOtherWorld && (m_grid[target_x, target_y] != null))
                {
                    m_grid[target_x, target_y].AddExit(exit);
                }
            }
        }
        foreach (XMLNode oChild in oMapobjList)
        {
            string m_class = oChild.GetValue("@class");

            if (m_class == "level")
            {
                // This lookup succeeds because the first pass stored every level node. A path
                // destination missing from the file makes the m_levels lookup below throw
                // KeyNotFoundException.
                LevelGroup.MapObjLevel level = m_levels[oChild.GetValue("@id")];
                XMLNodeList paths = oChild.GetNodeList("path");
                int pathcounter = 0;
                
                if (paths != null)
                {
                    foreach (XMLNode path in paths)
                    {
                        string destinationId = path.GetValue("@destination");
                        LevelGroup.MapObjPath newpath = new LevelGroup.MapObjPath();
                        newpath.start = level;
                        newpath.destination = destinationId;
                        newpath.end = m_levels[newpath.destination];

                        Vector2 startPoint = newpath.start.position;
                        Vector2 endPoint = newpath.end.position;
                        float deltaX = startPoint.x - endPoint.x;
                        float deltaY = startPoint.y - endPoint.y;
                        // delta is start minus end, so Atan2(deltaX, deltaY) in degrees is mapped
                        // to a heading from 0 to 360 toward the end. For example, from (0,0), an
                        // end at (100,0) gets 90 (east), one at (0,100) gets 180 (south), one at
                        // (-100,0) gets 270, and one at (0,-100) gets 360, which counts as north.
                        float angle = Mathf.Atan2(deltaX, deltaY) * (float)(180 / System.Math.PI);
                        newpath.angle = (angle < 0) ? angle * (-1) : 360f - angle;
                        // These fixed pairs replace the computed heading. That changes which swipe
                        // direction picks the path.
                        if (newpath.start.id == "3-2" && newpath.destination == "3-3")
                        {
                            newpath.angle = 280;
                        }
                        if (newpath.start.id == "3-6" && newpath.destination == "3-7")
                        {
                            newpath.angle = 80;
                        }
                        if (newpath.start.id == "4-2" && newpath.destination == "4-3")
                        {
                            newpath.angle = 190;
                        }
                        if (newpath.start.id == "4-3" && newpath.destination == "10-1")
                        {
                            newpath.angle = 95;
                        }
                        if (newpath.start.id == "5-3" && newpath.destination == "5-4")
                        {
                            newpath.angle = 280;
                        }
                        if (newpath.start.id == "5-7" && newpath.destination == "5-8")
                        {
                            newpath.angle = 330;
                        }
                        if (newpath.start.id == "5-7" && newpath.destination == "5-10")
                        {
                            newpath.angle = 90;
                        }
                        if (newpath.start.id == "6-7" && newpath.destination == "10-2")
                        {
                            newpath.angle = 85;
                        }
                        if (newpath.start.id == "7-2" && newpath.destination == "7-3")
                        {
                            newpath.angle = 270;
                        }
                        if (newpath.start.id == "7-3" && newpath.destination == "7-4")
                        {
                            newpath.angle = 275;
                        }
                        if (newpath.start.id == "7-7" && newpath.destination == "7-8")
                        {
                            newpath.angle = 275;
                        }

                        // Each path goes into the global list and into the level's own paths,
                        // keyed by a counter that starts at 0 for each level.
                        m_paths.Add(newpath);
                        level.paths[pathcounter] = newpath;
                        pathcounter++;

                    }
                }
            }
        }

        // Each present group gets an offset of its column and row times LevelGroup.s_pixelOffset.
        for (int gridY = 0; gridY < c_nGridSize; gridY++)
        {
            for (int gridX = 0; gridX < c_nGridSize; gridX++)
            {
                if (m_grid[gridX, gridY] != null)
                {
                    m_grid[gridX, gridY].SetOffset(new Vector2(gridX * LevelGroup.s_pixelOffset.x, gridY * LevelGroup.s_pixelOffset.y));
                }
            }
        }

        // Create's default "1-1" does not exist in the other world, whose first level is "11-1".
        if (ActualLevelId == "1-1" && Game.GetGame().isOtherWorld)
        {
            ActualLevelId = "11-1";
        }

        setGianaHead(ActualLevelId);              

        string mapLeveltoCompare;

        // Group 10 levels live inside other groups, so 10-1 is compared through 4-3 and 10-2
        // through 6-7 when checking which group should be shown.
        if (ActualLevelId == "10-1")
        {
            mapLeveltoCompare = "4-3";
        }
        else if (ActualLevelId == "10-2")
        {
            mapLeveltoCompare = "6-7";
        }
        else
        {
            mapLeveltoCompare = ActualLevelId;
        }

        // If the shown group is not the selection's group, the map scrolls there. The shown
        // group's number is the text after the '0' in its name; for example, "map01" splits into
        // "map" and "1", so with "3-5" selected MoveMapToLastPlayedLevel(1, "3-5") runs.
        if(m_grid[(int)s_currentPos.x, (int)s_currentPos.y].name != m_levelgroups[mapLeveltoCompare.Split("-"[0])[0]].name)
        {
            string temp = m_grid[(int)s_currentPos.x, (int)s_currentPos.y].name.Split("0"[0])[1];

            if(temp == "1")
            {
                MoveMapToLastPlayedLevel(1, mapLeveltoCompare);
            }
            else
            {
                MoveMapToLastPlayedLevel(System.Convert.ToInt16(temp), mapLeveltoCompare);
            }
        }
    }
	
	/// <summary>
	/// Maps touches onto the current group for hover, tap and swipe handling. A tap that the group
	/// reports as an exit jumps to the first level of the next group, or the last level of the
	/// previous one, and scrolls there. Nothing is handled during a scripted scroll or while a
	/// loading screen shows.
	/// </summary>
	public void IncomingTouchEvent( TouchEvent touchEvent, int x, int y, int past_x, int past_y )
	{
        if (m_autoScroll || MenuManager.LoadingScreenShown)
        {
            return;
        }
		// Only x is rescaled. For example, a width of 1280 against a target of 1024 gives a scale
		// of 1.25 and an offset of 128, so x = 100 becomes 125 - 128 = -3, while y is left as it
		// came.
		int iWindowXSize = UserInterface.GetPixelScreenWidth();
		
		float fWindowScale = (float)iWindowXSize / (float)UserInterface.TARGET_SCREEN_WIDTH;
		
		int nOffset = ( iWindowXSize - UserInterface.TARGET_SCREEN_WIDTH ) / 2;
		
		x = (int)( x * fWindowScale ) - nOffset;
		past_x = (int)(past_x * fWindowScale) - nOffset;

        switch( touchEvent )
        {
            case TouchEvent.TOUCH_EVENT_BEGIN:
            {
                m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Hover(x, y);

                // The swipe start is taken only when no swipe is in progress, so a second
                // touch-down does not reset a swipe.
                if( m_swipeState == SwipeState.SWIPE_NONE )
                {
                    m_swipeStartPos.x = x;
                    m_swipeStartPos.y = y;

                    m_swipeCurrentPos = m_swipeStartPos;
                }

                // The tap start is likewise recorded only from the idle state.
                if( m_tapState == TapState.TAP_NONE )
                {
                    m_tapState = TapState.TAP_STARTED;
                    m_tapPosition.x = x;
                    m_tapPosition.y = y;
                }

                break;
            }

            case TouchEvent.TOUCH_EVENT_MOVE:
            {
                m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Hover(x, y);

                // The tracked point follows only events whose new or previous coordinates equal
                // it. Events that don't continue from the tracked point leave it unchanged.
                if (x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y || past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y)
                {
                    m_swipeCurrentPos.x = x;
                    m_swipeCurrentPos.y = y;
                }

                if( !m_stopSwipe )
                {

                    // The tests run in the order up, down, right, left, and each runs only while
                    // idle or already in its own direction. A first move past 10 pixels on both
                    // axes therefore locks to up or down. Scroll has an empty body here, so
                    // setting the state is the only effect.
                    if( m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_UP ) 
                    {
                        if( m_swipeCurrentPos.y - m_swipeStartPos.y < -TOUCH_SCROLL_DISTANCE ) 
                        {
                            m_swipeState = SwipeState.SWIPE_UP;
                            Scroll(m_swipeState, y);
                        }
                    }

                    if( m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_DOWN )
                    {
                        if( m_swipeCurrentPos.y - m_swipeStartPos.y > TOUCH_SCROLL_DISTANCE )
                        {
                            m_swipeState = SwipeState.SWIPE_DOWN;
                            Scroll(m_swipeState, y);
                        }
                    }

                    if( m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_RIGHT )
                    {
                        if( m_swipeCurrentPos.x - m_swipeStartPos.x > TOUCH_SCROLL_DISTANCE )
                        {
                            m_swipeState = SwipeState.SWIPE_RIGHT;
                            Scroll(m_swipeState, x);
                        }
                    }

                    if (m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_LEFT)
                    {
                        if( m_swipeCurrentPos.x - m_swipeStartPos.x < -TOUCH_SCROLL_DISTANCE )
                        {
                            m_swipeState = SwipeState.SWIPE_LEFT;
                            Scroll(m_swipeState, x);
                        }
                    }

                }

                break;
            }

            case TouchEvent.TOUCH_EVENT_RELEASE:
            case TouchEvent.TOUCH_EVENT_CANCEL:
            {
                // Reaching the tracked point on release re-enables swipe detection.
                if (m_stopSwipe)
                {
                    if (x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y || past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y)
                    {
                        m_stopSwipe = false;
                    }
                }
                
                // For example, a touch that starts at (200,300) and is released at (230,330)
                // differs by 30 on each axis, which is under 40, so it counts as a tap.
                if( ( m_tapState == TapState.TAP_STARTED )
                 && ( Mathf.Abs( m_tapPosition.x - x ) < s_maxTapDistance.x )
                 && ( Mathf.Abs( m_tapPosition.y - y ) < s_maxTapDistance.y ) )
                {
                    m_tapPosition.x = x;
                    m_tapPosition.y = y;

                    // Taps are ignored during a transition. LevelGroup.Tap returns a grid offset,
                    // and only a non-zero one leads on to a neighbouring group.
                    if( !s_scrolling )
                    {
                        Vector2 offset = m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Tap(x, y);
                        
                        if (offset != new Vector2(0, 0))
                        {
                            // Group numbers are read from the names of the current and the
                            // neighbouring group. The neighbouring cell, current cell plus offset,
                            // must hold a group, or the name access fails.
                            int i_LastPosWeltpos = System.Convert.ToInt16(m_grid[(int)s_currentPos.x, (int)s_currentPos.y].name.Split("0"[0])[1]);
                            int i_PosWeltpos = System.Convert.ToInt16(m_grid[(int)(offset.x + s_currentPos.x), (int)(offset.y + s_currentPos.y)].name.Split("0"[0])[1]);
                            // Moving to a higher-numbered group repeats the next-map button logic.
                            // Any other move repeats the previous-map logic. Both happen only in
                            // the full version.
                            if (i_LastPosWeltpos < i_PosWeltpos)
                            {
                                if (Game.GetGame().GetCurrentProfile().FullVersion())
                                {
                                    string[] s_Path = ActualLevelId.Split('-');
                                    int i_pos = System.Convert.ToInt16(s_Path[0]);
                                    int i_LastPos = i_pos;
                                    i_pos++;
                                    if (Game.GetGame().GetGameProgress().CheckLevelStatus(i_pos.ToString() + '-' + '1') != GameProgress.LevelStatus.LEVEL_LOCKED && i_LastPos < 9)
                                    {
                                        ActualLevelId = i_pos.ToString() + '-' + '1';
                                        MoveMaponLevelChange(i_pos - 1, true);
                                        ResetGianaHead(s_Path);
                                        setGianaHead(ActualLevelId);
                                    }
                                }
                            }
                            else
                            {
                                if (Game.GetGame().GetCurrentProfile().FullVersion())
                                {
                                    string[] s_Path = ActualLevelId.Split('-');
                                    int i_pos = System.Convert.ToInt16(s_Path[0]);
                                    int i_LastPos = i_pos;
                                    i_pos--;
                                    if (i_LastPos != 1)
                                    {
                                        ActualLevelId = i_pos.ToString() + '-' + '9';
                                        MoveMaponLevelChange(i_pos + 1, false);
                                        ResetGianaHead(s_Path);
                                        setGianaHead(ActualLevelId);
                                    }
                                }
                            }
                        }
                    }
                }
                // Tap tracking resets on every release or cancel, whether or not a tap fired.
                m_tapState = TapState.TAP_NONE;
                
                // The swipe direction lock clears only when the release happens at the tracked
                // point.
                if( m_swipeState != SwipeState.SWIPE_NONE )
                {
                    if (past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y || x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y)
                    {
                        m_swipeState = SwipeState.SWIPE_NONE;
                    }
                }				
                break;
            }
        }
	}

    /// <summary>
    /// Puts a level's marker back to its plain animation, chosen by progress status and by whether
    /// the level is a secret one. In the free main world every id is treated as group 1. Group 10
    /// markers are found in the groups that host them.
    /// </summary>
    private void ResetGianaHead(string[] s_ID)
    {
        string pos = s_ID[0];
        string level = s_ID[1];
        string posTexture = s_ID[0];
        if(Game.GetGame().isOtherWorld)
        {
            int i_LastPos = System.Convert.ToInt16(s_ID[0]);
            // In the other world the group text goes through a number and back, which drops
            // leading zeros, so "011" becomes "11".
            posTexture = i_LastPos.ToString();
        }

        if(!Game.GetGame().GetCurrentProfile().FullVersion() && !Game.GetGame().isOtherWorld)
        {
            posTexture = "1";
            pos = "1";
        }

        string s_anim = string.Empty;
        GameProgress.LevelStatus levelStatus = Game.GetGame().GetGameProgress().CheckLevelStatus(posTexture + '-' + level);

        // For 10-1 the marker lives in group 4 (14 in the other world). A locked status matches no
        // case, which leaves s_anim empty.
        if (s_ID[0] == "10" && level == "1")
        {
            switch (levelStatus)
            {
                case GameProgress.LevelStatus.LEVEL_UNLOCKED:
                    s_anim = "Level_unlocked";
                    break;

                case GameProgress.LevelStatus.LEVEL_PERFECT:
                    s_anim = "Level_perfect";
                    break;

                case GameProgress.LevelStatus.LEVEL_COMPLETED:
                    s_anim = "Level_completed";
                    break;
            }
            m_levelgroups[Game.GetGame().isOtherWorld ? "14" : "4"].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
            m_levelgroups[Game.GetGame().isOtherWorld ? "14" : "4"].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim(s_anim);
        }
        else if (s_ID[0] == "10" && level == "2")
        {
            switch (levelStatus)
            {
                case GameProgress.LevelStatus.LEVEL_UNLOCKED:
                    s_anim = "Level_unlocked";
                    break;

                case GameProgress.LevelStatus.LEVEL_PERFECT:
                    s_anim = "Level_perfect";
                    break;

                case GameProgress.LevelStatus.LEVEL_COMPLETED:
                    s_anim = "Level_completed";
                    break;
            }
            m_levelgroups[Game.GetGame().isOtherWorld ? "16" : "6"].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
            m_levelgroups[Game.GetGame().isOtherWorld ? "16" : "6"].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim(s_anim);
        }
        else
        {

            // Secret levels use secret_ animations, and completed and perfect secret levels share
            // "secret_played".
            switch (levelStatus)
            {
                case GameProgress.LevelStatus.LEVEL_LOCKED:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_locked" : "Level_locked";
                    break;

                case GameProgress.LevelStatus.LEVEL_UNLOCKED:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_unlocked" : "Level_unlocked";
                    break;

                case GameProgress.LevelStatus.LEVEL_COMPLETED:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_played" : "Level_completed";
                    break;

                case GameProgress.LevelStatus.LEVEL_PERFECT:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_played" : "Level_perfect";
                    break;
            }
            m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
            m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim(s_anim);
        }
    }

    /// <summary>
    /// Marks a level as selected with the _set animations and records it as the last played. A
    /// locked level is skipped entirely and changes nothing.
    /// </summary>
    private void setGianaHead(string s_LevelID)
    {
        string s_anim = string.Empty;
        string[] s_Path = s_LevelID.Split('-');
        GameProgress.LevelStatus levelStatus = Game.GetGame().GetGameProgress().CheckLevelStatus(s_Path[0] + "-" + s_Path[1]);

        if (levelStatus == GameProgress.LevelStatus.LEVEL_LOCKED)
        {
            return;
        }

        GameProgress.LastPlayedId = s_Path[0] + "-" + s_Path[1];
        // The name is refreshed from ActualLevelId, not from the argument. The two differ when
        // MoveMapToLastPlayedLevel passes its destination.
        if (m_levels.ContainsKey(ActualLevelId)) ActualLevelName = m_levels[ActualLevelId].name;
        string pos = s_Path[0];
        string level = s_Path[1];
        string posTexture = s_Path[0];
        if(Game.GetGame().isOtherWorld)
        {
            int i_LastPos = System.Convert.ToInt16(s_Path[0]);
            posTexture = i_LastPos.ToString();
        }

        if(!Game.GetGame().GetCurrentProfile().FullVersion() && !Game.GetGame().isOtherWorld)
        {
            posTexture = "1";
            pos = "1";
        }

        // Group 10 ids are redirected to their host group: 4 or 14 for level 1, and 6 or 16 for
        // level 2. A missing level is logged and the name is reloaded from m_levels.
        if (posTexture == "10")
        {
            if (level == "1")
            {
                pos = Game.GetGame().isOtherWorld ? "14" : "4";
            }
            else if(level == "2")
            {
                pos = Game.GetGame().isOtherWorld ? "16" : "6";
            }
            
            switch (levelStatus)
            {
                case GameProgress.LevelStatus.LEVEL_UNLOCKED:
                    try
                    {
                        m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
                        m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim("Level_unlocked_set");
                    }
                    catch (KeyNotFoundException e)
                    {
                        Debug.Log(e);
                        ActualLevelName = m_levels[ActualLevelId].name;
                    }
                    break;

                case GameProgress.LevelStatus.LEVEL_COMPLETED:
                case GameProgress.LevelStatus.LEVEL_PERFECT:
                    try
                    {
                        m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
                        m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim("Level_completed_set");
                    }
                    catch (KeyNotFoundException e)
                    {
                        Debug.Log(e);
                        ActualLevelName = m_levels[ActualLevelId].name;
                    }
                    break;
            }
        }
        else
        {
            switch (levelStatus)
            {
                case GameProgress.LevelStatus.LEVEL_UNLOCKED:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_unlocked_set" : "Level_unlocked_set";
                    break;

                case GameProgress.LevelStatus.LEVEL_COMPLETED:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_played_set" : "Level_completed_set";
                    break;

                case GameProgress.LevelStatus.LEVEL_PERFECT:
                    s_anim =
                        (m_levelgroups[pos].GetLevel(posTexture + '-' + level).secretInGroup != string.Empty) ?
                        "secret_played_set" : "Level_perfect_set";
                    break;
            }
            m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.Hide(true);
            m_levelgroups[pos].GetLevel(posTexture + '-' + level).levelMarker.PlayAnim(s_anim);
        }
    }

    /// <summary>
    /// Picks the unit grid move between neighbouring groups and starts it. With b_vor the caller
    /// passes the target group minus 1, and the increment turns it into the target; without b_vor
    /// it passes the group being left. The table matches the main world's snake. For example, going
    /// forward from 3 to 4 gives id 4, hor -1, which is negated to (1,0): (2,2) to (3,2). Going
    /// back from 3 gives id 3, (0,1): (2,2) to (2,3).
    /// </summary>
    private void MoveMaponLevelChange(int i_WorldID, bool b_vor)
    {
        if (b_vor)
        {
            i_WorldID++;
        }
        
        Vector2 vertbewegung;
        float hor = 0;
        float vert = 0;
        if (i_WorldID == 2 || i_WorldID == 4)
        {
            hor = -1;
            vert = 0;
        }
        else if (i_WorldID == 3 || i_WorldID == 5 || i_WorldID == 7)
        {
            hor = 0;
            vert = 1;
        }
        else
        {
            hor = 1;
            vert = 0;
        }
        
        if (b_vor)
        {
            hor = -hor;
            vert = -vert;
        }
        vertbewegung = new Vector2(hor, vert);
        // m_autoScroll is raised before MoveMap so touches are dropped until UpdateScrolling
        // finishes the transition.
        m_autoScroll = true;
        MoveMap(vertbewegung);
    }

    private void MoveMapToLastPlayedLevel(int i_StartWorld, string s_Destination)
    {
        // Iteration k yields the move from group k+1 to k+2: (1,0), (0,-1), (1,0), (0,-1), (-1,0),
        // (0,-1), (-1,0), (-1,0). For example, start 1 and destination "3-5" run two moves, (1,3)
        // to (2,3) to (2,2). Both moves land in s_currentPos at once, and only the last one sets
        // s_pastPos for the visible slide. A destination at or below the start group never
        // scrolls.
        int i_Dest = System.Convert.ToInt16(s_Destination.Split("-"[0])[0]);

        Vector2 worldpos = new Vector2(0, 0);
        float horbewegung = 1;
        float verbewegung = 0;
        int helper = -1;
        int i_Vergleich = 0;

        // This walks the groups from the destination group down to group 1. Each step alternates
        // the unit move between horizontal and vertical, but MoveMap only runs once the step count
        // has reached the start group. The sign pattern changes after three and after six steps,
        // and these moves have to match the snake layout of s_groupToGrid in the main world.
        for (; i_Dest != 1; i_Dest--)
        {
            worldpos = new Vector2(horbewegung, verbewegung);
            m_autoScroll = true;
            if (i_StartWorld <= i_Vergleich + 1)
            {
                MoveMap(worldpos);
            }
            if (i_Vergleich < 6)
            {
                verbewegung = verbewegung + helper;

                if (i_Vergleich < 3)
                {
                    horbewegung = horbewegung + helper;
                }
                else
                {
                    horbewegung = horbewegung - helper;
                }
            }

            helper = -helper;

            i_Vergleich++;
        }
        setGianaHead(s_Destination);
    }

    /// <summary>
    /// Moves s_currentPos by one step only when the current group allows a move that way. It then
    /// starts a transition from progress 0, saves the new cell to the profile for the active world,
    /// and writes the profile data on every successful move.
    /// </summary>
    private void MoveMap(Vector2 positionChange)
    {
		
        if (m_grid[(int)s_currentPos.x, (int)s_currentPos.y].IsScrollPossible(positionChange))
        { // gibt true zurück, wenn es ein neues feld zum scrollen gibt.
            s_pastPos = s_currentPos;
            s_currentPos.x += positionChange.x;
            s_currentPos.y += positionChange.y;

            s_scrolling = true;
            s_scrollProgress = 0;

            // The choice of save slot reads the component's own isOtherWorld field.
            if (!isOtherWorld)
            {
                Game.GetGame().GetCurrentProfile().SaveMapPosition((int)s_currentPos.x, (int)s_currentPos.y);
            }
            else
            {
                Game.GetGame().GetCurrentProfile().SaveMapPosition2((int)s_currentPos.x, (int)s_currentPos.y);
            }
            Game.GetGame().SaveProfileData();

        }
    }
		
	/// <summary>
	/// Lays dots 40 units apart from p1 toward p2, skipping the first 60 units and stopping short
	/// of p2. For example, (0,0) to (200,0) gives myMax 5 and 4 dots at x = 60, 100, 140 and 180.
	/// Any distance under 80 draws none.
	/// </summary>
	private void DrawPath(Vector2 p1, Vector2 p2)
	{
		float offset = 40f;
		Vector2 vector = new Vector2(p2.x - p1.x, p2.y - p1.y);
		float distance = (float)(vector.magnitude);
		int myMax = (int)distance / (int)offset;
		vector.x = p2.x - p1.x;
		vector.y = p2.y - p1.y;
		vector.Normalize();
		vector *= offset;
		p1.x = p1.x + vector.x * 1.5f;
		p1.y = p1.y + vector.y * 1.5f;
		for (int i = 0; i < myMax - 1; i++)
		{
			m_aPathSprites[m_nPathSpriteDrawCount].SetPos((int)p1.x, (int)p1.y, 5);
			m_aPathSprites[m_nPathSpriteDrawCount].Hide(false);
			
			m_nPathSpriteDrawCount++;
			p1.x = p1.x + vector.x;
			p1.y = p1.y + vector.y;
		}		
	}
	
	/// <summary>
	/// Draws dots for one group. First comes a connector from the previous group's level 9 to this
	/// group's first ordinary level. Then come paths from each completed or perfect level, drawn
	/// marker to marker inside the group, or to a level in another group. When past is true, the
	/// connector is drawn only on forward transitions and cross-group paths only on backward ones.
	/// </summary>
	private void DrawPaths(Vector2 gridPos, Vector2 levelOffset, bool past)
	{
		Dictionary<string, LevelGroup.MapObjLevel> levels = m_grid[(int)gridPos.x, (int)gridPos.y].GetLevels();
		
		if(!past || GetGroupNumber(s_currentPos) > GetGroupNumber(s_pastPos) )
		{
			Dictionary<string, LevelGroup.MapObjLevel>.Enumerator enumerator = levels.GetEnumerator();
			enumerator.MoveNext();
			LevelGroup.MapObjLevel startpath = enumerator.Current.Value;
			bool foundlvl = false;
			// This takes the first entry the enumerator yields whose id does not begin with "10-",
			// since group 10 levels hosted here are not the group's entry point.
			while(!foundlvl)
			{
				if(startpath.id.Substring(0,3) != "10-")
				{
					foundlvl = true;
				}
				else
				{
					enumerator.MoveNext();
					startpath = enumerator.Current.Value;
				}
			}
		
			Vector2 startPos 	= (Vector2)startpath.levelMarker.GetPos();
			
			string[] s_Path = startpath.id.Split('-');
			int pos = System.Convert.ToInt32(s_Path[0]);
			pos = pos-1;
			// For example, a first level of "3-1" draws from "2-9". Group 1 gets 0 and draws no
			// connector, and 11 gets 10, which is skipped. The end point is converted through this
			// group's screen mapping, flipped as 768 - (y + 384), and shifted by this group's
			// slide offset.
			if(pos > 0 && pos != 10)
			{
				Vector2 newGridPos = s_groupToGrid[pos];
				string endPosId = pos + "-9";
				Vector2 endPos 		= m_grid[(int)newGridPos.x, (int)newGridPos.y].GetLevel(endPosId).position;
				Vector2 displayStartPoint = m_grid[(int)gridPos.x, (int)gridPos.y].AbsolutePositionToScreenPosition(endPos);
				displayStartPoint.y = 768 - (displayStartPoint.y + 384);
				displayStartPoint += levelOffset;
				
				DrawPath(startPos, displayStartPoint);
			}
		}
		
		IEnumerator e = levels.GetEnumerator();
		while (e.MoveNext())
		{
			LevelGroup.MapObjLevel startpath = ((KeyValuePair<string, LevelGroup.MapObjLevel>)e.Current).Value;
			// Only completed or perfect levels draw their outgoing paths, so dots appear behind
			// the player's progress.
			if (Game.GetGame().GetGameProgress().CheckLevelStatus(startpath.id) != GameProgress.LevelStatus.LEVEL_COMPLETED
				&& Game.GetGame().GetGameProgress().CheckLevelStatus(startpath.id) != GameProgress.LevelStatus.LEVEL_PERFECT)
			{
				continue;
			}
			
			string[] s_Path = startpath.id.Split('-');
			int pos = System.Convert.ToInt32(s_Path[0]);
			// In the free version only group 1 levels draw paths.
			if(pos > 1 && !Game.GetGame().GetCurrentProfile().FullVersion())
			{
				continue;
			}
			
			IEnumerator paths = startpath.paths.GetEnumerator();
			while (paths.MoveNext())
			{
				LevelGroup.MapObjPath path = ((KeyValuePair<int, LevelGroup.MapObjPath>)paths.Current).Value;
				// Destinations in the same group connect marker to marker. Others are looked up
				// through their own group in the grid and mapped onto this group's screen, in the
				// full version only.
				if (levels.ContainsKey(path.destination))
				{
					Vector2 startPoint = (Vector2)startpath.levelMarker.GetPos();
					Vector2 endPoint = (Vector2)levels[path.destination].levelMarker.GetPos();
					DrawPath(startPoint, endPoint);			
				}
				else if(!past || GetGroupNumber(s_currentPos) < GetGroupNumber(s_pastPos))
				{
					Vector2 startPoint = (Vector2)startpath.levelMarker.GetPos();
					string[] s_endPath = path.destination.Split('-');
					int pos_end = System.Convert.ToInt32(s_endPath[0]);
					
					if(Game.GetGame().GetCurrentProfile().FullVersion())
                	{
						Vector2 newGridPos = s_groupToGrid[pos_end];
						Vector2 endPointPos = m_grid[(int)newGridPos.x,(int)newGridPos.y].GetLevel(path.destination).position;
						
						Vector2 endPoint = m_grid[(int)gridPos.x, (int)gridPos.y].AbsolutePositionToScreenPosition(endPointPos);
						endPoint.y = 768 - (endPoint.y + 384);
						endPoint += levelOffset;
			        	DrawPath(startPoint, endPoint);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reverse lookup of s_groupToGrid by a linear search. Coordinates are truncated to int before
	/// comparing, and 0 means no group sits at that cell.
	/// </summary>
	private int GetGroupNumber(Vector2 groupPos)
	{
        IEnumerator e = s_groupToGrid.GetEnumerator();
        while (e.MoveNext())
        {
            KeyValuePair<int, Vector2> gg = (KeyValuePair<int, Vector2>)e.Current;
            if ((int)gg.Value.x == (int)groupPos.x && (int)gg.Value.y == (int)groupPos.y)
            {
                return gg.Key;
            }
        }
		
        return 0;
    }
	
	/// <summary>
	/// Gathers every path touching levelid whose heading from levelid falls in the open half-circle
	/// for dir. North covers above 270 or below 90, east 0 to 180, south 90 to 270 and west 180 to
	/// 360. The bounds are strict, so a heading of exactly 90 counts only as east. Paths that end
	/// at levelid are turned by 180 degrees first; for example, 90 becomes 270 and so counts as
	/// west.
	/// </summary>
	private List<LevelGroup.MapObjPath> GetPathForLevelAndDirection(string levelid, PathDirection dir)
	{
		List<LevelGroup.MapObjPath> pathListFromLevelid = new List<LevelGroup.MapObjPath>();
		
		float west, east;
		switch (dir)
		{
		case PathDirection.NORTH:
			west = 270f;
			east = 90f;
			break;
		case PathDirection.EAST:
			west = 0f;
			east = 180f;
			break;
		case PathDirection.SOUTH:
			west = 90f;
			east = 270f;
			break;
		case PathDirection.WEST:
			west = 180f;
			east = 360f;
			break;
		default:
			west = 361f;
			east = 361f;
			break;
		}
		
		foreach (LevelGroup.MapObjPath path in m_paths)
		{
			if (path.start.id == levelid)
			{
				if(dir == PathDirection.NORTH)
				{
					if(path.angle > west || path.angle < east) {pathListFromLevelid.Add(path);}
				}
				else
				{
					if(path.angle > west && path.angle < east) {pathListFromLevelid.Add(path);}
				}
			}
			else if (path.end.id == levelid)
			{
				// Turning by 180 and wrapping keeps the heading between 0 and 360. For example, 30
				// becomes -150 and then 210.
				float negativAngle = path.angle - 180f;
				if(negativAngle < 0)
				{
					negativAngle = 360f + negativAngle;
				}
				if(dir == PathDirection.NORTH)
				{
					if(negativAngle > west || negativAngle < east) {pathListFromLevelid.Add(path);}
				}
				else
				{
					if(negativAngle > west && negativAngle < east) {pathListFromLevelid.Add(path);}
				}
			}
		}
		return pathListFromLevelid;
	}
	
	/// <summary>
	/// Chooses, from the candidates, the path whose heading is closest to the ideal direction: 0
	/// for north, 90 east, 180 south and 270 west. The distance wraps around the circle. If the
	/// list is empty, or dir is none of the four, the freshly constructed path is returned.
	/// </summary>
	private LevelGroup.MapObjPath GetPathFromListWithDirection(List<LevelGroup.MapObjPath> plist, PathDirection dir)
	{
		LevelGroup.MapObjPath destPath = new LevelGroup.MapObjPath();
		float tmpMiddle;
		float middle = 361f;
		
		switch (dir)
		{
		case PathDirection.NORTH:
			tmpMiddle = 0f;
			break;
		case PathDirection.SOUTH:
			tmpMiddle = 180f;
			break;
		case PathDirection.EAST:
			tmpMiddle = 90f;
			break;
		case PathDirection.WEST:
			tmpMiddle = 270f;
			break;
		default:
			tmpMiddle = 361f;
			break;
		}
		
		if (tmpMiddle < 360f)
		{
			foreach (LevelGroup.MapObjPath path in plist)
			{	
				float tmpAngle;
				// When the current level is the path's destination, the angle is turned by 180
				// degrees before it is compared with the ideal direction. The closest
				// match wins; on a tie, the earlier path in the list is kept.
				if(path.destination == ActualLevelId)
				{
					tmpAngle = Mathf.Abs(tmpMiddle - ((path.angle + 180f) % 360f));
				}
				else
				{
					tmpAngle = Mathf.Abs(tmpMiddle - path.angle);
				}
				// The shorter way around the circle is used. For example, a north check against
				// 350 gives |0 - 350| = 350, which becomes 10. For east, 60 and 120 both give 30,
				// and the earlier one is kept.
				tmpAngle = Mathf.Min(tmpAngle, 360f - tmpAngle);
				if (tmpAngle < middle)
				{
					middle = tmpAngle;
					destPath = path;
				}
			}
		}
		return destPath;
	}
	
    /// <summary>
    /// Looks up a group's cell, falling back to the start cell of the active world when the number
    /// has no entry.
    /// </summary>
    private Vector2 GetGroupPosition(int groupNumber)
    {
        if (s_groupToGrid.ContainsKey(groupNumber))
        {
            return s_groupToGrid[groupNumber];
        }

        if (!Game.GetGame().isOtherWorld)
        {
            return new Vector2(1, 3);
        }

        return new Vector2(2, 3);
    }

    /// <summary>
    /// These accessors read and replace the static cell shared by all instances. SetCurrentPosition
    /// does not check that the cell holds a group.
    /// </summary>
    public static Vector2 GetCurrentPosition()
    {
        return s_currentPos;
    }

    public static void SetCurrentPosition(Vector2 pos)
    {
        s_currentPos = pos;
    }

    /// <summary>
    /// Returns the id that comes after levelId in the main sequence. For example, "3-4" gives
    /// "3-5", "3-9" gives "4-1" and "9-9" gives "10-1". Group 10, level 10 and "9-2" return
    /// string.Empty.
    /// </summary>
    public static string GetLevelUnlockedBy(string levelId)
    {
        int x, y;
        string[] worldLevelIds = levelId.Split("-"[0]);
        x = System.Convert.ToInt32(worldLevelIds[0]);
        y = System.Convert.ToInt32(worldLevelIds[1]);

        if( (x == 10) || (y == 10) )
        {
            return string.Empty;
        }

        if((x == 9) && (y == 2))
        {
            return string.Empty;
        }

        if (y == 9)
        {
            x++;
            y = 1;
        }
        else
        {
            y++;
        }
        string destination = x + "-" + y;
        return destination;
    }
	
	void Scroll(SwipeState direction, int newPos)
	{
	}

    /// <summary>
    /// Decides whether an exit can be taken. The exit's pixel position is divided by the texture
    /// size into a cell; the division is float, and GetGroupNumber truncates it, so 2.5 reads as
    /// column 2. Moving to a lower group is always allowed. Moving to a higher one is allowed only
    /// when that group's first level, for example "4-1", is not locked. A missing group at either
    /// end, or the same group, gives false.
    /// </summary>
    public bool IsExitAvailable(LevelGroup.MapObjExit exit)
    {
	    Vector2 currentPos = exit.position;
        currentPos.x /= LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
        currentPos.y /= LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
        Vector2 posChange = exit.positionChange;

        int currentId = 0;
        currentId = GetGroupNumber(currentPos);
        if (currentId == 0)
        {
            return false;
        }

        Vector2 destinationPos = currentPos + posChange;
        int destinationId = 0;
        destinationId = GetGroupNumber(destinationPos);
        if (destinationId == 0)
        {
            return false;
        }

        if (destinationId < currentId)
        {
            return true;
        }
        else if (destinationId > currentId)
        {
            string y0 = destinationId + "-1";
            if (Game.GetGame().GetGameProgress().CheckLevelStatus(y0) != GameProgress.LevelStatus.LEVEL_LOCKED)
            {
                return true;
            }
        }
        return false;
    }
}
