/*
 * Elevator platform that bobs around its start height while idle, carries the hero toward a target
 * height once boarded, and drifts back after the hero leaves. UpdateTimed drives a three-state
 * machine: idle, passenger and return. When the carried hero drops below the level, the elevator
 * starts a sub level named by its target, either a classic-mode level or a sub level of the
 * current one. MoveTo is the only place the position changes, and it also sets the idle direction
 * flag.
 */
using UnityEngine;
using System;

public class ExitElevator : LevelObject {

	private bool m_transferInProgress = false;	
	private ElevatorState m_elevatorState;
	private String m_target;
	/// <summary>
	/// Parsed XML values are stored here multiplied by 4.
	/// </summary>
	float m_moveDistance;
	float m_idleMoveDistance;
	private Vector2 m_startPosition;
	/// <summary>
	/// Set while moving toward larger y, which is the direction the code treats as down.
	/// </summary>
	bool m_idleMovingDown;
	
	private Giana m_passenger;
	
	enum ElevatorState {
		ES_IDLE,
		ES_PASSENGER,
		ES_RETURN
	};
	
	protected override void Start ()
	{
		base.Start ();
		StartAnimation("idle");
		
		m_startPosition = GetPosition();
		m_idleMovingDown = false;
		
		m_elevatorState = ElevatorState.ES_IDLE;
		
	}
	
	public override void Parse (XMLNode node)
	{
		base.Parse (node);
		
		string xmlTarget = ParseXmlProperty(node, "target");
		string xmlDist = ParseXmlProperty(node, "distance");
		string xmlIdleDist = ParseXmlProperty(node, "idlerange");
		
		m_target = xmlTarget;
		// Both values are scaled by 4, so a distance of 10 gives a travel of 40.
		m_moveDistance = xmlDist.ToFloat() * 4;
		m_idleMoveDistance = xmlIdleDist.ToFloat() * 4;
	}

	protected override void UpdateTimed (int delta)
	{
		base.UpdateTimed (delta);
		
		DoGameplayStep(delta);
	}
	
	public override void CollisionWithHero ()
	{
		// The first contact attaches the hero and starts carrying. Later contacts while riding
		// snap the hero to the platform height and put it in the ground state.
		if(!(Game.GetGame().GetCurrentLevel().m_giana.IsRidingElevator()))
		{
			m_passenger = Game.GetGame().GetCurrentLevel().m_giana;			
			m_passenger.SetOnElevator(true);
			m_elevatorState = ElevatorState.ES_PASSENGER;
		}
		else if(m_passenger != null)
		{
			m_passenger.m_state = Character.CharacterState.STATE_GROUND;
			m_passenger.SetPosition(new Vector2(m_passenger.GetPosition().x, GetPosition().y));
		}
	}
	
	/// <summary>
	/// Steps toward destinationHeight by at most maxStep, snaps to it when close enough, and
	/// returns true on arrival. From y=100 toward 110 with a step of 4, y becomes 104. At y=108 the
	/// gap of 2 is within the step, so y becomes 110 and the method returns true.
	/// </summary>
	private bool MoveTo(float destinationHeight, float maxStep)
	{
		Vector2 pos = GetPosition();
				
		if(Mathf.Abs(pos.y - destinationHeight) <= maxStep)
			pos.y = destinationHeight;
		else if(pos.y < destinationHeight)
		{
			m_idleMovingDown = true;
			pos.y += maxStep;
		}
		else
		{
			pos.y -= maxStep;
			m_idleMovingDown = false;
		}		
		
		SetPosition(pos);
		return pos.y == destinationHeight;
	}
	
	private void DoGameplayStep_Idle(int delta)
	{
		// An idle range of zero keeps the platform still. Otherwise it moves 64 units per second
		// between start minus and start plus the range, and reverses when MoveTo arrives. At 20 ms
		// per update each step is 1.28 units.
		if(m_idleMoveDistance != 0)
		{
			if(m_idleMovingDown)
			{
				if(MoveTo(m_startPosition.y + m_idleMoveDistance, 64*delta*0.001f))
					m_idleMovingDown = false;
			}
			else
			{
				if(MoveTo(m_startPosition.y - m_idleMoveDistance, 64*delta*0.001f))
					m_idleMovingDown = true;
			}
		} 
	}
	
	private void DoGameplayStep_Passenger(int delta)
	{
		// Checked first, so a hero who stepped off on the last frame sends the elevator back.
		if(!m_passenger.IsRidingElevator())
		{
			m_elevatorState = ElevatorState.ES_RETURN;
			return;
		}		
		
		//Move
		MoveTo(m_startPosition.y + m_moveDistance, 128*delta*0.001f);
		
		//Move Giana along
		m_passenger.SetPosition(new Vector2(m_passenger.GetPosition().x, GetPosition().y));
		
		//Check bottom		
		if(!m_transferInProgress && m_passenger.IsBelowTheLevel())
		{
			// Set so the sub level starts only once, even though the hero stays below the level on
			// later frames.
			m_transferInProgress = true;
			// Classic-mode targets unlock the retro level and start it from classic_start 8-10,
			// with fixed diamond counts of 0 out of 1.
			if(m_target.Contains("classicmode"))
			{
				Game.GetGame().GetGameProgress().UnlockRetroLevel(m_target);

				Game.GetGame().StartSubLevel("classic_start",
                    "8-10",
					0, 1, (Game.GetGame().GetCurrentLevel().IsPerfect()) ? 
					Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED, m_target, "0-0", 0, false);
			}
			else
			{
				// Other targets start a sub level of the current level with its actual red diamond
				// counts.
				Game.GetGame().StartSubLevel(Game.GetGame().GetGameProgress().GetCurrentLevelName(),
					Game.GetGame().GetGameProgress().GetCurrentLevelId(),
					Game.GetGame().GetCurrentLevel().GetRedDiamondsCollected(), 
					Game.GetGame().GetCurrentLevel().GetRedDiamondCount(),						
					(Game.GetGame().GetCurrentLevel().IsPerfect()) ? 
					Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED, m_target, "0-0", 0, false);	
			}
				
		}
		
		//Mover might have want elsewhere just now
		if(!m_passenger.IsRidingElevator())
			return;
		
		//Disembarcation
		if((m_passenger.GetState() & Character.CharacterState.STATE_GROUND) == 
			Character.CharacterState.STATE_GROUND)
		{
			// On the ground, the hero's and the elevator's horizontal spans are clamped to the
			// collision layer width and compared. If they no longer overlap, the hero is detached.
			// For example, a hero span of 10..26 and an elevator span of 30..94 do not overlap, so
			// the hero leaves.
			int fromcheckA = (int)(Mathf.Max(0, (Mathf.Floor(m_passenger.GetPosition().x) + m_passenger.GetCollisionBox().x)));
			int tocheckA = (int)(Mathf.Min(Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth()-1, 
				(fromcheckA + m_passenger.GetCollisionBox().width)));
			int fromcheckB = (int)(Mathf.Max(0, (Mathf.Floor(m_position.x) + m_collisionBox.x)));
			int tocheckB = (int)(Mathf.Min(Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth()-1, 
				(fromcheckB + m_collisionBox.width)));

			if(tocheckA < fromcheckB || fromcheckA > tocheckB)
			{
				m_passenger.SetOnElevator(false);
			}
		}
		else if(((m_passenger.GetState() & Character.CharacterState.STATE_JUMPING)
			== Character.CharacterState.STATE_JUMPING)
		    || ((m_passenger.GetState() & Character.CharacterState.STATE_FALLING) 
			== Character.CharacterState.STATE_FALLING))
		{
			// Jumping or falling also detaches the hero; in any other state the hero stays
			// attached.
			m_passenger.SetOnElevator(false);
		}
		else
		{
			m_passenger.SetOnElevator(true);
		}
	}
	
	private void DoGameplayStep_Return(int delta)
	{
		Vector2 position = GetPosition();
		// Moves back toward the start height at 64 units per second until it is within the idle
		// range, then idles again from that point.
		if(position.y > m_startPosition.y + m_idleMoveDistance)
		{			
			MoveTo(m_startPosition.y, 64*delta*0.001f);
		}
		else if(position.y < m_startPosition.y - m_idleMoveDistance)
		{
			MoveTo(m_startPosition.y, 64*delta*0.001f);
		}
		else
		{
			m_elevatorState = ElevatorState.ES_IDLE;
		}
	}
	
	private void DoGameplayStep(int delta)
	{
		switch(m_elevatorState)
		{
		case ElevatorState.ES_IDLE:
			DoGameplayStep_Idle(delta);
			break;
		case ElevatorState.ES_PASSENGER:
			DoGameplayStep_Passenger(delta);
			break;
		case ElevatorState.ES_RETURN:
			DoGameplayStep_Return(delta);
			break;
		}
	}

}
