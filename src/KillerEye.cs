/*
 * A ground enemy that stops and fires an aimed KillerEyeBullet when Giana is within 200 px in
 * front of it and within 150 px vertically. It fires at most once every 4000 ms. UpdateShooting
 * starts the shot, fires it once, and freezes the inherited turn timer while the shoot animation
 * runs. AnimationEnd then sets the enemy walking again. The bullet's direction is a unit vector
 * from the muzzle toward Giana's position at that moment.
 */
using UnityEngine;

public class KillerEye : LookingGroundEnemy
{
	private static float s_shootingRange = 200;

	private long m_shotTime;
	private bool m_shooting;
	private bool m_shotFired;
	private int m_shootingDelay;
	
	private GameObject prefab;
	
	public KillerEye()
	{
	}

	protected override void Start()
	{
		base.Start();
		
		m_shotTime = 0;
		m_shotFired = false;
		m_shooting = false;
		m_shootingDelay = 4000;
		prefab = (GameObject)Resources.Load("prefabs/killereyebullet", typeof(GameObject));
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		UpdateShooting(delta);
	}
	
	// State methods
	private void StartShot()
	{
		SetMoveState(CharacterMoveState.MOVE_NONE);
		m_shotFired = false;
		m_shooting = true;
		StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_left" : "shoot_right");
		// The cooldown is measured from the start of each shot.
		m_shotTime = Util.GetSystemTime();
	}
	
	private void Shoot()
	{
		// The sound plays before the prefab check, so it is heard even if no bullet spawns.
		Managers.AudioPlayer.PlaySound("eye_shot");
		Vector2 pos;
		pos.y = m_position.y - 64;
		pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? 32 : -32);
		
		Vector2 towards = Game.GetGame().GetCurrentLevel().m_giana.GetPosition();
		Vector2 shootvector = towards - pos;
		// This scales the vector to length 1: a muzzle at (0, 0) with Giana at (300, -400) gives
		// (0.6, -0.8).
		shootvector /= Mathf.Sqrt(shootvector.x * shootvector.x + shootvector.y * shootvector.y);
		
		if (prefab == null)
			return;
		
		GameObject temp = (GameObject)Instantiate(prefab);
		temp.name = "bullet";
		temp.transform.parent = transform.parent.transform;
		LevelObject obj = temp.GetComponent<LevelObject>();
		KillerEyeBullet bullet = temp.GetComponent<KillerEyeBullet>();
		bullet.Setup(shootvector, GetComponent<Character>());
		obj.SetPosition((int)pos.x, (int)pos.y);
		m_level.AddBullet(bullet);
	}
	
	private bool IsGianaInShootingRange()
	{
		Vector2 giana_pos = Game.GetGame().GetCurrentLevel().m_giana.GetPosition();
		Vector2 distVec2 = giana_pos - m_position;
		// Giana is ignored if she is more than 150 px above or below.
		if (distVec2.y < -150 || distVec2.y > 150)
			return false;
		if ((m_direction == CharacterDirection.DIR_RIGHT && distVec2.x >= 0 && distVec2.x < s_shootingRange)
			|| (m_direction == CharacterDirection.DIR_LEFT && distVec2.x <= 0 && distVec2.x > -s_shootingRange))
			return true;
			
		return false;
	}
	
	private void UpdateShooting(int delta)
	{
		if (!m_active)
			return;
		
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			// Check for shooting
			bool inShootingRange = IsGianaInShootingRange();
			
			if (inShootingRange && Util.GetSystemTime() - m_shotTime > m_shootingDelay)
			{
				// A shot that interrupts a turn resets the inherited time-since-turn counter.
				if (m_moveState == CharacterMoveState.MOVE_TURN)
					m_timeSinceTurn = 0;
				StartShot();
			}
			
			// Freeze turn timer
			if (m_shooting)
			{
				// The turn timer is paused for the whole shoot animation and resumes once
				// AnimationEnd clears m_shooting.
				m_countTurnTime = false;
				if (!m_shotFired)
				{
					m_shotFired = true;
					Shoot();
				}
			}
			else
			{
				m_countTurnTime = true;
			}
		}
	}
	
	public override void AnimationEnd()
	{
		base.AnimationEnd();
		if (m_shooting)
		{
			m_shooting = false;
			SetMoveState(CharacterMoveState.MOVE_WALK);
		}
	}
}
