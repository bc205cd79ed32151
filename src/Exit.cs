/*
 * Level exit zone read from XML that reacts to hero contact in one of three ways: it finishes the
 * level into the summary screen, teleports the hero to a local entry behind a white camera fade,
 * or starts a boss or sub level. Teleport progress lives in static fields, so only one teleport
 * runs at a time across every Exit instance. Any instance can advance it, but at most once per
 * frame. Map and boss exits set m_transferInProgress so that each instance starts its transfer
 * only once.
 */
using System;
using UnityEngine;

public class Exit : LevelObject 
{
	public int m_id;
	
	/// <summary>
	/// Entry id handed to TeleportToEntry when the fade to white completes, shared by all exits.
	/// </summary>
	private static int s_teleportId = -1;
	
	private ExitTarget m_target;
	
	private enum ExitTarget
	{
		Map,
		Local,
		Boss
	};
	
	const int FADE_TO_WHITE = 0;
	const int FADE_BACK = 1;
	static int s_state = FADE_TO_WHITE;
	static bool s_teleporting = false;
	/// <summary>
	/// Milliseconds added up during the fade to white, then counted back down during the fade back.
	/// </summary>
	static long s_fadeTime = 0;
	/// <summary>
	/// Frame in which the teleport last advanced, which keeps several Exit instances from stepping
	/// it more than once per frame.
	/// </summary>
	static int s_lastTeleportFrame = -1;
	
	private string m_bossMap;
	
	private bool m_transferInProgress = false;
	
	private Game m_game;
	private GianaLevel m_level;
	private Giana m_giana;

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
 
		string xmlId = ParseXmlProperty(node, "id");
        string xmlRect = ParseXmlProperty(node, "rect");
		string xmlTarget = ParseXmlProperty(node, "target");
		
		string[] rectCoords = xmlRect.Split(' ');
		// Expects four space-separated numbers in the order x y width height; fewer tokens throw.
		Rect exitRect = new Rect(rectCoords[0].ToFloat(), rectCoords[1].ToFloat(), 				
			rectCoords[2].ToFloat(), rectCoords[3].ToFloat());
		
		// Widens the box around the given point. For x=100, y=50, width=10, height=20 this gives
		// x=90, y=40, width=40, height=40. The doubling below then turns that into x=180, y=80,
		// width=80.
		exitRect.x -= exitRect.width;
		exitRect.y -= exitRect.height/2;
		
		exitRect.width *= 4;
		exitRect.height *= 2;
		
		// The fallback height of 64 is set before the later scaling, which does not change height.
		if(exitRect.height == 0)
			exitRect.height = 64;
		
		// A non-numeric id throws here.
		m_id = Convert.ToInt16(xmlId);
		
		// Any target other than "map" or "local" is taken as a boss map name.
		if(xmlTarget == "map")
			m_target = ExitTarget.Map;
		else if(xmlTarget == "local")
			m_target = ExitTarget.Local;
		else
		{	
			m_target = ExitTarget.Boss;
			m_bossMap = xmlTarget;
		}

		
		// Only x, y and width are doubled; height keeps its value from above.
		exitRect.x *= 2;
		exitRect.y *= 2;
		exitRect.width *= 2;
		
		// The same box serves for both general and hero collision.
		SetCollisionBox(exitRect);
		SetHeroCollisionBox(exitRect);
    }

	protected override void Start()
	{		
		// CollisionWithHero uses m_game and m_giana, so Start has to run before any contact.
		m_game = Game.GetGame();
		m_level = m_game.GetCurrentLevel();
		m_giana = m_level.m_giana;
		
		base.Start();
	}

	protected override void UpdateTimed (int delta)
	{
		base.UpdateTimed (delta);
		if(s_teleporting && s_lastTeleportFrame != Time.frameCount)
		{
			s_lastTeleportFrame = Time.frameCount;
			UpdateTeleporting(delta);
		}
		
	}
	
	public override void CollisionWithHero ()
	{
		// The hero is stopped on every contact, even while a transfer or teleport is already under
		// way.
		m_giana.MoveStop();
		
		switch(m_target)
		{
		case ExitTarget.Map:
			if(!m_transferInProgress)
			{
				// The transfer begins only when the hero is falling, jumping, or has move state 0.
				if(((m_giana.GetState() & Character.CharacterState.STATE_FALLING) == 
					Character.CharacterState.STATE_FALLING) || 
					((m_giana.GetState() & Character.CharacterState.STATE_JUMPING) == 
					 Character.CharacterState.STATE_JUMPING) || 
					(m_giana.GetMoveState() == 0))
				{
					m_transferInProgress = true;
					// Leaving the first level unlocks an achievement and resets first-level
					// progress; level 1-9 unlocks a different achievement.
					if(m_game.GetGameProgress().GetCurrentLevelId() == "1-1" || m_game.GetGameProgress().GetCurrentLevelId() == "giana_start")
					{
						m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement (AchievementsManager.AchievementId.ACM_ERSTE_SAHNE);
						m_game.GetGameProgress().ResetFirstLevel();
					}
					else if(m_game.GetGameProgress().GetCurrentLevelId()=="1-9")
					{
						m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement (AchievementsManager.AchievementId.ACM_REIFFUERDIEINSEL);
					}
					// The remaining level time and the finish kind (perfect or not) are stored
					// before moving to the summary.
					m_game.GetGameProgress().SetTimeLeft((uint)m_game.GetCurrentLevel().GetTime());
					m_game.GetGameProgress().SetLevelFinished((m_game.GetCurrentLevel().IsPerfect()) ? 
						Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED, true);
					m_game.GoToLevelSummary();
				}
			}
			break;
		case ExitTarget.Local:
			// Contacts during a running teleport are ignored.
			if(!s_teleporting)
			{
				Managers.AudioPlayer.PlaySound("teleporter");
				
				s_teleporting = true;
				s_teleportId = m_id;
				s_state = FADE_TO_WHITE;
				s_fadeTime = 0;
		
				Texture2D fadeTexture = (Texture2D)Resources.Load("fade_white");

				iTween.CameraFadeAdd(fadeTexture);

				// Fades to white over 0.5 s, which matches the 500 ms threshold in
				// UpdateTeleporting.
				iTween.CameraFadeTo(1f, 0.5f);
			}
			break;
		case ExitTarget.Boss:
			if(!m_transferInProgress)
			{
				if(((m_giana.GetState() & Character.CharacterState.STATE_FALLING) == 
					Character.CharacterState.STATE_FALLING) || 
					((m_giana.GetState() & Character.CharacterState.STATE_JUMPING) == 
					 Character.CharacterState.STATE_JUMPING) || 
					(m_giana.GetMoveState() == 0))
				{
					m_transferInProgress = true;
                    
                    // Leaving the start level records the first start as done and goes straight to
                    // level 1-1.
                    if (m_game.GetGameProgress().GetCurrentLevelName() == "giana_start")
                    {
                        m_game.GetGameProgress().SetCurrentLevel("grass01", "1-1");
                        PlayerPrefs.SetInt("FirstStart", 1);
                        m_game.m_firstGameStart = false;
                        m_game.StartLevel("grass01", "1-1", 1, false); 
                    }
                    else if (m_bossMap.Contains("classicmode"))
                    {
                        m_game.GetGameProgress().UnlockRetroLevel(m_bossMap);
                        
                        //Start boss stage
                        int currentLevel = 0;
                        // Parses the current level id as a number and adds one to form the boss
                        // stage id. "3" gives "4", and a non-numeric id parses as 0 and gives "1".
                        int.TryParse(Game.GetGame().m_currentLevelId, out currentLevel);
                        currentLevel++;
                        m_game.m_parentLevelId = "" + currentLevel;
                        string id = "" + currentLevel;
                        m_game.StartLevel(m_bossMap, id.ToString(), 0, true);
                    }
					else
					{
						// Other boss exits start a sub level, passing on the current level name,
						// id, red diamond counts and finish kind.
						m_game.StartSubLevel(m_game.GetGameProgress().GetCurrentLevelName(),
                            m_game.GetGameProgress().GetCurrentLevelId(),
							m_game.GetCurrentLevel().GetRedDiamondsCollected(), m_game.GetCurrentLevel().GetRedDiamondCount(),						
						    (m_game.GetCurrentLevel().IsPerfect()) ? 
							Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED, m_bossMap, "0-0", 0, false);
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Runs in two phases. The fade to white adds delta until the total passes 500 ms, then moves
	/// the hero to the entry and starts the fade back. The fade back subtracts delta until the
	/// total reaches zero, then clears the shared state. With 16 ms frames, frame 32 reaches 512
	/// and switches phase, and 32 more frames bring it back to 0.
	/// </summary>
	private void UpdateTeleporting(int delta)
	{
		if(s_teleporting)
		{
			if(s_state == FADE_TO_WHITE)
			{
				s_fadeTime += delta;
				if(s_fadeTime > 500)
				{
					s_state = FADE_BACK;
					iTween.CameraFadeTo(0f, 0.5f);
					Game.GetGame().GetCurrentLevel().TeleportToEntry(s_teleportId);
				}
			}
			else if(s_state == FADE_BACK)
			{
				s_fadeTime -= delta;
				if(s_fadeTime <= 0)
				{
					s_state = FADE_TO_WHITE;
					s_fadeTime = 0;
					s_teleporting = false;
					iTween.CameraFadeDestroy();
				}
			}
		}
	}
}
