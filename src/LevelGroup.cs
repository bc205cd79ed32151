/*
 * Builds one map section as a component under a parent object: Create attaches it, and Init loads
 * the background texture into a new material and sprite. AddLevel and AddExit then create markers.
 * AddLevel picks each level's animation from game progress, and AddExit keeps only the exits the
 * world map reports as available. SetOffset converts each object's absolute map position into a
 * screen position, places its marker and caches that position; Move shifts markers from that cache
 * when scrolling, and Tap hit-tests against it. Tap either returns an exit's scroll step or starts
 * an unlocked level, and SetVisible hides or shows the background and all markers together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelGroup : MonoBehaviour 
{
	private const float TEXTURE_SCALING_RATE_X = 1.0f;
	private const float TEXTURE_SCALING_RATE_Y = 1.0f;
	/// <summary>
	/// Tap radius in the same units as the cached marker positions; Tap compares squared distances,
	/// so a hit needs dx*dx + dy*dy below 1225.
	/// </summary>
	private const int s_tapDistance = 35;


	public class MapObjLevel
	{
		public Vector2 position;
		public string id;
		public string name;
		public bool savepoint;
		public string secretInGroup;
		public string entryId;
		public AnimSprite levelMarker; // the position on the map
		/// <summary>
		/// Screen position computed in SetOffset before the y flip; Tap compares taps against it
		/// and Move adds scroll offsets to it.
		/// </summary>
		public Vector2 m_oMarkerPosition;
		public Vector2 m_orgPos;
		public AnimSprite savePointMarker; // the optional position of the savepoint marker
		public Dictionary<int, MapObjPath> paths = new Dictionary<int, MapObjPath>();

		/// <summary>
		/// Returns the destination of the path stored under key 1, or an empty string when the
		/// level has no such path.
		/// </summary>
		private string GetSecretLevelId()
		{
			if (paths.ContainsKey(1)) return paths[1].destination;
			return string.Empty;
		}

	}

	/// <summary>
	/// A value type: a copy read from m_exits must be written back for field changes to stick, as
	/// SetOffset does.
	/// </summary>
	public struct MapObjExit
	{
		public Vector2 position;
		public Vector2 target;
		/// <summary>
		/// Scroll step of this exit, one of (1,0), (-1,0), (0,1) or (0,-1), set by AddExit and
		/// returned by Tap.
		/// </summary>
		public Vector2 positionChange;
		public AnimSprite exitMarker;
		/// <summary>
		/// Cached screen position from SetOffset, using the exit's own y mapping; Tap and Move read
		/// it.
		/// </summary>
		public Vector2 m_oMarkerPosition;

	}

	public struct MapObjPath
	{
		public string destination;
		public float angle;
		public PathDirection direction;
		public MapObjLevel start;
		public MapObjLevel end;
	}

	/// <summary>
	/// Keyed by level id; AddLevel overwrites an existing entry with the same id.
	/// </summary>
	public Dictionary<string, MapObjLevel> m_levels = new Dictionary<string, MapObjLevel>();
	public List<MapObjExit> m_exits = new List<MapObjExit>();

	public static int LEVEL_GROUP_TEXTURE_SIZE_X = 1024;
	public static int LEVEL_GROUP_TEXTURE_SIZE_Y = 768;
	
	public static Vector2 s_pixelOffset = new Vector2(LEVEL_GROUP_TEXTURE_SIZE_X, LEVEL_GROUP_TEXTURE_SIZE_Y);

	/// <summary>
	/// Level marked as current while adding levels; each matching AddLevel call overwrites it, so
	/// the last match in add order wins.
	/// </summary>
	public string actualLevelid;
	public string actualLevelname;

	public bool isOtherWorld;
	public int m_worldid;

	/// <summary>
	/// Absolute map position subtracted from every object position to get screen positions.
	/// </summary>
	public Vector2 m_offset;

    private Material newMat;
	public string m_textureName;
	private float m_fPixelScale;
	private Sprite m_oSprite;
	private bool m_bVisible;

	/// <summary>
	/// Attaches a new LevelGroup to a fresh object, initialises it, then parents it; the group is
	/// ended with Release.
	/// </summary>
	public static LevelGroup Create(GameObject oParent, string textureName, string texturePath)
	{
		GameObject oObj = new GameObject("LevelGroup_" + textureName);
		LevelGroup levelGroup = (LevelGroup) oObj.AddComponent(typeof(LevelGroup));
		levelGroup.Init(textureName, texturePath);
		oObj.transform.parent = oParent.transform;

		return levelGroup;
	}

	/// <summary>
	/// Destroys the material at once, then the object; OnDestroy then finds the destroyed material
	/// comparing equal to null and only deletes the sprite.
	/// </summary>
	public void Release()
	{
		DestroyImmediate(newMat);
		Destroy(gameObject);
	}

	public void Init(string textureName, string texturePath)
	{
		// Pixel scale is read once here, so later changes in GfxManager do not affect this group's
		// background.
		m_fPixelScale = GfxManager.m_pixelScale;
		m_bVisible = true;

		newMat = new Material(Shader.Find("2D Art for iPhone"));
		newMat.mainTexture = (Texture)Resources.Load(texturePath, typeof (Texture));
		newMat.name = textureName;

		int width = newMat.mainTexture.width;
		int height = newMat.mainTexture.height;

		m_oSprite = Sprite.Create("bg", new Vector3(0.0f, 0.0f,0.0f));
		m_oSprite.transform.parent = transform;
		// Width spans the screen while height follows the texture, both converted by the pixel
		// scale.
		float w = UserInterface.GetPixelScreenWidth() * m_fPixelScale;
		float h = height * m_fPixelScale;
		m_oSprite.Setup(w, h, new Vector2(0, height) , new Vector2( width, height ), newMat);
		
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		// SetBGPos adds 512, half of the 1024-wide section, so the centre-anchored sprite sits at
		// x 512 scaled.
		SetBGPos(0, 0);
	
		m_oSprite.autoResize = false;
		m_oSprite.SetOffset(new Vector3(0, -0.25f, 0));

		// set the texture name so we can identify it later
		m_textureName = textureName;

	}

	/// <summary>
	/// The material is destroyed only if Release has not already done so; the sprite is deleted in
	/// either case.
	/// </summary>
	void OnDestroy()
	{
		if (newMat != null)
		{
			newMat.mainTexture = null;
			DestroyImmediate(newMat);
		}
		m_oSprite.Delete();
	}

	public void UpdateTimed(int delta)
	{
	}

	public Dictionary<string, MapObjLevel> GetLevels()
	{
		return m_levels;
	}

	/// <summary>
	/// Returns null rather than throwing when the id is not in this group.
	/// </summary>
	public MapObjLevel GetLevel(string id)	
	{
		MapObjLevel level = null;
		if(m_levels.ContainsKey(id))
			level = m_levels[id];

		return level;
	}

	private string GetTextureName()
	{
		return m_textureName;
	}

	/// <summary>
	/// Shifts every marker from its cached position by a scroll offset without changing the cache,
	/// so repeated calls do not accumulate. Example: cached (100, 200) with offset (5, 10) gives x
	/// 105 and y 768 - (200 - 10 + 384) = 194.
	/// </summary>
	public void Move(Vector2 offset)
	{
		Vector3 v3offset = new Vector3(offset.x, offset.y, 0);

		foreach (KeyValuePair<string, MapObjLevel> levelPair in m_levels)
		{
			MapObjLevel level = levelPair.Value;
			level.levelMarker.SetPos(new Vector3(levelPair.Value.m_oMarkerPosition.x + offset.x, 768 - ( levelPair.Value.m_oMarkerPosition.y + -offset.y + 384 ), 4));

			if (level.savepoint)
			{
				level.savePointMarker.SetPos(new Vector3(levelPair.Value.m_oMarkerPosition.x + offset.x, 768 - ( levelPair.Value.m_oMarkerPosition.y + -offset.y + 384 ), 4));
			}
		}
		
		for (int i = 0; i < m_exits.Count; ++i)
		{
			m_exits[i].exitMarker.SetPos(new Vector3(m_exits[i].m_oMarkerPosition.x + offset.x, 768 - ( m_exits[i].m_oMarkerPosition.y + -offset.y + 384 ), 4));
		}
	}


	/// <summary>
	/// Creates the marker for a level, picks its animations from the saved status and registers it.
	/// The last played level is shown as unlocked even when already completed, and becomes the
	/// current level.
	/// </summary>
	public void AddLevel(MapObjLevel level, string s_lasplayedID)
	{
		//if normal level
		if(level.secretInGroup == string.Empty)
		{
			level.levelMarker = AnimSprite.CreateFromXML(this.gameObject, "levelmarker", "map/levelmarker", true);
		}
		else 
		{
			level.levelMarker = AnimSprite.CreateFromXML(this.gameObject, "secretmarker", "map/secretmarker", true);
		}

		string startAnim = string.Empty;
		string saveAnim = string.Empty;

		// Secret levels (non-empty secretInGroup) use their own animation set; locked and unknown
		// states leave the save animation empty, so the save marker plays nothing.
		switch (Game.GetGame().GetGameProgress().CheckLevelStatus(level.id))
		{
			case GameProgress.LevelStatus.LEVEL_LOCKED:
				startAnim = (level.secretInGroup != string.Empty) ? "secret_locked" : "Level_locked";
				break;
			case GameProgress.LevelStatus.LEVEL_UNLOCKED:
				startAnim = (level.secretInGroup != string.Empty) ? "secret_unlocked" : "Level_unlocked";
				saveAnim = "Level_save";

				// Expects ids of the form a-b: the part after the first '-' is read, and an id
				// without '-' throws. Levels whose second part is 10 are not recorded as last
				// unlocked.
				if(level.id.Split(new Char[] { '-' })[1] != "10"){
					WorldMap.s_LastUnlockedLevel[0] = level.id;
					WorldMap.s_LastUnlockedLevel[1] = level.name;
				}
				// Becomes current when nothing was played yet, when it is the last played level,
				// or when its id is 11-1.
				if(string.IsNullOrEmpty(s_lasplayedID) || level.id == s_lasplayedID || level.id == "11-1"){
					actualLevelid = level.id;
					actualLevelname = level.name;
					
					WorldMap.ActualLevelId = actualLevelid;
					WorldMap.ActualLevelName = actualLevelname;	
				}
				break;
			case GameProgress.LevelStatus.LEVEL_COMPLETED:
				if(level.id != s_lasplayedID){
					startAnim = (level.secretInGroup != string.Empty) ? "secret_played" : "Level_completed";
					saveAnim = "Level_save";
				}
				else{
					startAnim = (level.secretInGroup != string.Empty) ? "secret_unlocked" : "Level_unlocked";
					saveAnim = "Level_save";
					
					actualLevelid = level.id;
					actualLevelname = level.name;
					
					WorldMap.ActualLevelId = actualLevelid;
					WorldMap.ActualLevelName = actualLevelname;	
				}
				break;
			case GameProgress.LevelStatus.LEVEL_PERFECT:
				if(level.id != s_lasplayedID){
					startAnim = (level.secretInGroup != string.Empty) ? "secret_played" : "Level_perfect";
					saveAnim = "Level_perfect_save";
				}
				else{
					startAnim = (level.secretInGroup != string.Empty) ? "secret_unlocked" : "Level_unlocked";
					saveAnim = "Level_save";
					actualLevelid = level.id;
					actualLevelname = level.name;
					
					WorldMap.ActualLevelId = actualLevelid;
					WorldMap.ActualLevelName = actualLevelname;	
				}
				break;
			default:
				startAnim = "Level_locked";
				saveAnim = string.Empty;
				break;
		}

		// Markers start hidden and are placed later by SetOffset.
		level.levelMarker.Hide(true);
		level.levelMarker.PlayAnim(startAnim);

		// The save marker exists only for savepoint levels; every other use checks savepoint
		// first, since the field is null otherwise.
		if(level.savepoint)
		{
			level.savePointMarker = AnimSprite.CreateFromXML(this.gameObject, "savemarker", "map/savemarker", true);
			if(saveAnim != string.Empty)
			{
				level.savePointMarker.PlayAnim(saveAnim);
			}
		}

		// add the level to the list of levels available
		m_levels[level.id] = level;
	}

	/// <summary>
	/// Direction comes from comparing the section index of the exit position with the target
	/// section. Example: position.x 1500 lies in section 1, so target.x 2 gives right and (1,0); x
	/// is checked before y, so only one axis is chosen.
	/// </summary>
	public void AddExit(MapObjExit exit)
	{
		string animName = string.Empty;
		if ((int)(exit.position.x / LEVEL_GROUP_TEXTURE_SIZE_X) < (int)exit.target.x)
		{
			animName = "right";
			exit.positionChange = new Vector2(1, 0);
		}
		else if ((int)(exit.position.x / LEVEL_GROUP_TEXTURE_SIZE_X) > (int)exit.target.x)
		{
			animName = "left";
			exit.positionChange = new Vector2(-1, 0);
		}
		else if ((int)(exit.position.y / LEVEL_GROUP_TEXTURE_SIZE_Y) < (int)exit.target.y)
		{
			animName = "down";
			exit.positionChange = new Vector2(0, 1);
		}
		else 
		{
			animName = "up";
			exit.positionChange = new Vector2(0, -1);
		}

		// Unavailable exits are dropped entirely, so Tap and IsScrollPossible never see them.
		if (Game.GetGame().GetWorldMap().IsExitAvailable(exit))
		{
			exit.exitMarker = AnimSprite.CreateFromXML(this.gameObject, "exitmarker", "map/exitmarker");
			exit.exitMarker.Hide(true);
			exit.exitMarker.PlayAnim(animName);
			// exit is a copy, so the marker and direction set above live only in this added entry.
			m_exits.Add(exit);
		}
	}

	/// <summary>
	/// x goes through the UI scaling while y stays unscaled. Example: position (1500, 1000) with
	/// offset (1024, 768) gives scaled 476 and 232.
	/// </summary>
	public Vector2 AbsolutePositionToScreenPosition(Vector2 absolutePos)
	{
		return new Vector2(UserInterface.GetScaledXPos((int)(absolutePos.x - m_offset.x)), 1.0f*(absolutePos.y - m_offset.y));
	}

	public void SetOffset(Vector2 offset)
	{
		m_offset = offset;

		// update map level markers
		foreach (KeyValuePair<string, MapObjLevel> levelPair in m_levels)
		{

			Vector2 levelPos = AbsolutePositionToScreenPosition(levelPair.Value.position);
			// Markers are drawn with y flipped around the 768-high section: 232 becomes 768 - (232
			// + 384) = 152.
			levelPair.Value.levelMarker.SetPos((int) levelPos.x, 768 - (int) (levelPos.y + 384), 4);
			levelPair.Value.m_oMarkerPosition = levelPos;

			if (levelPair.Value.savepoint)
			{
				levelPair.Value.savePointMarker.SetPos((int) levelPos.x, 768 - (int) (levelPos.y + 384), 4);
			}

		}
		
		// update exits
		for (int i = 0; i < m_exits.Count; i++)
		{
			// Exit y uses its own mapping, 10 plus 0.95 times the relative y, unlike level
			// markers.
			Vector2 exitPos = new Vector2(UserInterface.GetScaledXPos((int)(m_exits[i].position.x - m_offset.x)), 10 + 0.95f*(m_exits[i].position.y - m_offset.y));
			m_exits[i].exitMarker.SetPos((int)exitPos.x, 768 - (int)(exitPos.y + 384), 4);
			// Struct element: the modified copy must be stored back or the cached position would
			// be lost.
			MapObjExit temp = m_exits[i];
			temp.m_oMarkerPosition = exitPos;
			m_exits[i] = temp;

		}

	}

	private Vector2 GetOffset()
	{
		return m_offset;
	}

	/// <summary>
	/// True when some available exit scrolls by exactly this step vector.
	/// </summary>
	public bool IsScrollPossible(Vector2 posChange)
	{
		for (int i = 0; i < m_exits.Count; i++)
		{
			if (posChange == m_exits[i].positionChange)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Exits are hit-tested first and return their scroll step; a hit on a level starts it unless
	/// locked and ends the search. Returns zero for level hits and misses.
	/// </summary>
	public Vector2 Tap(int x, int y)
	{
		for (int i = 0; i < m_exits.Count; i++)
		{
			float dist = (m_exits[i].m_oMarkerPosition.x - x) * (m_exits[i].m_oMarkerPosition.x - x) + 
				(m_exits[i].m_oMarkerPosition.y - y) * (m_exits[i].m_oMarkerPosition.y - y);
			if (dist < s_tapDistance * s_tapDistance)
			{
				m_exits[i].exitMarker.SetScale(1.0f);
				return m_exits[i].positionChange;
			}
		}
		foreach (KeyValuePair<string, MapObjLevel> levelPair in m_levels)
		{
			float dist = (levelPair.Value.m_oMarkerPosition.x - x) * (levelPair.Value.m_oMarkerPosition.x - x) + 
				(levelPair.Value.m_oMarkerPosition.y - y) * (levelPair.Value.m_oMarkerPosition.y - y);
			if (dist < s_tapDistance * s_tapDistance)
			{
				if (Game.GetGame().GetGameProgress().CheckLevelStatus(levelPair.Value.id) != GameProgress.LevelStatus.LEVEL_LOCKED)
				{
					Game.GetGame().StartLevel(levelPair.Value.name, levelPair.Value.id);
				}
				break;
			}
		}
		return new Vector2(0, 0);
	}

	public void Hover(int x, int y)
	{
	}

	public void SetVisible(bool bVisible)
	{
		// Skips the work when the state is unchanged.
		if (m_bVisible == bVisible)
		{
			return;
		}

		m_bVisible = bVisible;
		bool bHide = !bVisible;

        m_oSprite.Hide(bHide);

		foreach (KeyValuePair<string, MapObjLevel> levelPair in m_levels)
		{
			levelPair.Value.levelMarker.Hide(bHide);
			
			if (levelPair.Value.savepoint)
			{
				levelPair.Value.savePointMarker.Hide(bHide);
			}
		}
		
		// update exits
		for (int i = 0; i < m_exits.Count; i++)
		{
			m_exits[i].exitMarker.Hide(bHide);
		}
	}

	public void SetBGPos(int nX, int nY)
	{
		nX += 512;

        m_oSprite.transform.localPosition = new Vector3(nX * m_fPixelScale, nY * m_fPixelScale, 6.0f);
    }
}
