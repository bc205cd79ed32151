/*
 * A ground enemy that stops to look up at Giana when she jumps just above it. UpdateTimed finds
 * the hero lazily by the Player tag. It starts a 1000 ms look animation when the hero is jumping
 * within 100 px horizontally and 60 to 200 px above, then resumes walking. ChangeDirection flips
 * the direction and starts a turn, or keeps looking in the new direction if a look is active.
 */
using UnityEngine;

public class LookingGroundEnemy : GroundEnemy
{
	private const float MIN_HEIGHT_DIFFERENCE = 60;
	private const float MAX_HEIGHT_DIFFERENCE = 200;
	private const float WIDTH_DIFFERENCE = 100;
	private const int LOOKING_TIME = 1000;	// ms
	
	public string m_soundLook;
	
	private bool m_lookingAtGiana;
	private long m_lookAnimTimer;
	
	private Hero _hero;
	/// <summary>
	/// The hero is cached after the first successful lookup; this returns null until an object
	/// tagged Player exists.
	/// </summary>
	private Hero m_hero {
		get {
			if (_hero == null) {
				GameObject heroObject = GameObject.FindWithTag ("Player");
				if (heroObject == null)
					return null;
				_hero = heroObject.GetComponent<Hero>();
			}
			return _hero;
		}
	}

	public LookingGroundEnemy()
	{
	}

	protected override void Start()
	{
		base.Start();
		m_waterCollisionId = 4;
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			if (!m_lookingAtGiana)
			{
				if (m_hero == null)
					return;
				// Higher means smaller y: with the enemy at y 500, a hero at y 380 qualifies,
				// since 440 < 500 and 580 > 500. The state must equal jumping exactly.
				if (m_hero.GetState() == CharacterState.STATE_JUMPING
					&& Mathf.Abs(m_hero.m_position.x - m_position.x) < WIDTH_DIFFERENCE
					&& m_hero.m_position.y + MIN_HEIGHT_DIFFERENCE < m_position.y
					&& m_hero.m_position.y + MAX_HEIGHT_DIFFERENCE > m_position.y)
				{		
					m_lookingAtGiana = true;
					m_lookAnimTimer = Util.GetSystemTime();
					// An empty look sound makes the look silent.
					if (m_soundLook != "")
						Managers.AudioPlayer.PlaySound(m_soundLook);
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "look_left" : "look_right");
					// Stop turn
					if (m_moveState == CharacterMoveState.MOVE_TURN)
					{
						m_moveState = CharacterMoveState.MOVE_WALK;
					}
				}
			}
			else if (Util.GetSystemTime() - m_lookAnimTimer > LOOKING_TIME)
			{
				m_lookingAtGiana = false;
				m_moveState = CharacterMoveState.MOVE_WALK;
				StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
			}
		}
	}
	
	protected override void ChangeDirection()
	{
		switch (m_direction)
		{
		case CharacterDirection.DIR_LEFT:
			m_position.x += 2.0f;
			m_direction = CharacterDirection.DIR_RIGHT;
			break;
		case CharacterDirection.DIR_RIGHT:
			m_position.x -= 2.0f;
			m_direction = CharacterDirection.DIR_LEFT;
			break;
		}
	
		// While looking, no turn animation plays; the look continues facing the new way.
		if (m_lookingAtGiana)
		{
			m_moveState = CharacterMoveState.MOVE_WALK;
			StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "look_left" : "look_right");
		}
		else
		SetMoveState(CharacterMoveState.MOVE_TURN);
	}
}
