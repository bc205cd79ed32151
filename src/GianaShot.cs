/*
 * A shot in a volley fired by a Character, with one Giana-specific hook. StartShot sets the shot's
 * speed, whether it can kill, and its animation names from its index. UpdateTimed measures how far
 * the shot has flown from its launch point. Only the index-1 shot can hit enemies. The other shots
 * are added to its tail through AddChildShot and switch to their hit state when it hits. The
 * killing shot holds back Giana's next bullet until it leaves the screen, which unlocks it, or
 * hits something, which is reported to the shooter.
 */
using System.Collections.Generic;
using UnityEngine;

public class GianaShot : Bullet
{
	private Vector2 m_startPosition;
	private bool m_canKill;
	private bool m_blockingNextShots = true;
	private List<GianaShot> m_tail = new List<GianaShot>();
	
	private int m_maxBulletDistance;
	
	public GianaShot()
	{
	}

	protected override void Start()
	{
		base.Start();
		// The range is 1.25 half-screens; a 1280 px wide screen gives 640 * 1.25 = 800 px.
		m_maxBulletDistance = (int)(Game.GetGame().GetCurrentLevel().m_pixelScreenWidth/2f * 1.25f); 
	}

	public void StartShoot(int dir, Character shooter, int index)
	{
		Setup(dir, shooter);
		// Later shots in the volley are slightly slower, so they spread out: index 1 flies at 780
		// and index 4 at 720.
		m_velocity = 800.0f * (1f - index * 0.025f);
		m_directionVector.y = 0.2f;
		// Index 1 is the only shot that can damage; the others only trail behind it.
		m_canKill = (index == 1) ? true : false;

		string anim = "fly_";
		string hit = "hit_enemy_";
		if (dir == (int)BulletDir.LEFT)
			anim += "l_";
		else if (dir == (int)BulletDir.RIGHT)
			anim += "r_";

		if (index == 1)
		{
			anim += "A";
			hit += "A";
		}
		else if (index == 2)
		{
			anim += "B";
			hit += "B";
		}
		else if (index == 3)
		{
			anim += "C";
			hit += "C";
		}
		else if (index == 4)
		{
			anim += "D";
			hit += "D";
		}

		GlobalAnimSet set = GetComponent<GlobalAnimSet>();
		set.SetAnimName("hit", hit);
		if (dir == (int)BulletDir.LEFT)
		{
			set.SetAnimName("fly_left", anim);
			StartAnimation("fly_left");
		}
		else if (dir == (int)BulletDir.RIGHT)
		{
			set.SetAnimName("fly_right", anim);
			StartAnimation("fly_right");
		}
	}

	protected override void UpdateTimed(int delta)
	{
		// The start position is taken again every frame while the bullet is still starting, so the
		// distance is measured from where flight really began.
		if (m_state == BulletState.BULLET_START)
			m_startPosition = m_position;
	
		base.UpdateTimed(delta);

		if (m_state == BulletState.BULLET_FLY)
		{
			if (Mathf.Abs(m_startPosition.x - m_position.x) > m_maxBulletDistance)
			{
				Game.GetGame().GetCurrentLevel().BulletHit(this, HitTarget.ENVIRONMENT);
			}
			else if (m_canKill && m_blockingNextShots && !Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject))
			{
				m_blockingNextShots = false;
				Game.GetGame().GetCurrentLevel().m_giana.UnlockNextBullet();
			}
		}
	}

	public override bool CheckHeroCollision(Hero hero)
	{
		return false;
	}

	public override bool CheckEnemyCollision(Enemy enemy)
	{
		if (m_canKill)
			return base.CheckEnemyCollision(enemy);
			
		return false;
	}

	public override void Hit(HitTarget target)
	{
	    if (m_canKill)
        {
            if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject))
            {
                if (target == HitTarget.ENEMY)
                    Managers.AudioPlayer.PlaySound("gianashot_enemy_hit");
                else
                    Managers.AudioPlayer.PlaySound("gianashot_hit");
            }
            // If the shot already unlocked the next bullet by leaving the screen, the shooter is
            // not told about the hit.
            if (m_blockingNextShots)
                m_shooter.BulletHit();
            // Tail shots have m_canKill false, so their own Hit only switches them to the hit
            // animation and does not recurse.
            for (int i = 0; i < m_tail.Count; ++i)
            {
                m_tail[i].Hit(target);
            }
        }

        m_state = BulletState.BULLET_HIT;
		StartAnimation("hit");
	}

	public void AddChildShot(GianaShot shot)
	{
		m_tail.Add(shot);
	}
}
