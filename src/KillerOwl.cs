/*
 * A ground enemy that throws a KillerOwlBullet when Giana is up to 600 px in front of it
 * horizontally, with no vertical limit. It throws at most once every 4000 ms. UpdateShooting
 * starts the throw, freezes the turn timer during the throw animation, and schedules Shoot 0.6 s
 * later through Unity's Invoke. AnimationEnd then sets the owl walking again.
 */
using UnityEngine;

public class KillerOwl : LookingGroundEnemy
{
	private long m_shotTime;
	public bool m_shooting;
	private bool m_shotFired;
	private int m_shootingDelay;
	private float m_shootingRange;
	
	private GameObject prefab;

	public KillerOwl()
	{
	}

	protected override void Start()
	{
		base.Start();
		m_shotTime = 0;
		m_shotFired = false;
		m_shooting = false;
		m_shootingDelay = 4000;
		m_shootingRange = 600f;
		prefab = (GameObject)Resources.Load("prefabs/killerowlbullet", typeof(GameObject));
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
		// Every throw resets the inherited time-since-turn counter.
		m_timeSinceTurn = 0;
		Managers.AudioPlayer.PlaySound("killer_owl_throw");
		SetMoveState(CharacterMoveState.MOVE_NONE);
		m_shotFired = false;
		m_shooting = true;
		StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_left" : "shoot_right");
		m_shotTime = Util.GetSystemTime();
	}
	
	private void Shoot()
	{
		if (prefab == null)
			return;
		
		Vector2 pos;
		// The rock is released 128 px above the owl's position and 32 px toward the side behind
		// it.
		pos.y = m_position.y - 128;
		pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? 32 : -32);
		
		GameObject temp = (GameObject)Instantiate(prefab);
		temp.name = "bullet";
		temp.transform.parent = transform.parent.transform;
		LevelObject obj = temp.GetComponent<LevelObject>();
		KillerOwlBullet bullet = temp.GetComponent<KillerOwlBullet>();
		// This passes 0 when the owl faces left and 1 otherwise; KillerOwlBullet checks the value
		// against BulletDir.LEFT to choose its animation.
		bullet.Setup((m_direction == CharacterDirection.DIR_LEFT) ? 0 : 1, GetComponent<Character>());
		
		obj.SetPosition((int)pos.x, (int)pos.y);
		m_level.AddBullet(bullet);
	}
	
	private void UpdateShooting(int delta)
	{
		if (!m_active)
			return;
		
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			// Check for shooting
			float horizontalDistance = Game.GetGame().GetCurrentLevel().m_giana.GetPosition().x - m_position.x;
			
			if ((m_direction == CharacterDirection.DIR_RIGHT && horizontalDistance >= 0 && horizontalDistance < m_shootingRange)
				|| (m_direction == CharacterDirection.DIR_LEFT && horizontalDistance <= 0 && horizontalDistance > -m_shootingRange))
			{
				if (Util.GetSystemTime() - m_shotTime > m_shootingDelay)
				{
					if (m_moveState == CharacterMoveState.MOVE_TURN)
						m_timeSinceTurn = 0;
					StartShot();
				}
			}
			
			// Freeze turn timer
			if (m_shooting)
			{
				m_countTurnTime = false;
				if (!m_shotFired)
				{
					m_shotFired = true;
					// Shoot runs 300 / 500 = 0.6 s later and uses the owl's position and direction
					// at that moment, not at the start of the throw.
					Invoke("Shoot", 300 / 500.0f);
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
