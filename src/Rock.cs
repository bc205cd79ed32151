using UnityEngine;

public class Rock : Character
{
	private enum RockState
	{
		ROCK_HIT,
		ROCK_FALLING,
		ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE,
		ROCK_GIANA_MOVED_OUTSIDE,
	}

	private RockState m_rockState;
	public bool m_collisionEnabled;
	
	private Giana m_giana;
	
	public Rock()
	{
	}
	
	/**
	 * Init object
	 */
	protected override void Start()
	{
		base.Start();
		m_direction = CharacterDirection.DIR_LEFT;
		m_giana = Game.GetGame().GetCurrentLevel().m_giana;
		StartAnimation("hit");
	}
	
	/**
	 * Update the logic of the object
	 */
	protected override void UpdateTimed(int delta)
	{
		switch (m_rockState)
		{
		case RockState.ROCK_HIT:
			
			// Fly down to initial position
			_UpdatePosition();
			break;
			
		case RockState.ROCK_FALLING:
			
			base.UpdateTimed(delta);
			if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
			{
				Managers.AudioPlayer.PlaySound("rock_down");
				m_rockState = RockState.ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE;
			}
			break;
			
		case RockState.ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE:
			
			base.UpdateTimed(delta);
			// Tiles become solid only after the player has left the rock, so she is not pushed out
			// of it.
			if (!m_collisionEnabled && !IsGianaInsideRock())
			{
				EnableCollision();
			}
			break;
			
		case RockState.ROCK_GIANA_MOVED_OUTSIDE:
			
			break;
		}
	}
	
	// We need to enble the collision when giana is not inside the rock anymore, because otherwise he would be pushed out
	public void EnableCollision()
	{
		m_collisionEnabled = true;
		// Converts the rock's top-left corner, 48 from its centre, into 32 pixel grid cells.
		int x = (int)((this.m_position.x - 48) / 32f);	// half of width
		int y = (int)((this.m_position.y - 48) / 32f);	// half of height
		// Switches on collision for a 3 by 2 tile block at that grid cell.
		Game.GetGame().GetCurrentLevel().SetGridTileCollision(new Rect(9, 1, 3, 2), new Vector2(x, y), true);
		m_rockState = RockState.ROCK_GIANA_MOVED_OUTSIDE;
	}
	
	// check if giana is still inside the rock
	public bool IsGianaInsideRock()
	{
		LevelObject[] collided = this.GetComponent<CollisionDetection>().TriggerObjArray;
		if (collided.Length > 0)
		{
			// Null entries are skipped, since objects in the trigger list may have been destroyed.
			for (int j = collided.Length - 1; j >= 0; --j)
			{
				LevelObject obj = collided[j];
				if (obj == null) continue;
				if (obj == m_giana)
				{
					return true;
				}
			}
		}
		return false;
	}

	/**
	 * Handles animation end events
	 */
	public override void AnimationEnd()
	{
		switch (m_rockState)
		{
		case RockState.ROCK_HIT:
			m_rockState = RockState.ROCK_FALLING;
			break;
		}
	}
}
