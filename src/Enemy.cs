/*
 * Enemy behaviour for characters that stay idle until any part of their display rectangle is on
 * screen, and then walk with speed capped at m_maxHorizontalVelocity. Each timed update checks
 * activation, runs the base Character update only while active, then advances any pop arc and the
 * horizontal acceleration. Kills arrive through SendMessage(1, param), which calls Die; Die picks
 * the death animation and sound and then marks the enemy STATE_INACTIVE, so any later call to Die
 * does nothing. Pop either dissolves an already dead enemy, kills it, or bounces it up and
 * restores its earlier state when it lands.
 */
using UnityEngine;

public class Enemy : Character
{
		/// <summary>
		/// Bits for m_enemyFlags. Hero checks the jump bit before a stomp, and SendMessage checks
		/// the bullet bit for param 5.
		/// </summary>
		public const int ENEMY_FLAG_NONE = 0;
	public const int ENEMY_FLAG_KILLABLE_BY_JUMP = 1;
	public const int ENEMY_FLAG_KILLABLE_BY_BULLET = 2;
	
	public float m_accelerationRate = 1f;
	/// <summary>
	/// Returned unchanged by GetOtherFlags, which is how other objects read these bits.
	/// </summary>
	public int m_enemyFlags;        // collision type
	public bool m_deadVisible = true;
	public string m_soundDie;
	/// <summary>
	/// Negative because y grows downward: UpdatePop adds this velocity to y, and the enemy lands
	/// once y is back at or below its starting value.
	/// </summary>
	protected float m_startPopJumpVelocity = -12f;
	
	/// <summary>
	/// Used as a mask. A tile counts as water only when every bit of this value is set in its
	/// collision id.
	/// </summary>
	protected int m_waterCollisionId = 4;
	protected bool m_popped;
	protected float m_currentPopJumpVelocity;
	private float m_popStartHeight;
	private CharacterState m_prePopState;
	private CharacterMoveState m_prePopMoveState;
	
	private TiledLayer m_layer;
	
	protected GianaLevel m_level;
	
    protected override void Start()
    {		
		base.Start ();
		// Cleared after base.Start so the enemy does nothing until CheckActivation sees it on
		// screen.
		m_active = false;
        ConstructInit();
		// Precision is a tenth of the box size, truncated. A 40 px tall box gives 4, and a box
		// under 10 px gives 0.
		CollisionPrecisionY = (int) (m_collisionBox.height / 10);
		CollisionPrecisionX = (int) (m_collisionBox.width / 10);
		// CheckActivation reads the level, so Start must run before the first UpdateTimed.
		m_level = Game.GetGame().GetCurrentLevel();
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse (node);
		
		// Any value other than "left", including a missing property, makes the enemy face right.
		string dir = ParseXmlProperty(node, "direction");
		if (dir == "right")
		{
			SetDirection(CharacterDirection.DIR_RIGHT);
		}
		else if (dir == "left")
		{
			SetDirection(CharacterDirection.DIR_LEFT);
		}
		else
		{
			SetDirection(CharacterDirection.DIR_RIGHT);
		}
	}
	
	private void ConstructInit()
	{
		// Sets bit 1 of m_flags. Hero treats objects whose GetFlags() has bit 1 as hostile.
		m_flags |= 1;
		m_collidesWithSoda = true;
	}

	protected override void UpdateTimed(int delta)
	{		
		// Runs every update until the enemy activates. While inactive the base update is skipped
		// and m_lastDirection is simply kept equal to m_direction.
		CheckActivation();
		
		if (m_active)
		{
			base.UpdateTimed (delta);
		}
		else
		{
			m_lastDirection = m_direction;
		}
		
        // The pop arc and the acceleration run whether or not the enemy is active.
        if (m_popped)
        {
            UpdatePop(delta);
        }
        
        UpdateAcceleration(delta);
	}
	
	public virtual void CheckActivation()
	{
		if (!m_active)
		{
			// Converts the world position to screen space by subtracting the level scroll and
			// adding the display rect offset. For example, x 500, scroll 300 and rect.x -8 give
			// leftScreen 192.
			int left = (int) m_position.x;
			int top = (int) m_position.y;
			Vector2 m_scrollPos = m_level.GetLevelPos();
			
			Rect rect = GetDisplayRect(); 
			int leftScreen = (int) (left - m_scrollPos.x + rect.x);
			int topScreen = (int) (top - m_scrollPos.y + rect.y);
			
			// The enemy activates when its rectangle overlaps the screen area from 0 to the
			// level's pixel screen width and height, even by one pixel.
			if(leftScreen + rect.width >= 0 && topScreen + rect.height >= 0 && leftScreen < m_level.m_pixelScreenWidth && topScreen < m_level.m_pixelScreenHeight)
			{
				Activate();
			}
		}
	}
	
	protected virtual void Activate()
	{
		m_active = true;
		// Lifts the enemy 8 px at the moment it activates.
		m_position.y -= 8;
		SetMoveState(CharacterMoveState.MOVE_WALK);
	}
		
	protected virtual void UpdateAcceleration(int delta)
	{
		switch (m_moveState)
		{
		case CharacterMoveState.MOVE_WALK:
			// Speed grows by rate × delta × 0.6, so a rate of 1 with a delta of 16 adds 9.6 per
			// update until it is clamped at the maximum.
			m_horizontalVelocity += m_accelerationRate * delta * 0.6f;
			if (m_horizontalVelocity > m_maxHorizontalVelocity)
			{
				m_horizontalVelocity = m_maxHorizontalVelocity;
				SetMoveState(CharacterMoveState.MOVE_RUN);
			}
			break;
			
		case CharacterMoveState.MOVE_TURN:
			// Speed stays at zero for the whole turn. AnimationEnd returns the enemy to walking.
			m_horizontalVelocity = 0f;
			break;
			
		case CharacterMoveState.MOVE_RUN:
			m_horizontalVelocity += m_accelerationRate * delta * 0.6f;
			if (m_horizontalVelocity > m_maxHorizontalVelocity)
			{
				m_horizontalVelocity = m_maxHorizontalVelocity;
				SetMoveState(CharacterMoveState.MOVE_RUN);
			}
			break;
			
		case CharacterMoveState.MOVE_SLOWDOWN:
			// Slowing down ignores m_accelerationRate and removes 0.6 per unit of delta until the
			// enemy stops.
			m_horizontalVelocity -= delta * 0.6f;
			if (m_horizontalVelocity <= 0f)
			{
				m_horizontalVelocity = 0f;
				SetMoveState(CharacterMoveState.MOVE_NONE);
			}
			break;
		}
	}

	public override int GetOtherFlags()
	{
		return m_enemyFlags;
	}

	protected virtual void Die(string anim)
	{
		// The inactive bit is the guard against dying twice. It is set at the end of this method.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			OnKilledByHero();
			
			m_dead = true;
			// Stop
			MoveStop();
			// Not colliding
			SetColliding(false);
			
			// An empty name skips every animation and sound, but the enemy is still stopped, made
			// non-colliding and set inactive.
			if (anim != string.Empty)
			{	
				// A falling enemy always dissolves, whatever animation was asked for.
				if((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
				{
					Managers.AudioPlayer.PlaySound("dissolve");
					
					// When the object has AnimSprite components, the first one is hidden and a
					// second one, if present, plays the death animation. Otherwise the Character
					// animation is used.
					if(GetComponent<AnimSprite>())
					{
						AnimSprite[] anims = GetComponents<AnimSprite>();
						
						AnimSprite temp = anims[0];
						temp.Hide(true);
						
						if(anims.Length > 1)
						{
							
							AnimSprite temp2 = anims[1];		
							temp2.PlayAnim("Dissolve");
						}
					}
					else
					{
						StartAnimation("Dissolve");
					}
				}
				else
				{					
					if(anim != "die_water")
					{
						StartAnimation(anim);
					}
					else
					{
						if(GetComponent<AnimSprite>())
						{
							AnimSprite[] anims = GetComponents<AnimSprite>();
							
							AnimSprite temp = anims[0];
							temp.Hide(true);
							
							if(anims.Length > 1)
							{							
								AnimSprite temp2 = anims[1];							
								temp2.PlayAnim("normal_l_die_water");
							}
						}
						else
						{
							StartAnimation("normal_l_die_water");
						}
					}
					
					// sound
					if (anim == "die_water")
					{
						Managers.AudioPlayer.PlaySound("water_fall");
					}
					else if (m_soundDie != string.Empty)
					{
						Managers.AudioPlayer.PlaySound(m_soundDie);
					}
				}
			}
			
			SetState(CharacterState.STATE_INACTIVE);
		}
	}
	
	public override void AnimationEnd()
	{
		// Only the end of a turn animation matters: it puts the enemy back into walking.
		switch (m_moveState)
		{
		case CharacterMoveState.MOVE_TURN:
			SetMoveState(CharacterMoveState.MOVE_WALK);
			break;
		}
	}
	
	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(specs, position, collisionId, cbox);

		// Landing on a water tile drowns the enemy through the same message path that other
		// objects use.
		if(specs == CollisionSpecs.COLLISION_BOTTOM_WALL && ((collisionId & m_waterCollisionId) == m_waterCollisionId))
		{
			SendMessage(1, 1);
		}
	}
	
	/// <summary>
	/// Only message 1 (kill) is handled. param 1 drowns, 5 kills only when the bullet bit is set, 4
	/// hides the enemy and dissolves it, and any other value, such as the 3 that Hero sends on a
	/// stomp, plays a death animation named for the opposite side: a left-facing enemy uses
	/// "die_right".
	/// </summary>
	public override void SendMessage(int message, int param)
	{
		switch (message)
		{
		case 1:
			switch (param)        // special message type
			{
			case 1:
				// Moves the enemy 32 px down before the water death animation starts.
				m_position.y += 32f;
				Die("die_water");
				break;
				
			case 5:
				if ((m_enemyFlags & ENEMY_FLAG_KILLABLE_BY_BULLET) == ENEMY_FLAG_KILLABLE_BY_BULLET)
				{
					Die(m_direction == CharacterDirection.DIR_LEFT ? "die_right" : "die_left");
				}
				break;
				
			case 4:
                SetVisible(false);
                Die("dissolve");
				break;
			default:
				Die(m_direction == CharacterDirection.DIR_LEFT ? "die_right" : "die_left");
				break;
			}
			break;
			
		default:
			break;
		}
	}
	
	/// <summary>
	/// Has three outcomes: an already dead enemy only replays the dissolve visual if it stays
	/// visible; kill==true dissolves it; otherwise it starts a bounce, unless a bounce is already
	/// running.
	/// </summary>
	public void Pop(bool kill)
	{
		if (m_dead)
		{
			if (m_deadVisible)
			{
				Managers.AudioPlayer.PlaySound("dissolve");
				// When NewAnim is false the AnimSprite components are used, in the same layout as
				// in Die.
				if(!NewAnim)
				{
					AnimSprite[] anims = GetComponents<AnimSprite>();
						
					AnimSprite temp = anims[0];
					temp.Hide(true);
					
					if(anims.Length > 1)
					{
						
						AnimSprite temp2 = anims[1];		
						temp2.PlayAnim("Dissolve");
					}
				}
				else
				{
					StartAnimation("Dissolve");
				}
			}
		}
		else if (kill)
		{
			// Assigned directly, before Die runs, so that Die takes its falling branch and
			// dissolves the enemy.
			m_state = CharacterState.STATE_FALLING;
			
			Die("dissolve");
			
			// Not colliding
			SetColliding(false);
		}
		else if (!m_popped)
		{
			// The animation name is read before the state changes and is started again afterwards.
			string anim = GetCurrentAnimationName();
			
			// Saved so that UpdatePop can restore the state and move state on landing.
			m_prePopState = m_state;
			m_prePopMoveState = m_moveState;
			
			SetState(CharacterState.STATE_INACTIVE);
			SetMoveState(CharacterMoveState.MOVE_NONE);
			
			StartAnimation(anim);
			
			m_currentPopJumpVelocity = m_startPopJumpVelocity;
			m_popStartHeight = m_position.y;
			m_popped = true;
		}
	}
	
	public void UpdatePop(int delta)
	{
		// Gravity is 33 per second with delta in ms: a delta of 16 adds 0.528 per update, so the
		// starting velocity of -12 reaches the peak after about 23 updates.
		m_currentPopJumpVelocity += 33f * delta * 0.001f;
		m_position.y += m_currentPopJumpVelocity;
		
		// The enemy is snapped back to its starting height and the bounce ends.
		if (m_position.y >= m_popStartHeight)
		{
			m_position.y = m_popStartHeight;
			m_popped = false;
			m_currentPopJumpVelocity = 0;
		
			// keep facing dir
			if (m_prePopMoveState == CharacterMoveState.MOVE_TURN)
			{
				m_prePopMoveState = CharacterMoveState.MOVE_WALK;
			}
			if (m_prePopMoveState == CharacterMoveState.MOVE_NONE)
			{
				m_prePopMoveState = CharacterMoveState.MOVE_WALK;
			}
			SetState(m_prePopState);
			SetMoveState(m_prePopMoveState);
		}
	}
	
	protected virtual void OnKilledByHero()
	{
		// Forwards the kill to a GianaGameObject component on the same object, if there is one.
		GianaGameObject component = gameObject.GetComponent<GianaGameObject>();
		if(component != null)
		{
			component.OnKilledByHero();
		}
	}
}
