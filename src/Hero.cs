/*
 * Player character logic layered on Character. Each timed update applies any pending bounce jump,
 * runs the base update, changes horizontal speed according to the move state, advances the damage
 * blink, scans collision tiles for collectables, and then tests overlapping level objects. Hostile
 * objects are either stomped, when the hero is falling onto them within a small tolerance, or they
 * start the blink through DeadlyCollision. Collectable objects go to CollectOccured. Changes of
 * state and move state are committed in UpdateStateChanges and UpdateMoveStateChanges, which
 * choose the animation from the old and new values. The empty virtual hooks are there for
 * subclasses to fill in.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hero : Character
{
	#region old giana
	/// <summary>
	/// Bits in m_heroState. The bounce bit is set by a stomp and consumed at the start of the next
	/// update.
	/// </summary>
	protected const int HERO_DEFAULT = 0;
	protected const int HERO_BLINKING = (1 << 0);
	protected const int HERO_BOUNCE_JUMP = (1 << 1);
	
	public enum HeroEvent 
	{
		HERO_EVENT_ENEMY_KILLED = 0,
		HERO_EVENT_ENEMY_KILLED_BY_JUMP = 1,
		HERO_EVENT_BOUNCE_OFF_ENEMY
	};
	
	/// <summary>
	/// Largest overlap, in pixels, between the hero's feet and an enemy's top that still counts as
	/// a stomp.
	/// </summary>
	const int MAX_JUMP_ON_ENEMY_PIXELS_TOLERANCE = 12;
	/// <summary>
	/// A blink pulse lasts 800 ms, and the whole blink lasts 4000 ms.
	/// </summary>
	const int HERO_BLINK_FRAME_TIME = 800;
	const int HERO_BLINK_FULL_TIME = 4000;
    /// <summary>
    /// Scan extents for CheckCollectables. The X value is also the step between samples on both
    /// axes.
    /// </summary>
    const int HERO_COLLECT_RANGE_Y = 30;
    const int HERO_COLLECT_RANGE_X = 10;
	
	protected int m_heroState = HERO_DEFAULT;
	
	/// <summary>
	/// Speed change per ms of delta for walking and running, slowing down, and turning.
	/// </summary>
	protected float m_accelerationRate = 1.2f;
	protected float m_slowdownnRate = 3.4f;
	protected float m_turnRate = 0.8f;
	
	protected const float ACCELERATION_RATE = 1.2f;
	protected const float SLOWDOWN_RATE = 3.4f;
	protected const float TURN_RATE = 0.8f;
	
	protected const float BUBBLE_ACCELERATION_RATE = 0.1f;
	protected const float BUBBLE_SLOWDOWN_RATE = 0.05f;
	protected const float BUBBLE_TURN_RATE = 0.2f;
	
	protected LookDirection m_lookDir = LookDirection.LOOK_NONE;
	protected int m_lookOffset;
	
	protected enum LookDirection
	{
		LOOK_NONE = 0,
		LOOK_UP,
		LOOK_DOWN
	};
	
	/// <summary>
	/// Counts bounces off enemies and is reset on landing.
	/// </summary>
	protected int m_bounceCount;
	
	/// <summary>
	/// m_timer1 marks the start of the current blink pulse and m_timer2 the start of the whole
	/// blink.
	/// </summary>
	private long m_timer1;
	private long m_timer2;
	
	protected bool m_blink = false;
	
	protected bool m_actionKeyActive;
	/// <summary>
	/// Must be set through SetGameObjects before any object collision is checked, because Contains
	/// is called on it.
	/// </summary>
	private List<LevelObject> m_gameObjects;
    
    protected override void Start()
    {
		base.Start ();
		m_rebounding = false;
	}
	
	public void SetGameObjects(List<LevelObject> list)
	{
		m_gameObjects = list;
	}

	protected override void UpdateTimed(int delta)
	{
		// update deltapos
		m_deltaPos = m_position;
		

		// A stomp only sets a flag, and the jump starts here on the next update. Holding the
		// action key gives the full jump velocity, otherwise -180. The flag is cleared so the
		// bounce happens only once.
		if ((m_heroState & HERO_BOUNCE_JUMP) == HERO_BOUNCE_JUMP)
		{
			m_bounceCount++;
			
			OnHeroEvent(HeroEvent.HERO_EVENT_BOUNCE_OFF_ENEMY);
			
			SetState(CharacterState.STATE_JUMPING);
			m_jumpState = CharacterJumpState.JUMP_START;
			m_currentJumpVelocity = (m_actionKeyActive) ? -m_startJumpVelocity : -180;
			m_gravity = 2000;
			
			m_heroState &= ~HERO_BOUNCE_JUMP;
		}
		
		base.UpdateTimed(delta);
		
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			switch (m_moveState)
			{
			case CharacterMoveState.MOVE_WALK:
				// For example, a delta of 16 at rate 1.2 adds 19.2 per update until speed reaches
				// the maximum and the hero starts running.
				m_horizontalVelocity += (delta * m_accelerationRate);
				if (m_horizontalVelocity > m_maxHorizontalVelocity)
				{
					m_horizontalVelocity = m_maxHorizontalVelocity;
					SetMoveState(CharacterMoveState.MOVE_RUN);
				}
				break;
				
			case CharacterMoveState.MOVE_TURN:
				// Turning brakes first. The facing flips only once speed drops below zero, and
				// only a Giana then starts walking; other types stay in MOVE_TURN.
				m_horizontalVelocity -= (delta * m_turnRate);
				if (m_horizontalVelocity < 0)
				{
					m_horizontalVelocity = 0;
					m_direction = (m_direction == CharacterDirection.DIR_LEFT ? CharacterDirection.DIR_RIGHT : CharacterDirection.DIR_LEFT);
					
					if(GetType() == typeof(Giana))
					{
						SetMoveState(CharacterMoveState.MOVE_WALK);
					}
				}
				break;
				
			case CharacterMoveState.MOVE_RUN:
				m_horizontalVelocity += (delta * m_accelerationRate);
				if (m_horizontalVelocity > m_maxHorizontalVelocity)
				{
					m_horizontalVelocity = m_maxHorizontalVelocity;
				}
				break;
	
				
			case CharacterMoveState.MOVE_SLOWDOWN:
				m_horizontalVelocity -= (delta * m_slowdownnRate);
				if (m_horizontalVelocity <= 0)
				{
					m_horizontalVelocity = 0;
					SetMoveState(CharacterMoveState.MOVE_NONE);
				}
				break;
			}
		}
		
		if ((m_heroState & HERO_BLINKING) == HERO_BLINKING)
		{
			// Starts a new pulse every 800 ms. After 4000 ms the blink stops and the colour is
			// reset.
			if(Util.GetSystemTime() - m_timer1 >= HERO_BLINK_FRAME_TIME)
			{
				m_timer1 = Util.GetSystemTime();
			}
			if (Util.GetSystemTime() - m_timer2 >= HERO_BLINK_FULL_TIME)
			{
				m_blink = false;
				
				ResetColor();
				m_heroState &= ~HERO_BLINKING;
			}	
		}
		
		// The collectable scan runs even while the hero is inactive.
		CheckCollectables();
		
		if (m_blink)
		{
			// Alpha follows |1 + 2·(pulse start − now)/800|: it falls from 1 to 0 at 400 ms into
			// the pulse and rises back towards 1. At 200 ms it is 0.5. The colour channels are
			// half the alpha.
			float alpha = (m_timer1 - Util.GetSystemTime()) / 800.0f;
			alpha = Mathf.Abs(1 + alpha * 2);
			SetColor(new Color(0.5f * alpha, 0.5f * alpha, 0.5f * alpha, alpha * 1f));
		}
		
		// Object collisions are also checked from CheckGravity.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			CheckCollisionsWithGameObjects();
		}
	}

	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured (specs, position, collisionId, cbox);
	}
	
	protected virtual void Respawn(Vector2 position, CharacterDirection dir)
	{
		m_position = position;
		m_direction = dir;
		
		SetMoveState(CharacterMoveState.MOVE_NONE);
		m_jumpState = CharacterJumpState.JUMP_NONE;
		
		// Clearing the hero flags drops both a pending bounce and an active blink.
		m_heroState = HERO_DEFAULT;
		m_dead = false;
		m_blink = false;
		ResetColor();
	}
	
	protected virtual void CollectOccured(LevelObject gameObject)
	{

	}
	
	public override void MoveLeft()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			// Pressing the opposite way clears m_blocked.
			if (m_direction == CharacterDirection.DIR_RIGHT)
			{
				m_blocked = false;
			}
			
			if (m_direction == CharacterDirection.DIR_RIGHT)
		    {
		        // Reversing while running or slowing down enters MOVE_TURN with the old facing
		        // kept. UpdateTimed flips the facing once the speed reaches zero.
		        if (m_moveState == CharacterMoveState.MOVE_SLOWDOWN || m_moveState == CharacterMoveState.MOVE_RUN)
		        {
		            SetMoveState(CharacterMoveState.MOVE_TURN);
		            return;
		        }
		    }
		    m_direction = CharacterDirection.DIR_LEFT;
		
		    // A blocked hero still turns to face left but does not start walking.
		    if (!m_blocked)
		    {
		        SetMoveState(CharacterMoveState.MOVE_WALK);
		    }
    	}
	}

	public override void MoveRight()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			if (m_direction == CharacterDirection.DIR_LEFT)
			{
				m_blocked = false;
			}
			
			if (m_direction == CharacterDirection.DIR_LEFT)
		    {
		        if (m_moveState == CharacterMoveState.MOVE_SLOWDOWN || m_moveState == CharacterMoveState.MOVE_RUN)
		        {
		            SetMoveState(CharacterMoveState.MOVE_TURN);
		            return;
		        }
		    }
		    m_direction = CharacterDirection.DIR_RIGHT;
		
		    if (!m_blocked)
		    {
		        SetMoveState(CharacterMoveState.MOVE_WALK);
		    }
		}
	}
	
	public override void MoveStop()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
		    // Stopping only brakes. The slowdown case in UpdateTimed reaches MOVE_NONE when speed
		    // hits zero.
		    if (m_moveState != CharacterMoveState.MOVE_NONE)
		    {
		        SetMoveState(CharacterMoveState.MOVE_SLOWDOWN);
		    }
		}
	}
	
	protected override void UpdateStateChanges()
	{
		// While inactive, state changes stay pending in m_newState and are not committed.
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
		{
			return;
		}
		
		if (m_state != m_newState)
		{
			switch (m_state)
			{
			case CharacterState.STATE_FALLING:
			case CharacterState.STATE_JUMPING:
				switch (m_newState)
				{
				case CharacterState.STATE_GROUND:
					// Landing resets the bounce count, the jump state and the slide counters, and
					// picks the ground animation from the current move state.
					m_bounceCount = 0;
					m_jumpState = CharacterJumpState.JUMP_NONE;
					
					m_slideLeftCounter = 0;
        			m_slideRightCounter = 0;
					
					switch (m_moveState)
					{
					case CharacterMoveState.MOVE_WALK:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
						break;
					
					case CharacterMoveState.MOVE_SLOWDOWN:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
						break;
						
					case CharacterMoveState.MOVE_RUN:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "run_left" : "run_right");
						break;
						
					default:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
						break;
					}
					break;
					
				case CharacterState.STATE_JUMPING:
					break;
					
				case CharacterState.STATE_FALLING:
					if (m_jumpState == CharacterJumpState.JUMP_FALL_START_OBSTACLE)
					{
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_start_obstacle_left" : "fall_start_obstacle_right");
					}
					break;
				}			
				break;
					
			case CharacterState.STATE_GROUND:
				switch (m_newState)
				{
				case CharacterState.STATE_JUMPING:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_start_left" : "jump_start_right");
					m_jumpState = CharacterJumpState.JUMP_START;
					break;			
				}			
				break;
			}
			
			switch (m_newState) {	
			
			case CharacterState.STATE_FALLING:
				// Starting to fall always clears m_blocked.
				m_blocked = false;
				break;
			}
			
			m_state = m_newState;
		}
	}

	protected override bool CheckGravity()
	{
		CheckCollisionsWithGameObjects();
		
		bool ret = base.CheckGravity();
		
		return ret;
	}
	
	protected override void UpdateMoveStateChanges()
	{
		if (m_moveState != m_newMoveState)
		{
			// On the ground the animation depends on the move transition. In the air it depends
			// only on the jump phase.
			if (m_jumpState == CharacterJumpState.JUMP_NONE)
			{
				switch (m_moveState)
				{
				case CharacterMoveState.MOVE_NONE:
					switch (m_newMoveState)
					{
					case CharacterMoveState.MOVE_WALK:
						if (m_state == CharacterState.STATE_GROUND && !m_blocked)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
						}
						break;
					}				
					break;
					
				case CharacterMoveState.MOVE_SLOWDOWN:
					switch (m_newMoveState)
					{
					case CharacterMoveState.MOVE_TURN:
						// The names look reversed because the facing has not flipped yet: a hero
						// facing right plays "turn_left".
						StartAnimation(m_direction == CharacterDirection.DIR_RIGHT ? "turn_left" : "turn_right");
						break;
						
					case CharacterMoveState.MOVE_NONE:
						if (m_state == CharacterState.STATE_GROUND)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
						}
						break;
						
					case CharacterMoveState.MOVE_RUN:
						if (m_state == CharacterState.STATE_GROUND)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "run_left" : "run_right");
						}
						break;
						
					case CharacterMoveState.MOVE_WALK:
						if (m_state == CharacterState.STATE_GROUND)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
						}
						break;
					}
					break;
					
				case CharacterMoveState.MOVE_WALK:
					switch (m_newMoveState)
					{
					case CharacterMoveState.MOVE_NONE:
						if (m_state == CharacterState.STATE_GROUND)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
						}
						break;
						
					case CharacterMoveState.MOVE_RUN:
						if (m_state == CharacterState.STATE_GROUND)
						{
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "run_left" : "run_right");
						}
						break;
					}
					break;
					
				case CharacterMoveState.MOVE_RUN:
					if (m_state == CharacterState.STATE_GROUND)
					{
						switch (m_newMoveState)
						{
						case CharacterMoveState.MOVE_WALK:
						case CharacterMoveState.MOVE_SLOWDOWN:
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
							break;
						case CharacterMoveState.MOVE_NONE:
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
							break;
						}
					}
					break;
					
				case CharacterMoveState.MOVE_TURN:
					// The walk animation follows the end of a turn only when a movement other than
					// MOVE_NONE comes next.
					if (m_newMoveState != CharacterMoveState.MOVE_NONE && m_state == CharacterState.STATE_GROUND)
					{
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
					}
					break;
				}			
			}
			else
			{
				switch (m_jumpState)
				{
				case CharacterJumpState.JUMP_START:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_start_left" : "jump_start_right");
					break;
					
				case CharacterJumpState.JUMP_LOOP:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_loop_left" : "jump_loop_right");
					break;
					
				case CharacterJumpState.JUMP_FALL_START:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_start_left" : "fall_start_right");
					break;
					
				case CharacterJumpState.JUMP_FALL_START_OBSTACLE:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_start_obstacle_left" : "fall_start_obstacle_right");
					break;
					
				case CharacterJumpState.JUMP_FALL_LOOP:
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_loop_left" : "fall_loop_right");
					break;
				}
			}
			
			m_moveState = m_newMoveState;
		}
	}
	
	#endregion

	
	
	private void CheckCollisionsWithGameObjects()
	{
		if(!IsColliding())
		{
			return;
		}
		
        // Candidates come from the CollisionDetection component's trigger array. The hero
        // rectangle is rebuilt in world coordinates before they are compared.
        LevelObject[] gameObjects = GetComponent<CollisionDetection>().TriggerObjArray;
        m_collisionRect = new Rect(m_position.x + m_collisionBox.x, m_position.y + m_collisionBox.y, m_collisionBox.width, m_collisionBox.height);
        if(gameObjects.Length > 0)
        {
            for ( int i = gameObjects.Length - 1; i >= 0; i--)
            {
                if (gameObjects[i] == null)
                {
                    continue;
                }
                // An object is handled only if it is in m_gameObjects, colliding and active. Its
                // hero box is local, so the object's position is added to it.
                if (m_gameObjects.Contains(gameObjects[i]) && gameObjects[i].IsColliding() && gameObjects[i].IsActive())
                {
                    Rect gameObjectRect = gameObjects[i].GetHeroCollisionBox();
                    gameObjectRect.x += gameObjects[i].GetPosition().x;
                    gameObjectRect.y += gameObjects[i].GetPosition().y;
                    
                    CollisionWithGameObject(gameObjects[i], gameObjectRect);
                }
                
            }
        }
	}
	
	protected virtual void CollisionWithGameObject(LevelObject LevelgameObject, Rect gameObjectRect)
	{
		int flags = LevelgameObject.GetFlags();
		
		// Bit 1 marks a hostile object, and bit 2 marks a collectable.
		if ((flags & 1) == 1)
		{
			int otherFlags = LevelgameObject.GetOtherFlags();
			
			if ((otherFlags & Enemy.ENEMY_FLAG_KILLABLE_BY_JUMP) == Enemy.ENEMY_FLAG_KILLABLE_BY_JUMP)
			{
				// Uses an exact comparison, so a state that combines falling with another bit does
				// not count as a stomp.
				if (m_state == CharacterState.STATE_FALLING)
				{
					// Hero bottom minus object top. A bottom at 210 on a top at 200 gives 10,
					// which is a stomp, while 215 gives 15, which hurts the hero. Negative values
					// also pass.
					int pixelTolerance = (int) (m_collisionRect.y + m_collisionRect.height - gameObjectRect.y);
					if (pixelTolerance <= MAX_JUMP_ON_ENEMY_PIXELS_TOLERANCE)
					{
						// Message 1 with param 3 reaches the default kill branch of
						// Enemy.SendMessage. The return skips the damage, collect and
						// CollisionWithHero steps.
						LevelgameObject.SendMessage(1, 3);
						
						UpdateScore(100);
						
						OnHeroEvent(HeroEvent.HERO_EVENT_ENEMY_KILLED);
						OnHeroEvent(HeroEvent.HERO_EVENT_ENEMY_KILLED_BY_JUMP);
					
						m_heroState |= HERO_BOUNCE_JUMP;
						
						return;
					}
				}  
			}
            
			// Any other contact with a hostile object, including one not killable by jump, hurts
			// the hero.
			DeadlyCollision(3);
        }
        
		if ((flags & 2) == 2)
		{
            CollectOccured(LevelgameObject);
		}
		
		LevelgameObject.CollisionWithHero();
    }

	private void CheckCollectables()
	{
		// Samples the collision layer every 10 pixels around the hero. Zero is empty and bit 32 is
		// excluded. Hits inside the inner box are reported as CBOX_CORE and end the scan, while
		// others are reported as CBOX_EXTENDED.
		int left = (int) (m_position.x + m_collisionBox.x);
		// right is where the scan starts, 10 px left of the box. leftCheck is the right edge of
		// the core region, and rightCheck is 20 px past it. With x 100, box.x 4 and width 24, x
		// samples 94, 104, 114, 124 and 134, and 104 and 114 are core.
		int right = left - HERO_COLLECT_RANGE_X;
		int leftCheck = (int) (right + m_collisionBox.width);
        int rightCheck = leftCheck + 20;

        left = Mathf.Max(0, left);
		right = Mathf.Max(0, right);

	    leftCheck = Mathf.Min(m_collisionLayerWidth - 1, leftCheck);
	    rightCheck = Mathf.Min(m_collisionLayerWidth - 1, rightCheck);

        // Vertically, the core spans from the box top (topCheck) down to one pixel above the
        // position. The scan goes from 30 px below that to 30 px above the box top. With y 200 and
        // box.y -40, rows 229 to 139 are sampled, and 199 to 169 are core.
        int top = (int) (m_position.y - 1);
		int bottom = top + HERO_COLLECT_RANGE_Y;
		int topCheck = (int) (m_position.y + m_collisionBox.y);
		int bottomCheck = topCheck - HERO_COLLECT_RANGE_Y;
		
		top = Mathf.Min(m_collisionLayerHeight - 1, top);
		bottom = Mathf.Min(m_collisionLayerHeight - 1, bottom);
		topCheck = Mathf.Max(0, topCheck);
		bottomCheck = Mathf.Max(0, bottomCheck);

		CollisionHandler collideHandler = CollisionHandler.Instance;
        
        bool checkVertical = false;
        bool checkHorizontal = false;
		// Rows are scanned from the bottom upward, and each row from left to right.
		for (int y = bottom; y > bottomCheck; y -= HERO_COLLECT_RANGE_X)
		{
            checkVertical = y <= top && !(y < topCheck);

			for (int x = right; x < rightCheck; x += HERO_COLLECT_RANGE_X)
			{
				if (collideHandler.GetCollision(x, y) != 0 && (collideHandler.GetCollision(x, y) & 32) != 32)
				{
                    checkHorizontal = checkVertical && x >= left && !(x > leftCheck);
					CollisionOccured(CollisionSpecs.COLLISION_COLLECTABLE, 
						new Vector2(x, y), 
                        collideHandler.GetCollision(x, y),
                        checkHorizontal ? CollisionBoxType.CBOX_CORE : CollisionBoxType.CBOX_EXTENDED);

                    if (checkHorizontal)
						return;
				}
			}
		}
	}
	
	/// <summary>
	/// Empty hooks here. Subclasses decide what score and events do.
	/// </summary>
	protected virtual void UpdateScore(int score)
	{
		
	}
	
	public virtual void OnHeroEvent(HeroEvent heroEvent)
	{
		
	}
	
	public int GetLookOffset()
	{
		return m_lookOffset;
	}
	
	public bool IsJumping()
	{
		// True when either the jumping bit or the falling bit is set.
		return ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING) || ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING);
	}
	
	public virtual void DeadlyCollision(int param)
	{
		// A hit during a blink neither restarts nor extends it. The blink is timed from this first
		// hit.
		if ((m_heroState & HERO_BLINKING) != HERO_BLINKING)
		{
			m_heroState |= HERO_BLINKING;
			
			m_blink = true;
			
			m_timer1 = Util.GetSystemTime();
			m_timer2 = m_timer1;
		}
	}
	
	public virtual void LookUp(int move)
	{
	}

	public virtual void LookDown(int move)
	{
		
	}

	public virtual void LookEnd()
	{
		
	}
}
