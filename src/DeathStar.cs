/*
 * Flying enemy with a looping sound tied to visibility and a timed pause after each turn. Sound
 * handling runs before base.UpdateTimed. After it, a turn state older than 1250 GetSystemTime
 * units restores full velocity on the axis of travel and switches back to running. Direction
 * changes stamp the turn start, and vertical ones enter the turn state unless the enemy is
 * falling.
 */
using UnityEngine;

public class DeathStar : FlyingEnemy
{
	private static int s_turnDelay = 125;

	private long m_turnStartTime;
	private AudioSource m_sound;

	protected override void Start()
	{
		base.Start();

		m_maxVerticalVelocity = 280.0f;
		StartAnimation("deathstar");
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}

	protected override void UpdateTimed(int delta)
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			// A loop is requested only while no source is held; leaving the screen stops it and
			// destroys its object.
			if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject))
			{
				if (m_sound == null)
				{
					m_sound = Managers.AudioPlayer.PlayMultiSound("deathstar_loop", true);
				}
			}
			else
			{
				if (m_sound != null && m_sound.isPlaying)
				{
					m_sound.Stop();
					Destroy(m_sound.gameObject);
				}
			}
		}
		else if (m_sound != null && m_sound.isPlaying)
		{
			m_sound.Stop();
			Destroy(m_sound.gameObject);
		}

		base.UpdateTimed(delta);
		// s_turnDelay × 10 gives a 1250-unit wait measured from the stamp set in ChangeDirection
		// or ChangeVerticalDirection.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_moveState == CharacterMoveState.MOVE_TURN &&
				(Util.GetSystemTime() - m_turnStartTime > s_turnDelay * 10))
		{
			m_turnStartTime = 0;
			// Resumes at full speed on the axis of travel; for vertical movement this is the 280
			// set in Start.
			if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
			{
				m_horizontalVelocity = m_maxHorizontalVelocity;
			}
			else
			{
				m_verticalVelocity = m_maxVerticalVelocity;
			}
			SetMoveState(CharacterMoveState.MOVE_RUN);
		}
	}

	protected override void UpdateMoveStateChanges()
	{
		// Applies the pending move state directly, with no transition handling from the base
		// class.
		m_moveState = m_newMoveState;
	}

	protected override void ChangeDirection()
	{
		m_turnStartTime = Util.GetSystemTime();
		base.ChangeDirection();
	}

	protected override void ChangeVerticalDirection()
	{
		m_turnStartTime = Util.GetSystemTime();
		base.ChangeVerticalDirection();
		// A falling death star does not enter MOVE_TURN, so the timed resume in UpdateTimed does
		// not apply to it.
		if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			m_moveState = CharacterMoveState.MOVE_TURN;
		}
	}
}
