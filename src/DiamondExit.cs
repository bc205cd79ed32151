/*
 * Exit that arms itself 7000 GetSystemTime units after Start. On the first hero contact while
 * armed it unlocks achievements, marks the level finished as perfect and starts the outro.
 * m_exiting makes that contact take effect only once.
 */
using UnityEngine;

public class DiamondExit : LevelObject 
{
	private bool m_activated;
	private bool m_exiting;
	private long m_spawnTime;
	
	protected override void Start()
	{
		base.Start();
		
		m_spawnTime = Util.GetSystemTime();
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		// The animation starts once, because m_activated stays true from then on.
		if (!m_activated && (Util.GetSystemTime() - m_spawnTime > 7 * 1000))
		{
			m_activated = true;
			StartAnimation("diamondexit");
		}		
	}
	
	public override void CollisionWithHero()
	{
		if (m_activated && !m_exiting)
		{
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_CHAMPION);
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_ACHTEWELTWUNDER);
			// The next level and the perfectionist achievement are unlocked only if no game over
			// has been recorded.
			if(!Game.GetGame().GetGameProgress().GetAchievementsManager().HasBeenGameOver())
			{
				Game.GetGame().GetGameProgress().UnlockSuccessiveLevel(Game.GetGame().GetGameProgress().GetCurrentLevelId());
				Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_PERFEKTIONIST);
			}
			Game.GetGame().GetGameProgress().SetLevelFinished(Game.GameTaskParam.LEVEL_FINISHED_PERFECT, true);
		    Game.GetGame().GetMenu().StartOutro();
			m_exiting = true;
		}
	}
}
