/*
 * Enemy that walks along the ground, turns at walls and, when m_afraidOfHeights is set, also turns
 * at platform edges, but only after m_minTimeBetweenTurns of movement since the last turn. Setting
 * a direction also starts movement and the matching animation, and ChangeDirection puts the enemy
 * into MOVE_TURN until the turn animation ends. While it falls, its move state is held at
 * MOVE_NONE.
 */
using UnityEngine;

public class GroundEnemy : Enemy
{
	public bool m_afraidOfHeights;
	/// <summary>
	/// Compared against m_timeSinceTurn. Only the ledge turn waits for it; wall hits turn at once.
	/// </summary>
	public int m_minTimeBetweenTurns;
	/// <summary>
	/// Grows by delta while the enemy moves, and is reset when a turn animation ends.
	/// </summary>
	protected int m_timeSinceTurn;
	protected bool m_countTurnTime = true;
	public bool logme = false;
	
    protected override void Start()
    {
		base.Start ();
		// The enemy starts in the falling state until collision puts it on the ground.
		m_state = CharacterState.STATE_FALLING;
	}
	
	public override void Parse (XMLNode node)
	{
		base.Parse (node);
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		// Every update spent falling, and not inactive, forces the move state back to MOVE_NONE.
		if((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
		{
			OnGroundEnemyFall();
		}
		
		if (m_countTurnTime && (m_moveState != CharacterMoveState.MOVE_NONE) && m_countTurnTime)
        {
            m_timeSinceTurn += delta;
        }		
	}
	
	protected override bool CheckCollisionsLeftRight()
	{
		// A ledge turn needs all of these: the enemy is active, afraid of heights, not already
		// turning, on the ground, at a platform end, and past the turn delay. It returns true
		// without running the base wall check.
		if(m_active && m_afraidOfHeights && m_moveState != CharacterMoveState.MOVE_TURN
			&& (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && CheckPlatformEnd() && m_timeSinceTurn >= m_minTimeBetweenTurns)
		{
			ChangeDirection();
			return true;
		}
		
		bool ret = base.CheckCollisionsLeftRight();

		return ret;
	}
		
	protected override void CollisionOccured(CollisionSpecs type, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(type, position, collisionId, cbox);
		
		// Walls reverse the enemy only while it is on the ground.
		if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
		{
			switch (type)
			{
			case CollisionSpecs.COLLISION_LEFT_WALL:
			case CollisionSpecs.COLLISION_RIGHT_WALL:
				ChangeDirection();
				break;
			}	
		}
	}
    
	protected override void SetDirection(CharacterDirection dir)
	{
		base.SetDirection(dir);
		// Enemy.Parse calls SetDirection, so the direction read from the level also starts
		// movement and the animation.
		ProcessDirection();
	}
 
    protected virtual void ProcessDirection()
    { 
	    switch (m_direction)
		{
		case CharacterDirection.DIR_LEFT:
			MoveLeft();
			StartAnimation("left");
			break;
		case CharacterDirection.DIR_RIGHT:
			MoveRight();
			StartAnimation("right");
			break;
		}
    }
   
	protected virtual void ChangeDirection()
	{
		switch (m_direction)
		{
		case CharacterDirection.DIR_LEFT:
			// Moves the enemy 2 px away from the obstacle before flipping its direction. MOVE_TURN
			// then holds its speed at zero.
			m_position.x += 2f;
			m_direction = CharacterDirection.DIR_RIGHT;
			break;
		case CharacterDirection.DIR_RIGHT:
			m_position.x -= 2f;
			m_direction = CharacterDirection.DIR_LEFT;
			break;
		}
		SetMoveState(CharacterMoveState.MOVE_TURN);
	}
    
    protected virtual void OnGroundEnemyFall()
    {
       SetMoveState(CharacterMoveState.MOVE_NONE);
    }
    
    public override void AnimationEnd()
	{
		switch (m_moveState)
		{
		case CharacterMoveState.MOVE_TURN:
			m_timeSinceTurn = 0;
			SetMoveState(CharacterMoveState.MOVE_WALK);
			break;
		}
	}
	
	public override void OnSodaCollision (ref Vector2 pushVector)
	{
		if((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			// Only the x part of the push is used, scaled by SODA_JET_PUSH_FORCE. Inactive enemies
			// are not pushed.
			m_sodaPushForce.x = pushVector.x * SODA_JET_PUSH_FORCE;
		}
	}
}
