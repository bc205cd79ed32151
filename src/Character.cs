/*
 * Runs per-frame platformer physics for a character on a pixel collision layer taken from
 * CollisionHandler. UpdateTimed applies the soda push, gravity, the horizontal step and the jump
 * velocity, then hands the rest of the frame to the base class. Pixel scans check each move.
 * CorrectHorizontalMovement, with SlopeMove, trims the horizontal step at walls and records
 * SideCollision. CheckCollisionsTop stops or slides an upward jump, and CheckGravity with
 * CheckGround chooses between landing, falling and dying below the level. SetState and
 * SetMoveState store a request and run UpdateStateChanges or UpdateMoveStateChanges, which start
 * the matching animations before committing it. Input methods such as MoveLeft, JumpStart and
 * JumpStop only set facing, state and velocities, and the next UpdateTimed applies them.
 */
using System;
using UnityEngine;

public class Character : LevelObject
{
	/// <summary>
	/// Writes the request into m_newState and commits it at once through UpdateStateChanges, so the
	/// landing and falling side effects there run on every change made this way.
	/// </summary>
	protected void SetState(CharacterState state)
	{
		m_newState = state;
		UpdateStateChanges();
	}
	
	/// <summary>
	/// Same pattern for movement: the request goes into m_newMoveState and UpdateMoveStateChanges
	/// starts any transition animation before committing it.
	/// </summary>
	protected void SetMoveState(CharacterMoveState state)
	{
		m_newMoveState = state;
		UpdateMoveStateChanges();
	}

	/// <summary>
	/// UpdateTimed advances START to LOOP while rising and FALL_START or FALL_START_OBSTACLE to
	/// FALL_LOOP while falling. It resets the phase to NONE whenever the ground flag is set.
	/// </summary>
	public enum CharacterJumpState
	{
		JUMP_NONE,
		JUMP_START,
		JUMP_LOOP,
		JUMP_FALL_START,
		JUMP_FALL_START_OBSTACLE,
		JUMP_FALL_LOOP
	}

	public enum CharacterMoveState
	{
		MOVE_NONE,
		MOVE_WALK,
		MOVE_RUN,
		MOVE_SLOWDOWN,
		MOVE_TURN
	}

    /// <summary>
    /// The values are single bits tested with masks. JumpStart, JumpStop and UpdateStateChanges
    /// compare with ==, which only matches when m_state holds exactly that one flag.
    /// </summary>
    public enum CharacterState 
	{ 
		STATE_GROUND = 0x01, 
		STATE_FALLING = 0x02, 
		STATE_JUMPING = 0x04, 
		STATE_INACTIVE = 0x08
	}

	// Direction the character is moving/turning to
	public CharacterDirection m_direction = CharacterDirection.DIR_RIGHT;
	
	// Maximum horizontal velo
	public float m_maxHorizontalVelocity = 360.0f;

	// Character can walk slopes
	public bool m_canWalkSlope = true;
	
	// Maximum falling velo
	protected float m_maxFallingVelocity = 900.0f;	
    
	// Gravity
	protected float m_gravity = 2000.0f;
    /// <summary>
    /// CheckGravity copies this into m_gravity on the first falling frame, so a fall uses 1400
    /// while a rise uses m_jumpGravity.
    /// </summary>
    protected float m_fallingGravity = 1400.0f;
	
	// Jump velocity
	protected float m_startJumpVelocity = 1140.0f;
	/// <summary>
	/// JumpStart copies this into m_gravity, so the upward phase slows at 2600 px/s² instead of the
	/// falling 1400.
	/// </summary>
	protected float m_jumpGravity = 2600.0f;
	
	// Abort jump velocity
	protected float m_abortJumpVelocity = 200.0f;
	
    /// <summary>
    /// This is the committed state. m_newState holds the last request, and UpdateStateChanges acts
    /// only when the two differ.
    /// </summary>
    public CharacterState m_state = CharacterState.STATE_GROUND;
	public CharacterState m_newState = CharacterState.STATE_GROUND;


    // Delta timing factor
    public float TIME_SCALE_FACTOR = 2 / 1000.0f;

	// Horizontal variables
	//
    public CharacterMoveState m_moveState;
	public CharacterMoveState m_newMoveState;

	/// <summary>
	/// Magnitude of horizontal speed in pixels per second. UpdateTimed takes the sign from
	/// m_direction, and wall hits reset it to 0.
	/// </summary>
	public float m_horizontalVelocity;

    // Offset of character when moving
    public int HorizontalMoveOffset = 2;

    // Precision of collision boxes for enemies
    public int CollisionPrecisionX = 1;
    /// <summary>
    /// Pixel step between probed columns (X) and rows (Y) in the collision scans. Larger values
    /// mean fewer GetCollision calls but coarser hits, and 0 would keep the scan loops from ever
    /// advancing.
    /// </summary>
    public int CollisionPrecisionY = 1;

	// Vertical Variables
	//
	public float m_currentFallingVelocity;
	/// <summary>
	/// Starting fall speed that CheckGravity uses when a fall begins without any downward jump
	/// velocity left over.
	/// </summary>
	protected float m_startFallingVelocity;
	/// <summary>
	/// Negative while rising. JumpStart sets it to -m_startJumpVelocity, and each jumping frame
	/// adds m_gravity*TIME_SCALE_FACTOR until it reaches zero or above.
	/// </summary>
	protected float m_currentJumpVelocity;
	
	public CharacterJumpState m_jumpState;

	/// <summary>
	/// CorrectHorizontalMovement sets or clears this on every call, and CheckCollisionsLeftRight
	/// reads it back, so it always describes the latest horizontal step.
	/// </summary>
	public bool SideCollision;

	/// <summary>
	/// Divisor for trimming the box's vertical band in CorrectHorizontalMovement. A 64-pixel-high
	/// box loses 64/8 = 8 rows at the top and 8 at the bottom.
	/// </summary>
	private readonly int IGNORE_TOP_BLOCK_COLLISION_ROWS = 8;
	private readonly int MAX_RUNNABLE_COLLISION_PIXELS = 32;
	/// <summary>
	/// Named limits for position correction; of the constants in this block, only
	/// IGNORE_TOP_BLOCK_COLLISION_ROWS, MAX_IGNORE_TOP_COLLISION_PIXELS, MAX_SLIDES and
	/// MIN_TILE_SIZE are read by this class.
	/// </summary>
	private readonly int MAX_CORRECT_POSITION_LIFT = 12;
	private readonly int FALL_CORRECT_POSITION_MARGIN = 8;
	// Max px that are ignored if colliding below a sprite and character is moving downwards
	private readonly int MAX_IGNORE_TOP_COLLISION_PIXELS = 8;
	/// <summary>
	/// Upper bound for m_slideLeftCounter and m_slideRightCounter in CheckCollisionsTop.
	/// </summary>
	private readonly int MAX_SLIDES = 2;
	/// <summary>
	/// Tile width used to spot tile-aligned x positions (posX % 32). Halved to 16, it gives the
	/// cell edges at which a head hit may slide.
	/// </summary>
	private readonly int MIN_TILE_SIZE = 32;

	/// <summary>
	/// While set, UpdateTimed still advances jump and fall phases but does not start their
	/// animations.
	/// </summary>
	protected bool m_isShooting;
	//
	// State Machines
	//
		

	protected int m_collisionLayerWidth;
	/// <summary>
	/// Collision layer size cached in Awake. Nearly every probe coordinate is clamped to 0..size-1
	/// with it.
	/// </summary>
	protected int m_collisionLayerHeight;
	/// <summary>
	/// Box edges in layer pixels, written by CorrectHorizontalMovement on each call and read by
	/// SlopeMove within that same call.
	/// </summary>
	public int RightBorder;
	public int LeftBorder;
	public int ButtomBorder;
	public int TopBorder;
	/// <summary>
	/// Collision value of the ground last found by CheckGround. JumpStart clears it to 0, so
	/// landing on any collidable pixel counts as a change and CheckGravity reports a bottom-wall
	/// collision.
	/// </summary>
	public int m_currentGroundCollisionId;
	/// <summary>
	/// Extra pixels beyond each box side probed by the Giana-type ledge check in CheckGround.
	/// </summary>
	public int m_groundCollisionBoxAdd;

	// Character is blocked by a wall
	public bool m_blocked;

	/// <summary>
	/// Once set, IsBelowLevel and IsBelowTheLevel return false and IsAlive returns false.
	/// </summary>
	protected bool m_dead;
	
	protected bool m_isFlyingEnemy;

	/// <summary>
	/// While true, UpdateTimed neither marks the character blocked nor zeroes its speed after a
	/// side collision.
	/// </summary>
	protected bool m_rebounding = true;
	//
	// Behaviour variables
	//
	
	// Collision variables
	protected int m_slideRightCounter;
	/// <summary>
	/// Count the slides made in CheckCollisionsTop on each side. A value of -1 fails the counter
	/// test there, so that side refuses further slides.
	/// </summary>
	protected int m_slideLeftCounter;
	/// <summary>
	/// Position at the last CheckCollisionsTop run that got past its early exit. The check is
	/// skipped while the rounded position stays the same.
	/// </summary>
	protected Vector2 m_lastCollisionLeftRightChecked;
	protected Vector2 m_lastCollisionTopChecked;
	/// <summary>
	/// Named collision rectangle; the methods here read m_collisionBox instead.
	/// </summary>
	protected Rect m_collisionRect;



	/// <summary>
	/// CheckGravity sends MESSAGE_DIE with PARAM_DIE_FALL through SendMessage when the character
	/// drops below the level.
	/// </summary>
	public enum MessageType
	{
		MESSAGE_NONE,
		MESSAGE_DIE
	};

	public enum MessageParam
	{
		PARAM_DIE_NONE,
		PARAM_DIE_WATER,
		PARAM_DIE_FIRE,
		PARAM_DIE_COLLISION,
		PARAM_DIE_FALL,
		PARAM_DIE_BULLET
	};

	public enum CharacterDirection
	{
		DIR_LEFT,
		DIR_RIGHT
	};

    /// <summary>
    /// Passed to CheckSpaceForEvasing to choose the slide direction. LEFT is used when the box's
    /// left corner hits, and it moves the box right; RIGHT does the opposite.
    /// </summary>
    public enum Side 
    {
        LEFT,RIGHT
    };
	//
	// Turn variables
	//
	
	public CharacterDirection m_lastDirection = CharacterDirection.DIR_RIGHT;

    //
    // Soda variables
    //
    protected Vector2 m_sodaPushForce;


    //Debug variables
    public float fallingDiff;
    /// <summary>
    /// Horizontal step of the last frame after wall correction. DeltafMoveDiff keeps the step as
    /// requested before correction.
    /// </summary>
    public float fMoveDiff = 10;
    public float DeltafMoveDiff = 10; //DELTA
    /// <summary>
    /// Flag with no reader in this class.
    /// </summary>
    public bool IsBubbleFlying = false;


	/// <summary>
	/// Caches the collision layer size used to clamp every probe coordinate, so
	/// CollisionHandler.Instance must already exist when Awake runs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_collisionLayerWidth = CollisionHandler.Instance.GetWidth();
		m_collisionLayerHeight = CollisionHandler.Instance.GetHeight();
	}

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Parses the specified character xml node.
	/// </summary>
	/// <param name="node">Node.</param>
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}
	
	/// <summary>
	/// Updates the timed.
	/// </summary>
	/// <param name="delta">Delta.</param>
	protected override void UpdateTimed(int delta)
	{
		// Saved before this frame's movement and before any input arriving later, so a changed
		// facing can be detected against it.
		m_lastDirection = m_direction;
		// Frame time in seconds, capped by MaxDeltatime so one long frame cannot move the
		// character arbitrarily far. At 60 fps it is about 0.0167, and every velocity below is
		// multiplied by it.
		TIME_SCALE_FACTOR = Mathf.Min(MaxDeltatime, Time.smoothDeltaTime);
		
		// Reset jump sequence
		if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
		{
			// Touching ground ends any jump sequence, so the next rise or fall starts its
			// animation phases from NONE.
			m_jumpState = CharacterJumpState.JUMP_NONE;
		}
		
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
            // The soda push is consumed each frame: it is read and then zeroed, so it affects only
            // this update unless it is set again.
            float tempSodaPushForce = m_sodaPushForce.x;
            m_sodaPushForce.x = 0;
            // The push is negated when facing left because the whole step is negated again later.
            // For push 100 facing left the step is -(h - 100)*dt = -h*dt + 100*dt, so the push
            // always acts toward +x. If SodaPushesIntoWall then reports a wall, the update returns
            // before gravity, movement and base.UpdateTimed.
            if (m_direction == CharacterDirection.DIR_LEFT) tempSodaPushForce = -tempSodaPushForce;

            float realHorizontalVelocity = m_horizontalVelocity + tempSodaPushForce;
			// check soda walkthrough walls and stop character
			if (SodaPushesIntoWall(tempSodaPushForce)) return;

			// Apply gravity
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING &&
			    m_currentFallingVelocity < m_maxFallingVelocity)
			{
				// Fall speed grows by gravity per frame, for example 1400*0.016 = 22.4 px/s after
				// a jump, and is capped at m_maxFallingVelocity (900).
				float gravityDelta = m_gravity*TIME_SCALE_FACTOR;
                m_currentFallingVelocity += gravityDelta;

				// limit the falling velocity
				m_currentFallingVelocity = Mathf.Min(m_currentFallingVelocity, m_maxFallingVelocity);
			}
			
			if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
				return;
				
			// Set jump state
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			{
				// Fraction of the top fall speed. Passing 0.2 (180 px/s) turns FALL_START into
				// FALL_LOOP; passing 0.7 (630 px/s) does the same from FALL_START_OBSTACLE.
				float diff = (float) m_currentFallingVelocity / (float) m_maxFallingVelocity;
				
				// Any rising or idle phase becomes FALL_START on the first falling frame it is
				// seen, so the fall animation starts once per fall.
				if (m_jumpState == CharacterJumpState.JUMP_LOOP ||
					m_jumpState == CharacterJumpState.JUMP_NONE ||
					m_jumpState == CharacterJumpState.JUMP_START)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_START;
                    if (!m_isShooting)
					    StartAnimation(m_direction == Character.CharacterDirection.DIR_LEFT ? "fall_start_left" : "fall_start_right");
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START && diff > 0.2f)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_LOOP;
                    if (!m_isShooting)
					    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_loop_left" : "fall_loop_right");
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START_OBSTACLE && diff > 0.7f)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_LOOP;
                    if (!m_isShooting)
					    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_loop_left" : "fall_loop_right");
				}
			}

            // No horizontal step is taken in MOVE_NONE, which UpdateStateChanges sets whenever a
            // fall begins.
            if (m_moveState != CharacterMoveState.MOVE_NONE)
            {
                // Step in pixels for this frame, for example 360*0.016 = 5.76, negated when facing
                // left. CorrectHorizontalMovement may shorten or reverse it at walls before it is
                // added to x.
                fMoveDiff = realHorizontalVelocity * TIME_SCALE_FACTOR;
                fMoveDiff = (m_direction == CharacterDirection.DIR_LEFT ? -fMoveDiff : fMoveDiff);
                DeltafMoveDiff = fMoveDiff;
                fMoveDiff = CorrectHorizontalMovement(fMoveDiff);
                m_position.x += fMoveDiff;
                
                // Check for block on left right
                if (CheckCollisionsLeftRight() && !m_rebounding &&
                    (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND &&
                    m_moveState != CharacterMoveState.MOVE_TURN)
                {
                    // The character is blocked only when on ground, not rebounding and not
                    // turning. CheckCollisionsLeftRight reads the SideCollision that
                    // CorrectHorizontalMovement has just set, so the two calls must stay in this
                    // order.
                    m_blocked = true;
                    m_horizontalVelocity = 0;
                }
			}
			
			// Check for jump gravity
			if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
			{
				// CheckCollisionsJump may stop the rise, setting the velocity from the gap, or
				// slide x. Animation phases advance only when it reports no head collision.
				if (!CheckCollisionsJump())
				{
					// Remaining share of the start speed: 1.0 at -1140. JUMP_START becomes
					// JUMP_LOOP once the speed rises above -684 (diff < 0.6).
					float diff = (-m_currentJumpVelocity)/(float) m_startJumpVelocity;
			
					// Tweak special 
					if (m_jumpState == CharacterJumpState.JUMP_NONE)
					{
						m_jumpState = CharacterJumpState.JUMP_START;
                        if (!m_isShooting)
						    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_start_left" : "jump_start_right");
					}
					else if (m_jumpState == CharacterJumpState.JUMP_START && diff < 0.6f)
					{
						m_jumpState = CharacterJumpState.JUMP_LOOP;
                        if (!m_isShooting)
						    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_loop_left" : "jump_loop_right");
					}
				}
					
				// Floor rounds toward minus infinity, so a rise of -18.24 px moves 19 px up. The
				// velocity then gains m_gravity*dt, which JumpStart set to m_jumpGravity.
				float deltaVelo = m_currentJumpVelocity*TIME_SCALE_FACTOR;
                m_position.y += Mathf.Floor(deltaVelo);
				float gravityDelta = m_gravity*TIME_SCALE_FACTOR;
				m_currentJumpVelocity += gravityDelta;
			}

			// Limit falling
			m_currentFallingVelocity = Mathf.Min(m_currentFallingVelocity, m_maxFallingVelocity);
			
			// Check gravity
			if ((m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING ||
				(m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING &&
			    m_currentJumpVelocity >= 0)
			{	
				// Ground checks run when not jumping, or once the jump velocity reaches zero or
				// above, so the rising part is never cut short by ground detection. CheckGravity
				// returns false only for a fall, and y then advances by the floored fall step.
				if (!CheckGravity())
				{
					if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
					{
						m_position.y += Mathf.Floor(m_currentFallingVelocity * TIME_SCALE_FACTOR);
					}
				}
			}

		}
		
		// Inactive characters reach this call as well; only the soda-wall return skips it.
		base.UpdateTimed(delta);
	}

	/// <summary>
	/// MoveLeft this instance.
	/// </summary>
	public virtual void MoveLeft()
	{
		// Only changes facing. Whether UpdateTimed moves the character still depends on the move
		// state.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			m_direction = CharacterDirection.DIR_LEFT;
		}
	}

	/// <summary>
	/// MoveRight this instance.
	/// </summary>
	public virtual void MoveRight()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			m_direction = CharacterDirection.DIR_RIGHT;
		}
	}

	/// <summary>
	/// Stops	movement.
	/// </summary>
	public virtual void MoveStop()
	{
		// Setting MOVE_NONE goes through SetMoveState, so UpdateMoveStateChanges sees the
		// transition; nothing happens while inactive.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			SetMoveState(CharacterMoveState.MOVE_NONE);
		}
	}

	/// <summary>
	/// Starts jumping.
	/// </summary>
	public virtual void JumpStart()
	{
		// Allowed unless inactive or m_state is exactly falling or jumping. It clears m_blocked
		// and the ground id, sets the upward speed to -1140 and switches gravity to m_jumpGravity.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE &&
		    m_state != CharacterState.STATE_FALLING && m_state != CharacterState.STATE_JUMPING)
		{
			m_blocked = false;
			// Disable ground phase through when jump starts
			m_currentGroundCollisionId = 0;
			
			SetState(CharacterState.STATE_JUMPING);
			m_jumpState = CharacterJumpState.JUMP_START;
			m_currentJumpVelocity = -m_startJumpVelocity;
			m_gravity = m_jumpGravity;
		}
	}

	/// <summary>
	/// Stops a jump.
	/// </summary>
	public virtual void JumpStop()
	{
		// Releasing jump caps the upward speed, so a short press gives a low jump. For example,
		// -900 becomes -200, while -100 or any downward speed stays as it is.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE &&
		    m_state == CharacterState.STATE_JUMPING)
		{
			// abort jump velocity
			m_currentJumpVelocity = Mathf.Max(m_currentJumpVelocity, -m_abortJumpVelocity);
		}
	}
	
	/// <summary>
	/// Updates the character state.
	/// </summary>
	protected virtual void UpdateMoveStateChanges()
	{
		// Starts an animation for only three transitions: walk or run to turn, turn to walk, and
		// standing to walk while exactly on ground. Every other transition just commits
		// m_newMoveState.
		if (m_moveState != m_newMoveState)
		{
			switch (m_moveState)
			{
			case CharacterMoveState.MOVE_WALK:
			case CharacterMoveState.MOVE_RUN:
				if (m_newMoveState == CharacterMoveState.MOVE_TURN)
				{
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "turn_left" : "turn_right");
				}
				break;
			case CharacterMoveState.MOVE_TURN:
				if (m_newMoveState == CharacterMoveState.MOVE_WALK)
				{
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
				}
				break;
			case CharacterMoveState.MOVE_NONE:
				if (m_newMoveState == CharacterMoveState.MOVE_WALK &&
				    m_state == CharacterState.STATE_GROUND)
				{
					StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
				}
				break;
			default:
				break;
			}

			m_moveState = m_newMoveState;
		}
	}

	/// <summary>
	/// Updates the state.
	/// </summary>
    protected virtual void UpdateStateChanges()
	{
		if (m_state != m_newState)
		{
			// On landing from a fall, m_state is briefly set to exactly ground. That lets the
			// MOVE_NONE to MOVE_WALK branch of UpdateMoveStateChanges pass its ground test and
			// start the walk animation. The value is restored before the state is committed below.
			if (m_state == CharacterState.STATE_FALLING &&
			    m_newState == CharacterState.STATE_GROUND)
			{
				m_state = CharacterState.STATE_GROUND;
				SetMoveState(CharacterMoveState.MOVE_WALK);
				m_state = CharacterState.STATE_FALLING;
			}
			
			// A fall calls MoveStop, which in this class sets MOVE_NONE, so UpdateTimed takes no
			// horizontal step while falling.
			if (m_newState == CharacterState.STATE_FALLING)
			{
				MoveStop();
			}

			m_state = m_newState;
		}
	}

	/// <summary>
	/// Checks the gravity.
	/// </summary>
	/// <returns>The gravity.</returns>
	protected virtual bool CheckGravity()
	{
		// check for platform drop and kill
		m_position.y = Mathf.Min(m_position.y, (float)m_collisionLayerHeight + GetDisplayRect().height);

		// below platform
		if (IsBelowTheLevel())
		{	
			// The y clamp above keeps the character from sinking past the layer height plus its
			// display height. Below the level, the die message is sent and the character becomes
			// inactive. Returning true stops UpdateTimed from applying a fall step.
			SendMessage((int)MessageType.MESSAGE_DIE, (int) MessageParam.PARAM_DIE_FALL);
			
			// set state
			SetState(CharacterState.STATE_INACTIVE);
			return true;
		}

		// below 0
		if (m_position.y >= 0)
		{
			// Remembered so that landing on a different collision value, including after JumpStart
			// cleared it to 0, raises a bottom-wall collision at y - 4. Ground is only checked
			// when y >= 0; above the layer top the character just falls.
			int oldGroundPhaseCollisionId = m_currentGroundCollisionId;

			// check ground
			if (CheckGround())
			{
				// Set to ground is done, in CheckGround
				SetState(CharacterState.STATE_GROUND);

				// Make a collision with the bottom wall, in this case call the
				// CheckGround already make the set
				if(oldGroundPhaseCollisionId != m_currentGroundCollisionId)
				{
					CollisionOccured(CollisionSpecs.COLLISION_BOTTOM_WALL,
					                 new Vector2(m_position.x, m_position.y - 4), 
					                 m_currentGroundCollisionId,
					                 CollisionBoxType.CBOX_CORE);
				}
				
				// do not check later on for falling
				return true;
			}
		}
		
		if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			// Runs only on the first falling frame. A descending jump keeps its speed (150 stays
			// 150); otherwise the fall starts at m_startFallingVelocity. Gravity switches to
			// m_fallingGravity either way.
			m_currentFallingVelocity = m_currentJumpVelocity > 0 ? m_currentJumpVelocity : m_startFallingVelocity;
			// Reset the gravity after a jump
			m_gravity = m_fallingGravity;
		}
		
		// Default falling
		SetState(CharacterState.STATE_FALLING);
			
		return false;
	}

	/// <summary>
	/// Check for platform end.
	/// </summary>
	/// <returns><c>true</c>, if platform end was checked, <c>false</c> otherwise.</returns>
	protected virtual bool CheckPlatformEnd()
	{
		// Probes one row below y at the leading edge of the box (the right edge when facing right,
		// the left edge otherwise), clamped into the layer. It returns true when that pixel lacks
		// the Collide flag.
		int curY = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int) (m_position.y + 1)));

        int curX = (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x);
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			curX += (int) m_collisionBox.width;
		}
		curX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, curX));

		// Check collision at x movement position
		bool collision = !CollisionHandler.Instance.HasCollisionFlag(curX, curY, CollisionType.Collide);

		return collision;
	}

	/// <summary>
	/// Checks the ground.
	/// </summary>
	/// <returns>The ground.</returns>
	protected virtual bool CheckGround()
	{	
		// Rows are scanned from y down to the box bottom plus one row plus this frame's fall
		// distance, so a fast fall cannot skip thin ground. For y 100, box.y + box.height = 0 and
		// fall 900*0.016 = 14.4, the rows run 100 to 114. Ranges outside the layer return false
		// and leave the ground id untouched.
		int tStart = (int)m_position.y;
        int tEnd = (int)(m_position.y + m_collisionBox.y + m_collisionBox.height + 1 + (m_currentFallingVelocity * TIME_SCALE_FACTOR));
		
		if (tStart >= m_collisionLayerHeight ||
		    tStart < 0)
		{
			return false;
		}
		
		if (tEnd >= m_collisionLayerHeight ||
		    tEnd < 0)
		{
			return false;
		}
		
		int leftBottom = 0;
        if (m_direction == CharacterDirection.DIR_LEFT)
        {
            // The box edge rounds toward the facing side (floor for left, ceil for right),
            // matching the rounding used in CheckCollisionsTop.
            leftBottom = (int)(Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x));
        }
        else
        {
            leftBottom = (int)(Mathf.Max(0, Mathf.Ceil(m_position.x) + m_collisionBox.x));
        }

		int rightBottom = (int)(Mathf.Min(m_collisionLayerWidth - 1, leftBottom + m_collisionBox.width));
        // Center column of the box. The two loops scan outward from it to each edge, each column
        // top row first.
        int thrirdCollisionPoint = (int)(Mathf.Min(m_collisionLayerWidth - 1, (int)(leftBottom + m_collisionBox.width / 2f)));
		
		bool collisionDetected = false;
		
		CollisionHandler collisionHandler = CollisionHandler.Instance;
		for (int curX = thrirdCollisionPoint; curX > leftBottom; curX -= CollisionPrecisionX)
		{
			for (int curY = tStart; curY < tEnd; curY += CollisionPrecisionY)
			{
				int currentCollision = collisionHandler.GetCollision(curX, curY);

				if ((currentCollision & (int) CollisionType.Collide) == (int) CollisionType.Collide)
				{
					// Adjust the position along the ground, only set it when
					// we were not in a state of ground after we just finished checking a no collision scenario
					if (!collisionDetected && m_state != CharacterState.STATE_GROUND)
					{
						// Only the first hit snaps y, and only when not already on ground, so a
						// standing character is not pulled down onto a lower colliding row.
						m_position.y = curY;
					}
					
					// A solid (non-Through) pixel always takes over the ground id. A pass-through
					// pixel sets it only when it is the first hit, so solid ground wins wherever
					// both lie under the box.
					if ((currentCollision & (int) CollisionType.Through) != (int) CollisionType.Through)
					{
						m_currentGroundCollisionId = currentCollision;
					}
					else if (!collisionDetected)
					{
						m_currentGroundCollisionId = currentCollision;
					}
					
					collisionDetected = true;
				}
			}
		}
		
		// Mirror scan to the right. collisionDetected carries over from the left scan, so an
		// earlier snap of y is kept.
		for (int curX = thrirdCollisionPoint; curX < rightBottom; curX += CollisionPrecisionX)
		{
			for (int curY = tStart; curY < tEnd; curY += CollisionPrecisionY)
			{
				int currentCollision = collisionHandler.GetCollision(curX, curY);
				
				if ((currentCollision & (int) CollisionType.Collide) == (int) CollisionType.Collide)
				{
					// Adjust the position along the ground, only set it when
					// we were not in a state of ground after we just finished checking a no collision scenario
					if (!collisionDetected && m_state != CharacterState.STATE_GROUND)
					{
						m_position.y = curY;
					}
					
					if ((currentCollision & (int) CollisionType.Through) != (int) CollisionType.Through)
					{
						m_currentGroundCollisionId = currentCollision;
					}
					else if (!collisionDetected)
					{
						m_currentGroundCollisionId = currentCollision;
					}
					collisionDetected = true;
				}
			}
		}
		
		// Hack for Giana
		if (this.GetType().Equals(typeof(Giana)))
		{
			// For the Giana type only: with no ground found, it probes one column
			// m_groundCollisionBoxAdd pixels beyond each box edge. A Collide pixel with a Free
			// pixel directly above it is taken as a surface, and y snaps onto it. Returning here
			// keeps the previous ground id.
			if (!collisionDetected && tStart > 0)
			{
	            if (m_direction == CharacterDirection.DIR_LEFT)
	            {
	                leftBottom = (int)(Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x));
	            }
	            else
	            {
	                leftBottom = (int)(Mathf.Max(0, Mathf.Ceil(m_position.x) + m_collisionBox.x));
	            }

				rightBottom = (int)(Mathf.Min(m_collisionLayerWidth - 1, leftBottom + m_collisionBox.width));

				for (int curY = tStart - 1; curY < tEnd; curY++)
				{
					if ((collisionHandler.GetCollision(leftBottom - m_groundCollisionBoxAdd, curY) & (int) CollisionType.Collide) == (int) CollisionType.Collide &&
					    collisionHandler.GetCollision(leftBottom - m_groundCollisionBoxAdd, curY - 1) == (int) CollisionType.Free)
					{
						m_position.y = curY;
						return true;
					}
				}
				
				for (int curY = tStart - 1; curY < tEnd; curY++)
				{
					if ((collisionHandler.GetCollision(rightBottom + m_groundCollisionBoxAdd, curY) & (int) CollisionType.Collide) == (int) CollisionType.Collide &&
					    collisionHandler.GetCollision(rightBottom + m_groundCollisionBoxAdd, curY - 1) == (int) CollisionType.Free)
					{
						m_position.y = curY;
						return true;
					}
				}
			}

			if (!collisionDetected)
			{
				// With no ground under the Giana type, the id is cleared so that the next landing
				// counts as a change in CheckGravity.
				m_currentGroundCollisionId = 0;
			}
		}


		return collisionDetected;
	}

	/// <summary>
	/// Check for collisions left right.
	/// </summary>
	/// <returns><c>true</c>, if collisions left right was checked, <c>false</c> otherwise.</returns>
	protected virtual bool CheckCollisionsLeftRight()
	{
		// Returns the flag from the last CorrectHorizontalMovement call rather than scanning
		// anything itself.
		return this.SideCollision;
	}

	/// <summary>
	/// Checks for collisions on top.
	/// </summary>
	/// <returns><c>true</c>, if collisions top was checked, <c>false</c> otherwise.</returns>
	/// <param name="pMoveVelocity">P move velocity.</param>
	protected virtual bool CheckCollisionsTop(ref float pMoveVelocity)
	{	
        // Rounds the position as CheckGround does and skips the whole check when neither rounded
        // coordinate changed since the last full run. A skipped call reports no collision.
        int posY = (int)m_position.y;
        int lastPosY = (int)m_lastCollisionTopChecked.y;
		int posX = 0;
		int lastPosX = 0;

        if (m_direction == CharacterDirection.DIR_LEFT)
        {
            posX = (int)Mathf.Floor(m_position.x);
            lastPosX = (int)Mathf.Floor(m_lastCollisionTopChecked.x);
        }
        else
        {
            posX = (int)Mathf.Ceil(m_position.x);
            lastPosX = (int)Mathf.Ceil(m_lastCollisionTopChecked.x);
        }
        if (posX == lastPosX && posY == lastPosY)
        {
            return false;
        }
        else
        {
            m_lastCollisionTopChecked = m_position;
        }
		
		int tEnd;
		int tStart;
		
		CollisionHandler collisionHandler = CollisionHandler.Instance;

		// Only an upward move (negative velocity) is checked; other calls return false after
		// updating the cache.
		if (pMoveVelocity < 0)
		{
            // Row probed for corner slides: MAX_IGNORE_TOP_COLLISION_PIXELS (8) below the box top,
            // clamped into the layer.
            int height = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + MAX_IGNORE_TOP_COLLISION_PIXELS)));
			int slideDiff = 0;
			

            if (height > 0)
			{			
				// When posX is a multiple of the 32-pixel tile, both corner bands are empty and no
				// slide is tried. Otherwise 8 pixels at each side of the box are probed.
				int paddingTop = posX % MIN_TILE_SIZE == 0 ? 0 : MAX_IGNORE_TOP_COLLISION_PIXELS;
                int startX = (int)Mathf.Min (m_collisionLayerWidth - 1, Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x));
                int endX = (int)Mathf.Min (m_collisionLayerWidth - 1, Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x + paddingTop));
				
				int rightmostCollisionX = -1;
				int collisionCount = 0;
				bool freeIntersect = false;
				
				for (int x = startX; x < endX; x += CollisionPrecisionX)
				{
					if (collisionHandler.HasCollisionFlag(x, height, CollisionType.Collide))
					{
						if (x > rightmostCollisionX)
						{
							rightmostCollisionX = x;
						}
						collisionCount++;
					}
					else
					{
						// There is free space in the collision area
						freeIntersect = true;
					}
				}
				
				int slideFactor = MIN_TILE_SIZE / 2;
				// A partial hit in the left band whose rightmost colliding pixel ends a 16-pixel
				// cell means only the left corner clips a block edge. For example, hits at 44..47
				// give 47 % 16 = 15 and collisionCount 4. The character then slides right by the
				// distance CheckSpaceForEvasing finds.
				if (freeIntersect && collisionCount > 0 && rightmostCollisionX % slideFactor == slideFactor - 1)
				{
					if (m_slideLeftCounter != -1 && m_slideLeftCounter < MAX_SLIDES && rightmostCollisionX != -1)
					{
						m_slideLeftCounter++;
						
						int slideCount = CheckSpaceForEvasing(collisionCount, Side.LEFT);
						
						// no evasing possible, block to top
						if (slideCount == -1)
						{
							// No free column within reach: report a top-wall hit, zero the upward
							// speed, floor y and run CheckGravity so the fall starts at once.
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL,
							                 new Vector2(rightmostCollisionX, height),
							                 collisionHandler.GetCollision(rightmostCollisionX, height),
							                 CollisionBoxType.CBOX_CORE);

							pMoveVelocity = 0;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						
						slideDiff += slideCount;

						m_position.x = Mathf.Floor(m_position.x) + slideCount;
					} 
					else
					{
						// After MAX_SLIDES (2) slides on this side, the counter becomes -1 and
						// later calls fail the test above.
						m_slideLeftCounter = -1;
					}
				}
				
                int leftmostX = m_collisionLayerWidth;
                collisionCount = 0;
				
                startX = (int)Mathf.Min (m_collisionLayerWidth - 1, Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - paddingTop));
                endX = (int)Mathf.Min (m_collisionLayerWidth - 1, Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1)); 
				freeIntersect = false;
                for (int x = endX; x >= startX; x -= CollisionPrecisionX)
				{
					if (collisionHandler.HasCollisionFlag(x, height, CollisionType.Collide))
					{					
						if (x < leftmostX)
						{
							leftmostX = x;					
						}
						collisionCount++;
					} 
					else
					{
						// There is free space in the collision area
						freeIntersect = true;
					}
				}

				// Mirror case for the right band: the leftmost hit must start a 16-pixel cell (x %
				// 16 == 0), and the slide moves the character left.
				if (freeIntersect && collisionCount > 0 && leftmostX % slideFactor == 0)
				{				
					if (m_slideRightCounter != -1 && m_slideRightCounter < MAX_SLIDES && leftmostX != m_collisionLayerWidth)
					{
						m_slideRightCounter++;

						int slideCount = CheckSpaceForEvasing(collisionCount, Side.RIGHT);
						
						// no evasing possible, block to top
						if (slideCount == -1)
						{
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL,
							                 new Vector2(leftmostX, height),
							                 collisionHandler.GetCollision(leftmostX, height),
							                 CollisionBoxType.CBOX_CORE);
							
							pMoveVelocity = 0;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						
						slideDiff -= slideCount;
						m_position.x = Mathf.Floor(m_position.x) - slideCount;
					} 
					else
					{
						m_slideRightCounter = -1;
					}
				}
				
				
				// Head scan across the whole box widened by one pixel on each side (endX is the
				// left bound and startX the right). It covers rows from height pixels above y
				// upward by this frame's rise, which here uses Time.smoothDeltaTime rather than
				// the capped TIME_SCALE_FACTOR.
				endX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int) Mathf.Floor(m_position.x + m_collisionBox.x - 1)));
				startX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int) Mathf.Ceil(m_position.x + m_collisionBox.x + m_collisionBox.width + 1)));
				
				tStart = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int) Mathf.Ceil(m_position.y - m_collisionBox.height)));
				tEnd = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int) Mathf.Ceil(m_position.y - m_collisionBox.height - 1 + (pMoveVelocity * Time.smoothDeltaTime))));
				
				for (int curX = endX; curX < startX; curX += CollisionPrecisionX)
				{
					for (int curY = tStart; curY > tEnd; curY -= CollisionPrecisionY)
					{
						CollisionType currentCollision = (CollisionType) collisionHandler.GetCollision(curX, curY);
						
						// Invsible pixels stop the head as well as Collide ones, although no other
						// check in this class tests that flag.
						if ((currentCollision & CollisionType.Collide) == CollisionType.Collide || 
						    (currentCollision & CollisionType.Invsible) == CollisionType.Invsible)
						{	
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL,
							                 new Vector2(curX, curY),
							                 (int) currentCollision,
							                 CollisionBoxType.CBOX_CORE);
							
							// y moves up by the gap tStart - curY, and the velocity is set from
							// that gap. For example, tStart 60 and a hit at 57 give a 3-pixel move
							// and -3/0.016 = -187.5 px/s. CheckGravity then runs before returning.
							m_position.y -= (tStart - curY);
							pMoveVelocity = -((tStart - curY) / TIME_SCALE_FACTOR);
							
							CheckGravity();
							
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Checks for collisions on jump.
	/// </summary>
	/// <returns><c>true</c>, if collisions jump was checked, <c>false</c> otherwise.</returns>
	protected virtual bool CheckCollisionsJump()
	{
		// Passes the jump velocity by reference, so a head hit or a refused slide changes the
		// speed UpdateTimed uses later in the same frame.
		return CheckCollisionsTop(ref m_currentJumpVelocity);
	}

	/// <summary>
	/// Gets the state.
	/// </summary>
	/// <returns>The state.</returns>
	public CharacterState GetState()
	{
		return m_state;
	}

	/// <summary>
	/// Gets the state of the movement
	/// </summary>
	/// <returns>The move state</returns>
	public CharacterMoveState GetMoveState()
	{
		return m_moveState;
	}

	/// <summary>
	/// Collision handling for characters
	/// </summary>
	/// <param name="specs">Specs.</param>
	/// <param name="position">Position.</param>
	/// <param name="collisionId">Collision identifier.</param>
	/// <param name="cbox">Collision box.</param>
	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(specs, position, collisionId, cbox);
	}

	/// <summary>
	/// Sets the direction.
	/// </summary>
	/// <param name="direction">Direction.</param>
	protected virtual void SetDirection(CharacterDirection direction)
	{
		m_direction = direction;
	}

	/// <summary>
	/// Determines whether this instance is below the  visible level.
	/// </summary>
	/// <returns><c>true</c> if this instance is below the visible level; otherwise, <c>false</c>.</returns>
	public bool IsBelowLevel()
	{
		// Unlike IsBelowTheLevel, this also requires not being on ground and leaves box.y out of
		// the threshold.
		return ((m_state & CharacterState.STATE_GROUND) != CharacterState.STATE_GROUND &&
			    !m_dead &&
				m_position.y >= m_collisionLayerHeight + m_collisionBox.height);
	}

	/// <summary>
	/// Determines whether this instance is below the level.
	/// </summary>
	/// <returns><c>true</c> if this instance is below the level; otherwise, <c>false</c>.</returns>
    public bool IsBelowTheLevel()
    {
        // Threshold CheckGravity uses for a fall death. For example, layer height 480, box height
        // 64 and box.y -64 give y >= 480.
        return (!m_dead && m_position.y >= m_collisionLayerHeight + m_collisionBox.height + m_collisionBox.y);
    }


	/// <summary>
	/// Corrects the movement.
	/// </summary>
	/// <param name="HorizontalVelo">Horizontal velo.</param>
	/// <returns>The horizontal movement.</returns>
    public float CorrectHorizontalMovement(float HorizontalVelo)
	{
		// Incorrect position, x too far left
        if (m_position.x < m_collisionBox.width)
		{
			// Left of the allowed range (x < box width), it reports a left wall and returns the
			// distance back into range. For example, x 20 and width 32 give +12, which UpdateTimed
			// adds to x.
			CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL,
			                 new Vector2(0, 0), 
			                 1,
			                 CollisionBoxType.CBOX_CORE);
			
			SideCollision = true;
            return (m_collisionBox.width - m_position.x);
		}
		
		// Incorrect position, x too far right
        if (m_position.x > m_collisionLayerWidth - m_collisionBox.width)
		{
			// Past the right range, it reports a right wall and returns a 1-pixel step left,
			// whatever move was requested.
			CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL,
			                 new Vector2(0, 0),
			                 1,
			                 CollisionBoxType.CBOX_CORE);
			
			SideCollision = true;
            return -1; 
		}

        // SlopeMove runs before the wall scan and may change y, so the vertical band below is
        // computed after it.
        RightBorder = (int)(m_position.x + m_collisionBox.x + m_collisionBox.width);
        LeftBorder = (int)(m_position.x + m_collisionBox.x);
        SlopeMove(HorizontalVelo);
		
		
		// Vertical band of the box, clamped into the layer and then trimmed by height/8 at both
		// ends, so ground under the feet and ceiling over the head are not read as walls. A height
		// of 64 trims 8 rows each.
		ButtomBorder = Mathf.Max(0, Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)Mathf.Ceil(m_position.y) + (int)m_collisionBox.y + (int)m_collisionBox.height)));
		TopBorder = Mathf.Max(0, Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)Mathf.Ceil(m_position.y) + (int)m_collisionBox.y)));
		ButtomBorder -= (int)(m_collisionBox.height/IGNORE_TOP_BLOCK_COLLISION_ROWS); //Ignores ground/top collider, to avoid coll with another ground under ground
		TopBorder += (int)(m_collisionBox.height / IGNORE_TOP_BLOCK_COLLISION_ROWS); //Ignores ground/top collider, to avoid coll with another top
        RightBorder = (int)(m_position.x + m_collisionBox.x + m_collisionBox.width);
        LeftBorder = (int)(m_position.x + m_collisionBox.x);

        int toVeloCheckPart = 1;
        int startVeloCheckPart = 1;

        CollisionHandler collisionHandler = CollisionHandler.Instance;

        if (m_direction == CharacterDirection.DIR_RIGHT)
        {
            // Facing right, the scan covers columns from just inside the left border through the
            // right border plus the move and HorizontalMoveOffset, top row first in each column.
            toVeloCheckPart = Mathf.Min(m_collisionLayerWidth -1, (int)(RightBorder + HorizontalVelo));
            startVeloCheckPart = Mathf.Min(m_collisionLayerWidth - 1, LeftBorder);

            for (int x = startVeloCheckPart + 1; x <= toVeloCheckPart + HorizontalMoveOffset; x += CollisionPrecisionX)
            {
                for (int y = TopBorder; y < ButtomBorder; y += CollisionPrecisionY)
                {
                    CollisionType currentCollision = (CollisionType)collisionHandler.GetCollision(x, y);

                    // Means character hits a wall
                    if ((currentCollision & CollisionType.Collide) == CollisionType.Collide)
                    {
                        // A slope pixel ends this column's row scan, so slopes are handled by
                        // SlopeMove rather than treated as walls.
                        if ((currentCollision & CollisionType.Slope) != CollisionType.Slope)
                        {
                            // A wall beyond x returns a step that leaves the right border
                            // HorizontalMoveOffset pixels short of it. For example, RightBorder
                            // 100, a wall at 103 and offset 2 give -(100 - 103 + 2) = 1. A hit at
                            // or before x returns -(x - LeftBorder - HorizontalMoveOffset) with
                            // SideCollision cleared.
                            if (x > m_position.x)
                            {
                                CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL,
                                                 new Vector2(0, 0),
                                                 1,
                                                 CollisionBoxType.CBOX_CORE);

                                m_horizontalVelocity = 0;
                                SideCollision = true;
                                return -(RightBorder - x + HorizontalMoveOffset);
                            }
                            else
                            {
                                SideCollision = false;
                                return -(x - LeftBorder - HorizontalMoveOffset);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // Facing left, the negative move is added to LeftBorder, so the scan runs from just
            // inside the right border down past the left border by the move plus the offset.
            toVeloCheckPart = Mathf.Min(m_collisionLayerWidth -1, (int)(LeftBorder + HorizontalVelo));
            startVeloCheckPart = Mathf.Min(m_collisionLayerWidth - 1, RightBorder);

            for (int x = startVeloCheckPart - 1; x >= toVeloCheckPart - HorizontalMoveOffset; x -= CollisionPrecisionX)
            {
                for (int y = TopBorder; y < ButtomBorder; y += CollisionPrecisionY)
                {
                    CollisionType currentCollision = (CollisionType)collisionHandler.GetCollision(x, y);

                    // Means character hits a wall
                    if ((currentCollision & CollisionType.Collide) == CollisionType.Collide)
                    {
                        if ((currentCollision & CollisionType.Slope) != CollisionType.Slope)
                        {
                            // Mirror of the right case. For example, LeftBorder 50, a wall at 47
                            // and offset 2 give -(50 - 47 - 2) = -1.
                            if (x < m_position.x)
                            {
                                CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL,
                                                 new Vector2(0, 0), 
                                                 1, 
                                                 CollisionBoxType.CBOX_CORE);
    
                                m_horizontalVelocity = 0;
                                SideCollision = true;
                                return -(LeftBorder - x - HorizontalMoveOffset);
                            }
                            else
                            {
                                SideCollision = false;
                                return -(x - RightBorder + HorizontalMoveOffset);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }		
        }
		// No wall in the path: SideCollision is cleared and the requested step is returned
		// unchanged.
		SideCollision = false;
        return HorizontalVelo;
	}

    /// <summary>
    /// Slopes the move
    /// </summary>
    /// <param name="HorizontalVelo">Horizontal velo</param>
	private float SlopeMove(float HorizontalVelo)
	{
        CollisionHandler collisionHandler = CollisionHandler.Instance;
		// 999999 marks that no slope pixel was found in the scan.
		int newHeight = 999999;
        int nextXPos = 0;
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
            // Column probed: the leading border plus the step, less half the box width. For
            // example, RightBorder 100, width 32 and step 5 give 100 + (int)(5 - 16) = 89.
            nextXPos = RightBorder + (int)(HorizontalVelo - (m_collisionBox.width / 2));
		}
		else
		{	
            nextXPos = LeftBorder + (int)(HorizontalVelo + (m_collisionBox.width / 2));
		}
		
		// For normal slopes, when calculatin gonly with x movement
		if (m_canWalkSlope)
		{
			// Slopes are followed only on ground with positive m_horizontalVelocity. Rows y-32 to
			// y+31 are scanned, and the smallest y with the Slope flag becomes the new y.
			if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_horizontalVelocity > 0)
			{
                for (int newY = ((int)m_position.y - 32); newY < ((int)m_position.y + 32); newY++)
				{
                    CollisionType collisionType = (CollisionType)collisionHandler.GetCollision(nextXPos, newY);

					// Define the new newptr.Y of the player on this slope
					if ((collisionType & CollisionType.Slope) == CollisionType.Slope && newY < newHeight)
					{
						newHeight = newY;
					}
				}
				
				// Hack, set pos 
				if (newHeight != 999999)
				{
					m_position.y = newHeight;
					return newHeight;
				}
			}
		}
		else
		{
			// Stop check
            nextXPos = (int)(Mathf.Ceil(m_position.x));
            // Without slope walking, the column half a box width ahead of ceil(x) is probed
            // between ceil(y)-1 and ceil(y)+box.y. A Collide+Slope pixel there raises a wall
            // collision for the facing side, and the method returns 0.
            nextXPos += (int)(m_direction == CharacterDirection.DIR_RIGHT ? m_collisionBox.width / 2f : -m_collisionBox.width / 2f);
            nextXPos = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, nextXPos));

			int tStart = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, ((int) Mathf.Ceil(m_position.y) - 1)));
			int tEnd = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, ((int) Mathf.Ceil(m_position.y) + (int) m_collisionBox.y)));
			
			for (int curY = tStart; curY >= tEnd; curY -= CollisionPrecisionY)
			{
				// if pixel is on the downwards slope
                if ((collisionHandler.GetCollision(nextXPos, curY) & (int) CollisionType.Collide) == (int) CollisionType.Collide &&
                    (collisionHandler.GetCollision(nextXPos, curY) & (int) CollisionType.Slope) == (int) CollisionType.Slope)
				{
					CollisionOccured(m_direction == CharacterDirection.DIR_LEFT ? CollisionSpecs.COLLISION_LEFT_WALL : CollisionSpecs.COLLISION_RIGHT_WALL,
					                 new Vector2(0, 0), 
					                 1,
					                 CollisionBoxType.CBOX_CORE);
				return 0;
				}
			}
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Checks the space for evasing.
	/// </summary>
	/// <returns>The space for evasing.</returns>
	/// <param name="count">Count.</param>
	/// <param name="side">Side.</param>
	private int CheckSpaceForEvasing(int count, Character.Side side)
	{
        // Shifts the box by count pixels (right for LEFT, left for RIGHT), then steps back one
        // pixel at a time toward the current x. For each candidate it checks the edge column
        // nearest the blocked side over all box rows. It returns the shift at the first fully free
        // column, so count 4 with a free column at i = 1 gives 3. -1 means none of the count + 1
        // candidates was free.
        int curX = (int)Mathf.Floor(m_position.x + (side == Character.Side.LEFT ? count : -count));

        int tStart = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, ((int)Mathf.Floor(m_position.y) + (int)m_collisionBox.y + (int)m_collisionBox.height)));
        int tEnd = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, ((int)Mathf.Floor(m_position.y) + (int)m_collisionBox.y)));
		
		for (int i = 0; i <= count; i++)
		{
            int checkXPos = (side == Character.Side.LEFT ? (int)(curX - i + m_collisionBox.x + m_collisionBox.width) : (int)(curX + i + m_collisionBox.x));
			checkXPos = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, checkXPos));

			bool intersect = true;
			
			for (int curY = tEnd; curY < tStart; curY++)
			{
				if (CollisionHandler.Instance.HasCollisionFlag(checkXPos, curY, CollisionType.Collide))
				{
					intersect = false;
					break;
				}
			}

			// Space found
			if (intersect)
			{
				return count - i;
			}
		}

		return -1;
	}

	public override int GetOtherFlags ()
	{
		return base.GetOtherFlags ();
	}

	/// <summary>
	/// Ons the bullet hit.
	/// </summary>
	public virtual void BulletHit()
	{
	}

	/// <summary>
	/// Determines whether this instance is jumping.
	/// </summary>
	/// <returns><c>true</c> if this instance is jumping; otherwise, <c>false</c>.</returns>
	public bool IsJumping()
	{
		return (m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING;
	}

	/// <summary>
	/// Determines whether this instance is falling.
	/// </summary>
	/// <returns><c>true</c> if this instance is falling; otherwise, <c>false</c>.</returns>
	public bool IsFalling()
	{
		return (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING;
	}

	/// <returns>The m horizontal velocity.</returns>
	public float GetHorizontalVelocity()
	{
		return m_horizontalVelocity;
	}
	
	/// <summary>
	/// Gets the direction.
	/// </summary>
	/// <returns>The direction.</returns>
	public CharacterDirection GetDirection()
	{
		return m_direction;
	}

	/// <summary>
	/// Determines whether this instance is alive.
	/// </summary>
	/// <returns><c>true</c> if this instance is alive; otherwise, <c>false</c>.</returns>
	public bool IsAlive()
	{
		return !m_dead;
	}


    //This check is for sodal pushing. The character can get pushed into walls. 
    //This check calculates the characters position, tests the four corners of the character and than decides there is a collision or not.
    protected bool SodaPushesIntoWall(float sodaVelocityModifier)
    {
        // Checks only when a push is present. It probes the four box corners inset by one pixel,
        // starting at lower-left, and counts a hit only where a pixel has both the Collide and
        // Normal flags; pixels lacking Normal never stop the push.
        if(sodaVelocityModifier != 0)
        {
            CollisionHandler collisionHandler = CollisionHandler.Instance;

            int curX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)((Mathf.Floor(m_position.x) + m_collisionBox.x + 1))));
            int curY = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)((Mathf.Ceil(m_position.y) + (int)m_collisionBox.y + (int)m_collisionBox.height - 1))));

            if (collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Collide) && collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Normal))
            {   return true;   //lower-left.
            }

            // Moves from the left inset column to the right one (width - 2 pixels). The later
            // steps move up by height - 2 and back left by the same width.
            curX += (int)(m_collisionBox.width - 2);
            if (collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Collide) && collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Normal))
            {   return true;   //lower-right.
            }

            curY -= (int)(m_collisionBox.height - 2);
            if (collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Collide) && collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Normal))
            {   return true;   //upper-right.
            }

            curX -= (int)(m_collisionBox.width - 2);
            if (collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Collide) && collisionHandler.HasCollisionFlag(curX, curY, CollisionType.Normal))
            {   return true;   //upper-left.
            }
        }
        return false;
    }


}
