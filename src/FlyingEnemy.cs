/*
 * Enemy that flies either horizontally, using the base walking logic, or vertically with its own
 * velocity, acceleration and millisecond stepping. In horizontal mode it turns when it passes
 * maxdist1 to the left or maxdist2 to the right of its start, or when it hits a side wall while in
 * the ground or jumping state. In vertical mode it reverses at the layer edges, at ceilings and
 * ground, or when it passes maxdist1 above or maxdist2 below its start. Soda pushes it along its
 * own axis. Gravity is checked only while it is falling.
 */
using System;
using UnityEngine;

public class FlyingEnemy : Enemy 
{
	public enum FlyMovement
	{
		MOVEMENT_UP_DOWN,
		MOVEMENT_LEFT_RIGHT
	}
	
	public enum VerticalDirection
	{
		DIR_UP,
		DIR_DOWN
	}
	
	public FlyMovement m_movement = FlyMovement.MOVEMENT_LEFT_RIGHT;
	/// <summary>
	/// Zero turns the limit off. maxdist1 limits travel left or up from the start; maxdist2 limits
	/// travel right or down.
	/// </summary>
	public int m_maxdist1 = 0;
	public int m_maxdist2 = 0;
	
	/// <summary>
	/// SetMovement zeroes this value when the movement is horizontal.
	/// </summary>
	protected float m_maxVerticalVelocity = 200;
	protected float m_verticalVelocity;
	protected VerticalDirection m_verticalDirection;

	private Vector2 m_startPosition;
	
	protected override void Start()
	{
		base.Start();
		m_isFlyingEnemy = true;
		m_gravity = 500;
		
		// Taken after base.Start and used as the anchor for the maxdist limits.
		m_startPosition = m_position;
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		
		string xmlMovement = ParseXmlProperty(node, "movement");
		
		// Any value other than "left-right" selects up-down. Without the attribute, the field
		// default left-right stays and SetMovement is not called.
		if(xmlMovement != null)
		{
			if(xmlMovement == "left-right")
				SetMovement(FlyMovement.MOVEMENT_LEFT_RIGHT);
			else
				SetMovement(FlyMovement.MOVEMENT_UP_DOWN);
		}
		
		string xmlMaxDist1 = ParseXmlProperty (node, "maxdist1");
		if(xmlMaxDist1 != null)
		{
			// Parsed as a float and then truncated, so "40.7" gives 40.
			m_maxdist1 = (int)xmlMaxDist1.ToFloat();
		}
		
		string xmlMaxDist2 = ParseXmlProperty (node, "maxdist2");
		if(xmlMaxDist2 != null)
		{
			m_maxdist2 = (int)xmlMaxDist2.ToFloat();
		}
		
    }
	
	protected void SetMaxdist(int maxdist1, int maxdist2)
	{
		m_maxdist1 = maxdist1;
		m_maxdist2 = maxdist2;
	}
	
	protected void SetMovement(FlyMovement movement)
	{
		m_movement = movement;
		// Zeroes the maximum velocity of the axis that is not flown.
		if(movement == FlyMovement.MOVEMENT_UP_DOWN)
			m_maxHorizontalVelocity = 0;
		else
			m_maxVerticalVelocity = 0;
		
	}
	
	protected void SetVerticalDirection(VerticalDirection dir)
	{
		m_verticalDirection = dir;
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		// Inactive enemies skip the flight logic below.
		if((m_state & Character.CharacterState.STATE_INACTIVE) != Character.CharacterState.STATE_INACTIVE)
		{
			if(m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
			{
				// For example, with start x 200 and maxdist1 64, an enemy moving left turns at x
				// 135, which is 65 past the start.
				if(((m_direction == Character.CharacterDirection.DIR_LEFT) 
					&& (m_maxdist1 != 0) && (m_startPosition.x - m_position.x > m_maxdist1)) ||
					((m_direction == Character.CharacterDirection.DIR_RIGHT) 
					&& (m_maxdist2 != 0) && (m_position.x - m_startPosition.x > m_maxdist2)))
					ChangeDirection();
			}
			else
			{
				// The soda push is read and cleared on each update, so each push acts once. It is
				// negated when flying up, so in both directions it shifts y by its own sign.
				float pushback = m_sodaPushForce.y;
				m_sodaPushForce.y = 0;
				
				if(m_verticalDirection == VerticalDirection.DIR_UP)
					pushback = -pushback;
				
				float speed = m_verticalVelocity + pushback;
				
				// Speed is in units per second and is applied once per millisecond. A speed of 200
				// with delta 16 gives 16 steps of 0.2, or 3.2 units in total.
				float increment = speed*0.001f;
				
				// Stepping one millisecond at a time lets a boundary stop the motion at the exact
				// step; the break drops the remaining milliseconds.
				while(delta-- > 0)
				{	
					if(m_moveState != Character.CharacterMoveState.MOVE_NONE)
					{
						if(m_verticalDirection == VerticalDirection.DIR_UP)
						{
							m_position.y -= increment;
							// The top of the collision box has passed the upper edge of the layer.
							if(m_position.y + m_collisionBox.y < 0)
							{
								ChangeVerticalDirection();
								break;
							}
							
							// CheckCollisionsTop takes the velocity by reference, so the velocity
							// is negated for the call and restored afterwards unless the direction
							// reverses.
							m_verticalVelocity = -m_verticalVelocity;
							if(CheckCollisionsTop(ref m_verticalVelocity) || 
								(m_maxdist1 != 0 && (m_startPosition.y - m_position.y > (m_maxdist1))))
							{
								ChangeVerticalDirection();
								break;
							}
							m_verticalVelocity = -m_verticalVelocity;
						}
						else
						{
							m_position.y += increment;
							// The downward check adds the collision box height.
							if(m_position.y + m_collisionBox.y + m_collisionBox.height > m_collisionLayerHeight)
							{
								ChangeVerticalDirection();
								break;
							}
							
							
							// Ground below, or passing maxdist2 below the start, reverses the
							// enemy to fly up.
							if(CheckGround() || 
								(m_maxdist2 != 0 && (m_position.y - m_startPosition.y > (m_maxdist2))))
							{
								ChangeVerticalDirection();
								break;
							}
						}
					}
				}
			}
		}	
	}
	
	protected override void UpdateAcceleration(int delta)
	{
		// Vertical movement uses its own acceleration; horizontal movement uses the base class.
		if(m_movement != FlyMovement.MOVEMENT_LEFT_RIGHT)
		{
			switch(m_moveState)
			{
			case Character.CharacterMoveState.MOVE_WALK:					
				// Walking adds 0.6 times m_accelerationRate per millisecond and switches to
				// running at the cap. With a rate of 1 and delta 20, that adds 12.
				m_verticalVelocity += m_accelerationRate*delta*0.6f;					
				if(m_verticalVelocity > m_maxVerticalVelocity)
				{
					m_verticalVelocity = m_maxVerticalVelocity;	
					SetMoveState(Character.CharacterMoveState.MOVE_RUN);
				}
				break;
			
			case Character.CharacterMoveState.MOVE_TURN:
				// A turn halts vertical motion until AnimationEnd sets walking again.
				m_verticalVelocity = 0;				
				break;
			
			case Character.CharacterMoveState.MOVE_RUN:
				m_verticalVelocity += m_accelerationRate*delta*0.6f;				
				if(m_verticalVelocity > m_maxVerticalVelocity)
				{
					m_verticalVelocity = m_maxVerticalVelocity;				
				}
				break;
			
			case Character.CharacterMoveState.MOVE_SLOWDOWN:
				// Slowing down removes 0.6 per millisecond regardless of the acceleration rate,
				// and stops the movement at zero.
				m_verticalVelocity -= delta*0.6f;
				if(m_verticalVelocity <= 0)
				{
					m_verticalVelocity = 0;
					SetMoveState(Character.CharacterMoveState.MOVE_NONE);
				}
				break;
			}
		}
		else
		{
			base.UpdateAcceleration(delta);
		}
	}
	
	protected override bool CheckCollisionsLeftRight()
	{
		// Vertical fliers ignore side walls.
		if(m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
			return base.CheckCollisionsLeftRight();
		else
			return false;
	}
	
	protected virtual void ChangeDirection()
	{
		// Moves the enemy 4 units opposite to its old direction, then flips the direction.
		switch(m_direction) 
		{
		case Character.CharacterDirection.DIR_LEFT:
			m_position.x += 4;
			m_direction = Character.CharacterDirection.DIR_RIGHT;
			break;
		case Character.CharacterDirection.DIR_RIGHT:
			m_position.x -= 4;
			m_direction = Character.CharacterDirection.DIR_LEFT;
			break;
		}
		
		// While falling, only the animation flips; otherwise the turn state starts, and the end of
		// its animation returns to walking.
		if((m_state & Character.CharacterState.STATE_FALLING) == Character.CharacterState.STATE_FALLING)
		{
			StartAnimation((m_direction == Character.CharacterDirection.DIR_LEFT) ? "fall_left" : "fall_right");			
		}
		else
		{
			SetMoveState(Character.CharacterMoveState.MOVE_TURN);		
		}
	}
	
	protected virtual void ChangeVerticalDirection()
	{
		// Vertical speed starts again from zero after each reversal.
		m_verticalVelocity = 0;
		switch(m_verticalDirection) 
		{
		case VerticalDirection.DIR_UP:
			m_verticalDirection = VerticalDirection.DIR_DOWN;
			break;
		case VerticalDirection.DIR_DOWN:
			m_verticalDirection = VerticalDirection.DIR_UP;
			break;
		}
	}
	
	protected override void CollisionOccured (CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured (specs, position, collisionId, cbox);
		
		// Wall and floor reactions apply only in the ground or jumping state.
		if((m_state & (Character.CharacterState.STATE_GROUND | Character.CharacterState.STATE_JUMPING)) != 0)
		{
			switch(specs)
			{
			case CollisionSpecs.COLLISION_LEFT_WALL:
			case CollisionSpecs.COLLISION_RIGHT_WALL:
				if(m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
					ChangeDirection();
				break;
			
			case CollisionSpecs.COLLISION_BOTTOM_WALL:
				// A bottom-wall hit makes the enemy inactive and plays its death animation.
				SetState(Character.CharacterState.STATE_INACTIVE);
				StartAnimation((m_direction == Character.CharacterDirection.DIR_LEFT) ? "die_left" : "die_right");
				break;
			}
		}		
	}


	protected override void SetDirection(Character.CharacterDirection dir)
	{
		base.SetDirection (dir);
		// Setting a direction also starts movement and the matching left or right animation.
		ProcessDirection();
	}
	
	protected override bool CheckGravity()
	{
		if((m_state & Character.CharacterState.STATE_FALLING) != 0)
		{
			return base.CheckGravity();
		}		
		return false;
	}
	
	public override void AnimationEnd ()
	{
		// Once the enemy is inactive, the end of an animation no longer changes its move state.
		if((m_state & Character.CharacterState.STATE_INACTIVE) != 0)
		{
			return;
		}
		
		switch(m_moveState)
		{		
		case Character.CharacterMoveState.MOVE_TURN:
			SetMoveState(Character.CharacterMoveState.MOVE_WALK);
			break;
		}

	}
	
	protected virtual void ProcessDirection()
	{
		switch(m_direction)
		{
		case Character.CharacterDirection.DIR_LEFT:
			MoveLeft();
			StartAnimation("left");
			break;
		case Character.CharacterDirection.DIR_RIGHT:
			MoveRight();
			StartAnimation("right");
			break;
		}
	}
	
	public override void SendMessage (int message, int param)
	{
		switch(message)
		{
		// Only message 1 is handled. Param 1 moves the enemy down 32 and then dies with
		// "die_water", param 3 always dies, and param 5 dies only when flag value 2 is set.
		case 1:
			switch(param)
			{
			case 1:
				m_position.y += 32;
				Die("die_water");
				break;
			case 3:
				Die((m_direction == Character.CharacterDirection.DIR_LEFT) ? "fall_left" : "fall_right");
				break;
			case 5:
				if((m_enemyFlags & 2) == 2)
				{
					Die((m_direction == Character.CharacterDirection.DIR_LEFT) ? "fall_left" : "fall_right");
				}
				break;
			}
			break;
		}
	}
	
	//Overriding because of Animation Names
	 /// <summary>
    /// Kills the enemy by playing the specified animation
    /// </summary>
    /// <param name="anim">The animation name to switch to</param>
    protected override void Die(string anim)
    {
        // An inactive enemy is not killed again. Death switches to the falling state, which lets
        // CheckGravity defer to the base class, and turns collision off.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            OnKilledByHero();
            if (m_soundDie != string.Empty)
            {
                Managers.AudioPlayer.PlaySound(m_soundDie);
            }
            SetState(CharacterState.STATE_FALLING);
            SetColliding(false);

            StartAnimation(anim);
        }
    }
	
	//Overriding because we want wait for the next falling animation
	protected override void UpdateStateChanges()
    {
        // Copies the pending state directly, with no other handling of the transition.
        if (m_state != m_newState)
        {
            m_state = m_newState;
        }
    }
	
	public override void OnSodaCollision (ref Vector2 pushVector)
	{
		//Prevent from being sodded when we are currently fleeing or dying
		if((m_state & Character.CharacterState.STATE_INACTIVE) != Character.CharacterState.STATE_INACTIVE)
		{
			// The push is applied along the axis being flown and scaled by
			// Enemy.SODA_JET_PUSH_FORCE.
			if(m_movement == FlyMovement.MOVEMENT_UP_DOWN)
				m_sodaPushForce.y = pushVector.y * Enemy.SODA_JET_PUSH_FORCE;
			else
				m_sodaPushForce.x = pushVector.x * Enemy.SODA_JET_PUSH_FORCE;
		}
		else
		{
			Debug.Log("inactive");
		}
	}
	
}
