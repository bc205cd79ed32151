/*
 * Drives a ghost that chases Giana through a four-state machine on every timed update: idle at
 * home, chase, wait at the edge of its range, and return home. Distances are compared squared
 * against the squared radii in the static fields, so a square root is only taken when normalising
 * the movement direction. Start records the spawn position as home and caches Giana, so it must
 * run before UpdateTimed. The facing follows whichever target the state picks, and the chase sound
 * is rate-limited through a stored timestamp.
 */
using UnityEngine;

public class ChasingGhost : Ghost
{
	private enum ChasingGhostState
	{
		GHOST_IDLE,
		GHOST_CHASE,
		GHOST_GO_HOME,
		GHOST_WAIT
	}

	/// <summary>
	/// Chasing starts inside 360 units but stops only beyond 440, so a player hovering near one
	/// radius does not flip the ghost between chase and return every update.
	/// </summary>
	private static float s_followTriggerDistanceSquared = 360f * 360f;
	private static float s_stopFollowDistanceSquared = 440f * 440f;
	/// <summary>
	/// Leash around the home position (1600 units); passing it ends a chase even while Giana is
	/// close.
	/// </summary>
	private static float s_activeRadiusSquared = 1600f * 1600f;
	private static float s_lookRadiusSquared = 468f * 468f;
	/// <summary>
	/// Per-axis speed in units per second; vertical speed is a quarter of horizontal, so height
	/// gaps close slowly.
	/// </summary>
	private static Vector2 s_ghostSpeed = new Vector2(240.0f, 60.0f);

	private ChasingGhost.ChasingGhostState m_ghostState;
	private Vector2 m_homePosition;
	private Vector2 m_targetPosition;
	private Vector2 m_directionVector;
	private bool m_looking;
	private bool m_turnAnimation;
	private long m_ghostSoundTimer;
	private Giana m_giana;

	protected override void Start()
	{
		base.Start();

		StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");

		m_homePosition = m_position;
		m_giana = Game.GetGame().GetCurrentLevel().m_giana;
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}

	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		// An inactive ghost neither changes state, moves nor turns.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			Vector2 gianaPosition = m_giana.GetPosition();
			float distToGianaSquared = (m_position.x - gianaPosition.x) * (m_position.x - gianaPosition.x)
				+ (m_position.y - gianaPosition.y) * (m_position.y - gianaPosition.y);
			switch (m_ghostState)
			{
				case ChasingGhostState.GHOST_IDLE:
					if (distToGianaSquared < s_followTriggerDistanceSquared)
					{
						PlayGhostSound();
						m_ghostState = ChasingGhostState.GHOST_CHASE;
						m_looking = false;
					}
					else if (!m_looking & distToGianaSquared < s_lookRadiusSquared)
					{
						m_looking = true;
					}
					break;

				case ChasingGhostState.GHOST_CHASE:
					m_looking = false;
					float distToHomeSquared = (m_position.x - m_homePosition.x) * (m_position.x - m_homePosition.x)
						+ (m_position.y - m_homePosition.y) * (m_position.y - m_homePosition.y);
					// Beyond the leash the ghost waits if Giana is still within 440 units,
					// otherwise heads home; inside the leash it gives up only once she is beyond
					// 440.
					if (distToHomeSquared > s_activeRadiusSquared)
					{
						if (distToGianaSquared < s_stopFollowDistanceSquared)
						{
							m_ghostState = ChasingGhostState.GHOST_WAIT;
						}
						else
						{
							m_ghostState = ChasingGhostState.GHOST_GO_HOME;
						}
					}
					else if (distToGianaSquared > s_stopFollowDistanceSquared)
					{
						m_ghostState = ChasingGhostState.GHOST_GO_HOME;
					}
					break;

				// WAIT only leads to GO_HOME: the ghost holds still until Giana leaves the 440
				// radius, and cannot resume chasing directly from here.
				case ChasingGhostState.GHOST_WAIT:
					if (distToGianaSquared > s_stopFollowDistanceSquared)
					{
						m_ghostState = ChasingGhostState.GHOST_GO_HOME;
					}
					break;

				case ChasingGhostState.GHOST_GO_HOME:
					if (distToGianaSquared < s_followTriggerDistanceSquared)
					{
						m_looking = false;
						m_ghostState = ChasingGhostState.GHOST_CHASE;
						PlayGhostSound();
					}
					else
					{
						float distSquaredToHome = (m_position.x - m_homePosition.x) * (m_position.x - m_homePosition.x)
														+ (m_position.y - m_homePosition.y) * (m_position.y - m_homePosition.y);
						// A squared distance under 50 means within about 7.07 units; snapping to
						// the exact home point keeps the next idle checks measured from the spawn
						// position.
						if (distSquaredToHome < 50)
						{ // Arrived home
							m_position = m_homePosition;
							m_ghostState = ChasingGhostState.GHOST_IDLE;
						}
					}
					break;

				default:
					break;
			}
			// In idle and wait the target is still Giana, so the ghost keeps turning to face her
			// while standing still.
			m_targetPosition = m_ghostState == ChasingGhostState.GHOST_GO_HOME ? m_homePosition : m_giana.GetPosition();

			if (m_ghostState == ChasingGhostState.GHOST_CHASE || m_ghostState == ChasingGhostState.GHOST_GO_HOME)
			{
				m_directionVector = (m_targetPosition - m_position);
				m_directionVector /= Mathf.Sqrt((m_targetPosition.x - m_position.x) * (m_targetPosition.x - m_position.x)
											+ (m_targetPosition.y - m_position.y) * (m_targetPosition.y - m_position.y));
				// Unit direction times axis speed times delta scaled by 0.001; for example delta
				// 16 moving straight right gives 240 × 16 × 0.001 = 3.84 units.
				m_position.x += m_directionVector.x * s_ghostSpeed.x * delta * 0.001f;
				m_position.y += m_directionVector.y * s_ghostSpeed.y * delta * 0.001f;
			}

			// Update animation
			UpdateAnimation((m_targetPosition.x < m_position.x));
		}
	}

	private void UpdateAnimation(bool shouldLookLeft, bool shouldDisplayLookAnimation = false)
	{
		// ChangeDirection is called only when the facing disagrees with the side the target is on,
		// not on every update.
		if ((shouldLookLeft && m_direction == CharacterDirection.DIR_RIGHT) || (!shouldLookLeft && m_direction == CharacterDirection.DIR_LEFT))
		{
			ChangeDirection();
		}
	}

	private void PlayGhostSound()
	{
		// m_ghostSoundTimer starts at 0, so the first call plays; later calls within 2000
		// GetSystemTime units of the last play are dropped, so quick return-and-chase cycles do
		// not stack sounds.
		if (Util.GetSystemTime() - m_ghostSoundTimer > 2000)
		{
			Managers.AudioPlayer.PlaySound("ghost_sound");
			m_ghostSoundTimer = Util.GetSystemTime();
		}
	}
}
