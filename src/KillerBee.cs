/*
 * A flying enemy that fires bullets at Giana when she is within a horizontal window in front of
 * it. UpdateTimed ties a looping buzz sound to the bee being on screen and then runs
 * UpdateShooting. UpdateShooting starts a shot after a 3000 ms cooldown or right after a turn.
 * StartShot stops vertical motion and plays the shoot animation, Shoot spawns one KillerBeeBullet
 * per shot, and AnimationEnd returns the bee to flying. A bee that moves left and right drops
 * bullets downward; one that moves up and down fires sideways.
 */
using System;
using UnityEngine;

public class KillerBee : FlyingEnemy
{
	private long m_shotTime;
	public bool m_shooting;
	private bool m_shotFired;
	private int m_shootingDelay;
	private float m_shootingRange;
	
	private bool m_standStill = false;
	
	private bool m_shootOnTurn;
	private AudioSource m_sound;
	
	private GameObject prefab;

	public KillerBee()
	{
	}

	protected override void Start()
	{
		base.Start();
		prefab = (GameObject)Resources.Load("prefabs/killerbeebullet", typeof(GameObject));
		m_shotTime = 0;
		m_shooting = false;
		m_shotFired = false;
		m_shootingDelay = 3000;
		m_shootingRange = 630f;
		
		m_accelerationRate = 10;
		// A bee parsed with standstill set to true gets zero maximum speeds and so never moves.
		m_maxHorizontalVelocity = (m_standStill == true ? 0 : 260f);
		m_maxVerticalVelocity = (m_standStill == true ? 0 : 260f);
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		string standStill = ParseXmlProperty(node, "standstill");
		m_standStill = false;
		// Only the exact string true turns this on; any other value leaves the bee moving.
		if (standStill == "true")
			m_standStill = true;
	}
	
	protected override void UpdateTimed(int delta)
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE
			&& (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			// The buzz loops only while the bee is on screen; leaving the screen stops it and
			// destroys its audio object.
			if (m_level.IsSpriteOnScreen(this.gameObject))
			{
				if (m_sound == null)
					m_sound = Managers.AudioPlayer.PlayMultiSound("bee_fly", true);
			}
			else if (m_sound != null && m_sound.isPlaying)
			{
				m_sound.Stop();
				UnityEngine.Object.Destroy(m_sound.gameObject);
			}
		}
	
		base.UpdateTimed(delta);
	
		// No shooting while the bee is inactive or falling.
		if (m_active && (m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE
			&& (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{			
			UpdateShooting(delta);
		}
	}
	
	
	private void StartShot()
	{
		// Clearing the flag here means one turn triggers at most one extra shot.
		m_shootOnTurn = false;
		m_shotFired = false;
		m_shooting = true;
		m_verticalVelocity = 0;
		m_moveState = CharacterMoveState.MOVE_NONE;
		if (m_movement == FlyMovement.MOVEMENT_UP_DOWN)
		{
			StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_left" : "shoot_right");
		}
		else if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
		{
			StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_down_left" : "shoot_down_right");
		}
		// This resets the cooldown, so the next timed shot comes 3000 ms after this one starts.
		m_shotTime = Util.GetSystemTime();
	}
	
	private void Shoot()
	{
		if (m_level.IsSpriteOnScreen(this.gameObject))
			Managers.AudioPlayer.PlaySound("bee_shot");
		// The shot sound plays even when no bullet prefab could be loaded.
		if (prefab == null)
			return;
		
		GameObject temp = (GameObject)Instantiate(prefab);
		temp.name = "bullet";
		temp.transform.parent = transform.parent.transform;
		
		int dir;
		// Set position depending on movement direction
		Vector2 pos;
		if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
		{
			dir = (int)Bullet.BulletDir.DOWN;
			
			// A downward shot leaves from 32 px toward the side behind the bee and 64 px below its
			// position.
			pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? 32 : -32);
			pos.y = m_position.y + 64;
		}
		else
		{
			dir = (m_direction == CharacterDirection.DIR_LEFT) ? (int)Bullet.BulletDir.LEFT : (int)Bullet.BulletDir.RIGHT;
			
			// A sideways shot leaves 96 px ahead of the bee, slightly above its position.
			pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? -96 : 96);
			pos.y = m_position.y - 3.2f;
		}
		
		LevelObject obj = temp.GetComponent<LevelObject>();
		KillerBeeBullet bullet = temp.GetComponent<KillerBeeBullet>();
		bullet.Setup(dir, GetComponent<Character>());	
		
		obj.SetPosition((int)pos.x, (int)pos.y);
		m_level.AddBullet(bullet);
	}
	
	private void UpdateShooting(int delta)
	{
		// Don't shoot if in inactive state
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE
			|| (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			return;
		
		// Check for shooting
		bool inShootingRange = IsGianaInShootingRange();
		// A pending shoot-on-turn is kept while Giana is out of range and fires as soon as she
		// enters it.
		if (!inShootingRange)
			return;
		
		// Shoot on turn
		if (m_shootOnTurn || (Util.GetSystemTime() - m_shotTime > m_shootingDelay))
		{
			StartShot();
		}

		if (m_shooting)
		{
			// m_shotFired makes Shoot run once per StartShot, even though m_shooting stays true
			// for the whole animation.
			if (!m_shotFired)
			{
				m_shotFired = true;
				Shoot();
			}
		}
	}
	
	public override void AnimationEnd()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE
			|| (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			return;

		// Turn animation
		if (m_moveState == CharacterMoveState.MOVE_TURN)
		{
			// Finishing a turn arms an immediate shot that skips the cooldown.
			m_shootOnTurn = true;
			m_moveState = CharacterMoveState.MOVE_WALK;
			StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
		}
		// Shooting animation
		else if (m_shooting)
		{
			// When the shoot animation ends, the bee resumes flying in its current direction.
			m_shooting = false;
			m_moveState = CharacterMoveState.MOVE_WALK;
			StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
		}
	}

	protected override void Die(string anim)
	{
		// Make giana able to jump over the killerbee body
		SetCollisionBox(new Rect(-44, -100, 88, 100));
	
		if (m_sound != null)
		{
			m_sound.Stop();
			UnityEngine.Object.Destroy(m_sound.gameObject);
		}
	
		// A water death skips base.Die and plays only its own animation and splash sound; any
		// other death shows the shot_hit animation first.
		if (anim != "die_water")
		{
			StartAnimation("shot_hit");
			Managers.AudioPlayer.PlaySound("bee_shot");
			base.Die(anim);
		}
		else
		{
			StartAnimation(anim);
			Managers.AudioPlayer.PlaySound("water_fall");
		}
	}
	
	protected override void ChangeDirection()
	{
		base.ChangeDirection();
	}
	
	protected override void ChangeVerticalDirection()
	{
		// Reversing vertical direction also arms a shot, just as finishing a turn does.
		m_shootOnTurn = true;
		base.ChangeVerticalDirection();
	}
	
	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		// Handle bottom collision of water, so that killerbee dies instead of falling down
		if (specs == CollisionSpecs.COLLISION_BOTTOM_WALL
			&& ((collisionId & m_waterCollisionId) == m_waterCollisionId))
		{
			m_position.y += 32;	// offset a little so that the dead killerbee isn't covered by the top of the water
			
			SetCurrentAnimSpriteIndex(1);
			Die("die_water");
			// Marking the bee inactive turns off its sound handling and shooting, which are
			// guarded by the inactive flag in this class.
			SetState(CharacterState.STATE_INACTIVE);
		}
		else
		{
			base.CollisionOccured(specs, position, collisionId, cbox);
		}
	}
		
	private bool IsGianaInShootingRange()
	{
		Vector2 giana_pos = m_level.m_giana.GetPosition();
		Vector2 distVec2 = giana_pos - m_position;

		// Giana counts as in range from 300 px behind to 630 px ahead. Facing right with Giana 500
		// px ahead gives true, and 700 px ahead gives false. Vertical distance is not checked.
		if ((m_direction == CharacterDirection.DIR_RIGHT && distVec2.x >= -300 && distVec2.x < m_shootingRange)
			|| (m_direction == CharacterDirection.DIR_LEFT && distVec2.x <= 300 && distVec2.x > -m_shootingRange))
			return true;
			
		return false;
	}
	
}
