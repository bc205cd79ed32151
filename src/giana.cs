/*
 * Extends Hero with the player character's own rules: jumping with a short grace window after
 * leaving the ground, the bubble gum and soda jet gadgets, the punk and normal forms with their
 * transitions, shooting, and the different deaths. UpdateTimed runs once per tick with a
 * millisecond delta and drives death timing, the soda jet's lifetime and bubble flight physics
 * around the base update. Input calls such as JumpStart, MoveLeft and Shoot change state fields
 * that the next tick reads. AnimationEnd is the second driver: gadget start-up and shutdown, the
 * bubble break, the form transitions and the water death each move to their next phase only when
 * their clip finishes. The overridden collision handlers break the bubble, trigger blocks under
 * her feet or start a death, and SetAnimations maps the logical clip keys to punk or normal clip
 * names, so it has to run again whenever m_punk changes.
 */
using UnityEngine;

//------------------------------------------------------------------------------
// State of the character
//------------------------------------------------------------------------------
public class Giana : Hero
{
    //------------------------------------------------------------------------------
    // Consts
    //------------------------------------------------------------------------------
    private const float BUBBLE_ENDURANCE = 0.65f;
    /// <summary>
    /// Upward bubble speed is clamped at -BUBBLE_MAX_SPEED while jump is held, and downward
    /// floating at half of it (112.5). At a 20 ms tick she therefore moves at most 4.5 units up or
    /// 2.25 units down.
    /// </summary>
    private const float BUBBLE_MAX_SPEED = 225.0f;

    //----------------------------------------------------------------------------

    public AudioClip m_audioJump;

    //------------------------------------------------------------------------------
    // m_currentDeathJumpVelocity
    //------------------------------------------------------------------------------
    private float m_currentDeathJumpVelocity;
    /// <summary>
    /// Copied into m_currentDeathJumpVelocity when a normal death starts. Because y grows downward
    /// in this class, the negative start makes her hop up first. UpdateTimed adds 0.015 per ms, so
    /// with 20 ms ticks it gains 0.3 per tick and switches from rising to falling after 20 ticks.
    /// </summary>
    private float m_startDeathJumpVelocity = -6.0f;

    //------------------------------------------------------------------------------
    // dead param
    //------------------------------------------------------------------------------
    private int m_deathParam;

    //------------------------------------------------------------------------------
    // m_punk initial status         
    //------------------------------------------------------------------------------
    private bool m_punk;

    //------------------------------------------------------------------------------
    // Properties
    //------------------------------------------------------------------------------
   
    // Giana states for the transitions
    private GianaState m_gianaState;
    // soda states
    private SodaState m_sodaState;
    // bubble states
    public BubbleState m_bubbleState;
    // on elevator
    private bool m_onElevator;
    // bubble stability, teh higher the longer she flies
    private float m_bubbleStability = BUBBLE_ENDURANCE;
    // the flags that the collisions are crossing the bubble gum path
    private CollisionSpecs m_bubbleCollision;
    // death timer, starts counting from the moment the character is falling (at the beginning of the animation) from the screen
    private long m_deathTimer;
    // the time the bubble has started
    private long m_bubbleStartTime;
    // acceleration rate for bubble gum
    private float m_bubbleAccelerationRate = BUBBLE_ACCELERATION_RATE;
    // the timer of the bubble fly
    private long m_bubbleAutoTakeOffTime;
    // is breaking
    private bool m_bubbleBreaking;
    // bubble vertical velocity
    private float m_bubbleVerticalVelocity;
    // bubble extra acceleration when the character looks down
    private float m_bubbleExtraAcceleration;
    // bubble fly upwards
    private bool m_bubbleFlyUp;
    // first up
    private bool m_bubbleFirstUp;
    // fallen out of the level
    private bool m_fallenOutOfLevel;
    // gadget active
    private bool m_gadgetActive;
    // soda jet
    private SodaJet m_sodaJet;
    // soda's starting time
    private long m_sodaStartTime;
    // number of bullets fired
    public int m_shotCounter;
    // sprinter achievement variables
    private bool m_sprinterAchievementLocked = true;
    /// <summary>
    /// Level x where the current uninterrupted run began, or -1 when no run is being measured.
    /// CheckForSprinterAchievement sets and clears it, and UpdateTimed compares the distance
    /// covered since then against 2500.
    /// </summary>
    private float m_sprintStart = -1.0f;
    // state of the character before tranition
    public Character.CharacterState m_stateBeforeTransition = Character.CharacterState.STATE_GROUND;
    // inventory
    private bool[] m_inventory = new bool[2];
    // jump buffer
    public bool m_wantstojump=false;
    // safe jump stuff
    public float safetyjumptimer=0.0f;
    // the name of the animation before the transitions
    private string m_animationNameBeforeTransition;
    // vending machines that generated the gadget
    private VendingMachine m_bubbleMachineListener;
    /// <summary>
    /// Kept by GadgetCollected so that ActivateSoda can call GadgetUsed on the machine that handed
    /// out the soda. m_bubbleMachineListener plays the same role for ActivateBubble.
    /// </summary>
    private VendingMachine m_sodaMachineListener;
    /// <summary>
    /// Both are set in InitAwake. UpdateTimed, JumpStart, Respawn and the collision handlers
    /// dereference them, so InitAwake has to run before the first tick or input call.
    /// </summary>
    private Game m_game;
    private GianaLevel m_level;
    // prefabs
    private GameObject ShotPrefab;
    /// <summary>
    /// Assigned from the prefabs/sodajetelement resource in InitStart. It is null before that call,
    /// and it stays null if the resource cannot be loaded.
    /// </summary>
    public GameObject SodaPrefab;

    /// <summary>
    /// Runs the base Awake, caches the game and its current level, and takes the starting form from
    /// saved progress. If this runs before Start, the m_punk value read here decides which clip set
    /// SetAnimations installs there.
    /// </summary>
    public void InitAwake()
    {
        base.Awake();

        m_game = Game.GetGame();
        m_level = m_game.GetCurrentLevel();

        m_punk = m_game.GetGameProgress().IsPunk();
    }

    /// <summary>
    /// Second setup stage: runs the base Start and loads the shot and soda prefabs. It then creates
    /// one shot with index 0 that gets an AutoDestroy with a 2.0 timer, disables Giana's own
    /// Collider2D, and empties both gadget slots.
    /// </summary>
    public void InitStart()
    {
        base.Start();

        // get prefabs 
        ShotPrefab = (GameObject)Resources.Load("prefabs/gianashot", typeof(GameObject));
        SodaPrefab = (GameObject)Resources.Load("prefabs/sodajetelement", typeof(GameObject));

        // Create bullet object and initialize
        GameObject newBullet = CreateGianaShot(0);
        AutoDestroy autoDestroyScr = newBullet.AddComponent<AutoDestroy>();
        autoDestroyScr.DestroyTimer = 2.0f;

        // Disable collider object itself
        this.GetComponent<Collider2D>().enabled = false;

        // do not search for new collisions before this delta
        m_groundCollisionBoxAdd = HorizontalMoveOffset;

        // empty inventory
        m_inventory[0] = false;
        // Slot 0 holds the soda and slot 1 the bubble gum; HasSoda, HasBubbleGum, ActivateSoda and
        // ActivateBubble read them that way. Both start empty, so neither gadget can be activated
        // until GadgetCollected fills a slot.
        m_inventory[1] = false;
    }

    /// <summary>
    /// SetAnimations has to run before StartAnimation, because stand_right is a logical key that
    /// SetAnimations maps to the normal_ or punk_ clip name chosen by m_punk.
    /// </summary>
    void Start()
    {
        SetAnimations();

        // initial animation state
        StartAnimation("stand_right");
    }

    /// <summary>
    /// Per-tick update; delta is in milliseconds, while safetyjumptimer is counted in seconds from
    /// Time.deltaTime. The steps run in this order: refresh the action key, freeze during a form
    /// transition, run the base update, then either play out a death and return, or handle
    /// triggered blocks, the soda jet, bubble flight, the fall-out check, sprint distance and held
    /// walk input while falling. m_bubbleBreaking is cleared last, so a soft break raised since the
    /// previous clearing affects this tick only.
    /// </summary>
    protected override void UpdateTimed(int delta)
    {
        // safe jump timer
        if (safetyjumptimer >= 0)
            safetyjumptimer -= Time.deltaTime;

       // Refreshed every tick from the level, before the base update runs.
       m_actionKeyActive =  m_level.IsActionKeyActive();

        // While a form transition clip plays, the state is forced to STATE_INACTIVE on every tick
        // before the base update. The state saved in m_stateBeforeTransition comes back only when
        // AnimationEnd finishes the transition.
        if( (m_gianaState == GianaState.STATE_TRANSITION_TO_PUNK) || (m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL) )
        {
            SetState(CharacterState.STATE_INACTIVE);
        }

        base.UpdateTimed(delta);

        // Death handling: the death clip gets 2000 ms after m_deathTimer, then the level restarts.
        // For a normal death the timer is set in DeadlyCollision; for drowning it is set again
        // when the water clip ends, so the 2000 ms count from then. For a dead character nothing
        // after this block runs.
        if (m_dead == true)
        {
            // give some time to play out the animation
            if( Util.GetSystemTime() - m_deathTimer > 2000 )
            {
                m_game.RestartCurrentLevel();
            }
            else
            {
                // animation is playing, update position and don't do anything else
                if (m_gianaState == GianaState.STATE_DIE_WATER)
                {
                    // While the water clip plays she is not moved at all. AnimationEnd switches
                    // m_gianaState back to STATE_NORMAL, and after that the death velocity applies
                    // again.
                    return;
                }

                // Death hop: the velocity grows by 0.015 per ms and is added to y once per tick.
                // Starting at -6 with 16 ms ticks, it gains 0.24 each tick, so she rises for 25
                // ticks and then speeds up downward.
                m_currentDeathJumpVelocity += 15 * delta * 0.001f;
                m_position.y += m_currentDeathJumpVelocity;
            }

            return;
        }

        // Check for collect items, if our ground collision id has any important flags
        if ((m_currentGroundCollisionId & CollisionHandler.FLAG_JUMPED_ON) == CollisionHandler.FLAG_JUMPED_ON)
        {
            // Standing on ground whose collision id carries FLAG_JUMPED_ON triggers the level's
            // block collision at three points one unit below her: at her x, and 32 to either side
            // when that point lies inside the gameplay layer. At x = 20, for example, only x and x
            // + 32 are sent, because 20 - 32 is negative.
            m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL,
                                     new Vector2(m_position.x, m_position.y + 1.0f),
                                     delta, CollisionBoxType.CBOX_CORE);
            if (m_position.x - (32) >= 0)
            {
                m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL,
                                        new Vector2(m_position.x - (32), m_position.y + 1.0f),
                                        delta, CollisionBoxType.CBOX_CORE);
            }

            if (m_position.x + (32) < m_level.GetLayer(LayerType.Layer_GP).GetWidth())
            {
                m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL,
                                        new Vector2(m_position.x + (32), m_position.y + 1.0f),
                                        delta, CollisionBoxType.CBOX_CORE);
            }
        }

        // The gadget and bubble updates run only while the STATE_INACTIVE bit is clear. During a
        // death or a transition freeze, the soda jet is not moved and its 5000 ms check is
        // skipped.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            // soda check if time is up
            if (m_sodaState == SodaState.SODA_LOOP)
            {
                // The jet is kept 86.4 above her position, the same offset AnimationEnd uses when
                // it creates the jet, and Run advances it by the tick delta.
                m_sodaJet.SetPosition(new Vector2(m_position.x, m_position.y - 86.4f));
                m_sodaJet.Run(delta);

                // The soda loop lasts 5000 ms of system time from m_sodaStartTime. After that the
                // end clip starts and the jet is hidden, released and dropped. MoveLeft, MoveRight
                // and MoveStop touch m_sodaJet only in SODA_LOOP, so none of them reads the
                // cleared field during SODA_ENDING.
                if (Util.GetSystemTime() - m_sodaStartTime > 5000)
                {
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "soda_end_left" : "soda_end_right");
                    m_sodaState = SodaState.SODA_ENDING;
                    m_sodaJet.Hide();
                    m_sodaJet.Release();
                    m_sodaJet = null;
                }
            }

            switch (m_bubbleState)
            {
                case BubbleState.BUBBLE_FLYING:
                    {
                        bool autoTakeOffCollision = false;

                        // if the collision is against a wall and the character has just
                        // took off no harm will be done (long jump trick)
                        if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL)
                        {
                            // Within 1000 ms of take-off (m_bubbleStartTime, set when JumpStart
                            // leaves BUBBLE_READY), a bottom-wall contact does not drain
                            // stability; the else branch below refills it instead. This way
                            // lifting off the floor cannot pop the bubble on its own.
                            if (Util.GetSystemTime() - m_bubbleStartTime < 1000)
                            {
                                autoTakeOffCollision = true;
                            }
                        }

                        if (m_bubbleBreaking && !autoTakeOffCollision)
                        {
                            // the higher the bubble stability the longer Giana can fly
                            // the bubble stability won't grow if the character bumps into an obstacle
                            // the bumping is handled by the movement functions
                            float speed = Mathf.Sqrt(m_bubbleVerticalVelocity * m_bubbleVerticalVelocity + m_horizontalVelocity * m_horizontalVelocity);
                            // Delta is counted in milliseconds, as in the vertical move below, so
                            // it is scaled to seconds before draining BUBBLE_ENDURANCE (0.65).
                            // Faster flight drains more: at speed 128 the factor
                            // is 3.
                            m_bubbleStability -= (1.0f + speed / 64.0f) * delta * 0.001f;

                            if (m_bubbleStability < 0)
                            {
                                m_bubbleStability = 0;
                            }

                            // limit bubble speed
                            if (speed > 285.0f)
                            {
                                // A contact at a combined speed above 285 empties stability at
                                // once, so the hard break below happens in this same tick. Below
                                // that speed, a full 0.65 lasts 0.65 s of continuous contact when
                                // nearly still, and about 0.22 s at speed 128.
                                m_bubbleStability = 0;
                            }
                        }
                        else
                        {
                            // reached the endurance of the bubble gum, intentionally not resetting when
                            // crashing into an obstacle to limit uselessn lengthy moves that bring the
                            // character back quite where she started
                            m_bubbleStability = BUBBLE_ENDURANCE;
                        }

                        // control flight again
                        if (m_bubbleStability <= 0)
                        {
                            // Drained stability ends flight with a hard break. The rest of this
                            // case still runs for the current tick with the state already set to
                            // BUBBLE_BREAKING.
                            BubbleBreak(true);
                        }

                        // autotake off, continue movement
                        if (m_bubbleAutoTakeOffTime != 0)
                        {
                            // accelerate bubble up
                            m_bubbleExtraAcceleration = BUBBLE_TURN_RATE;

                            // stop at long jump status
                            if (Util.GetSystemTime() - m_bubbleAutoTakeOffTime > 250)
                            {
                                // An auto take-off is started by MoveLeft or MoveRight from
                                // BUBBLE_READY. It adds BUBBLE_TURN_RATE to the upward
                                // acceleration for 250 ms, then calls JumpStop, which in flight
                                // only clears m_bubbleFlyUp, so she switches to floating. A real
                                // JumpStart clears m_bubbleAutoTakeOffTime and ends the boost
                                // early.
                                m_bubbleAutoTakeOffTime = 0;
                                JumpStop();
                            }
                        }
                        else
                        {
                            // Without an active take-off boost the extra acceleration is zero. In
                            // this class m_bubbleExtraAcceleration is written only here and in the
                            // branch above.
                            m_bubbleExtraAcceleration = 0.0f;
                        }

                        // update vertical movement
                        if (m_bubbleFlyUp == true)
                        {
                            // hold down jump
                            if (m_bubbleFirstUp == true)
                            {
                                // The looping flight sound starts on the first upward push after
                                // ActivateBubble sets m_bubbleFirstUp. The flag is cleared next so
                                // the sound is not started again, and a hard BubbleBreak stops it.
                                Managers.AudioPlayer.PlaySound("giana_bubble_fly", true);
                            }

                            m_bubbleFirstUp = false;
                            // Holding jump makes the velocity more negative, which is upward, by
                            // delta times the combined rate; it is clamped at -225.
                            m_bubbleVerticalVelocity -= delta * (m_bubbleAccelerationRate + m_bubbleExtraAcceleration);
                            m_bubbleVerticalVelocity = Mathf.Max(m_bubbleVerticalVelocity, -BUBBLE_MAX_SPEED);
                        }
                        else
                        {
                            // With jump released, the velocity moves downward at half the base
                            // rate and without the take-off boost. It is capped at 112.5, so
                            // drifting down is slower than climbing.
                            m_bubbleVerticalVelocity += delta * 0.5f * m_bubbleAccelerationRate;
                            // floating
                            m_bubbleVerticalVelocity = Mathf.Min(m_bubbleVerticalVelocity, BUBBLE_MAX_SPEED / 2);
                        }

                        // Velocity is in units per second and delta in ms, hence the factor 0.001.
                        // At -225 and a 20 ms tick the move is -4.5.
                        float verticalMove = m_bubbleVerticalVelocity * delta * 0.001f;

                        // when we are breaking, prevent swallowing something
                        if (m_bubbleBreaking)
                        {
                            // CollisionOccured writes m_bubbleCollision on every contact received
                            // in flight, including COLLISION_NONE, so these clamps follow only the
                            // latest contact type.
                            if (m_bubbleCollision == CollisionSpecs.COLLISION_TOP_WALL)
                            {
                                // only flying down is allowed
                                verticalMove = Mathf.Max(0, verticalMove);
                            }

                            if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL)
                            {
                                // only flying up is allowed
                                verticalMove = Mathf.Min(0, verticalMove);
                            }
                        }

                        // update vertical position
                        m_position.y += verticalMove;

                        // check for vertical bumping, if found update position immediately
                        CheckCollisionsTop(ref m_bubbleVerticalVelocity);

                        break;
                    }

                case BubbleState.BUBBLE_BREAKING:
                    {
                        // fall down slowly when bubble is breaking
                        // take extra offset if needed in miniland flipping
                        if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL)
                        {
                            // While the break clip plays, y changes by -0.08 per ms as long as the
                            // last bubble contact was a bottom wall, for example -1.6 for a 20 ms
                            // tick.
                            m_position.y -= (0.08f * delta);
                        }

                        break;
                    }
            }
        }

        // Check Game over
        if ((m_state & CharacterState.STATE_GROUND) != CharacterState.STATE_GROUND &&
           (m_dead == false) && (m_fallenOutOfLevel == false))
        {
            // Falling out: once she is off the ground and y reaches the layer height minus the box
            // height, the flag is set and the sound plays. Because the flag stays set, later ticks
            // skip this test and the sound plays once.
            if (m_position.y >= m_collisionLayerHeight - m_collisionBox.height)
            {
                m_fallenOutOfLevel = true;
                Managers.AudioPlayer.PlaySound("giana_loose_life");
            }
        }
        
        // A run of more than 2500 units from m_sprintStart in either direction clears
        // m_sprinterAchievementLocked. From then on CheckForSprinterAchievement stops updating
        // m_sprintStart. The value -1 means no run is in progress.
        if (m_sprinterAchievementLocked && m_sprintStart != -1 && Mathf.Abs(m_position.x - m_sprintStart) > 2500)
        {
                m_sprinterAchievementLocked = false;
        }
        // When she is falling with no horizontal move state, a held walk key is applied so that a
        // direction pressed in mid-air steers her.
        if (m_state == CharacterState.STATE_FALLING && m_moveState == CharacterMoveState.MOVE_NONE)
        {
            if (m_level.IsWalkingLeft() == true )
            {
                MoveLeft();
            }
            else if(m_level.IsWalkingRight() == true)
            {
                MoveRight();
            }
        }
        // Soft breaks count for one tick: BubbleBreak(false) sets this flag, and the next
        // BUBBLE_FLYING update drains stability only if it is set. Stability therefore keeps
        // draining only while contacts keep arriving.
        m_bubbleBreaking = false;
    }

    /// <summary>
    /// Puts her back at a checkpoint. The Checkpoint component on respawnObject supplies the
    /// position and a direction string; only "left" faces left, and any other value faces right.
    /// The death hop values are reset, and the punk form is re-read from progress, so she keeps
    /// punk only if progress still records it. After placement, a held left or right key is applied
    /// at once, before _UpdatePosition runs.
    /// </summary>
    public void Respawn(GameObject respawnObject)
    {
        Checkpoint checkpoint = respawnObject.GetComponent<Checkpoint>();

        SetColliding(true);

        m_currentDeathJumpVelocity = 0;
        m_deathParam = 0;

        m_punk = m_game.GetGameProgress().IsPunk();

        Respawn(new Vector2(checkpoint.m_position.x, checkpoint.m_position.y), 
                (checkpoint.m_gianaDirection == "left") ? CharacterDirection.DIR_LEFT : CharacterDirection.DIR_RIGHT);

        CorrectPosition(0);

        if (m_level.IsLeftKeyActive())
        {
            MoveLeft();
        }
        else if (m_level.IsRightKeyActive())
        {
            MoveRight();
        }
        _UpdatePosition();
    }

    //------------------------------------------------------------------------------
    // Handles jump control
    //------------------------------------------------------------------------------
    public override void JumpStart()
    {
        // buffer jump state
        m_wantstojump = true;
        
        // abort bubblegum autofly
        if (m_bubbleAutoTakeOffTime != 0)
        {
            m_bubbleAutoTakeOffTime = 0;
        }

        // Jump input is buffered in m_wantstojump and cancels any bubble auto take-off. Nothing
        // else happens while she is inactive or while the soda is in any phase other than
        // SODA_INACTIVE. Otherwise the look is reset and m_bubbleFlyUp is raised, which only
        // flight reads. From BUBBLE_READY this press launches the bubble; in flight it makes her
        // climb; in the remaining bubble states it tries a normal jump.
        if (((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE) && (m_sodaState == SodaState.SODA_INACTIVE))
        {
            m_lookDir = LookDirection.LOOK_NONE;
            m_lookOffset = 0;
            m_bubbleFlyUp = true;

            if (m_bubbleState == BubbleState.BUBBLE_READY)
            {
                // The time recorded here is what gives floor contacts their 1000 ms grace in
                // UpdateTimed after take-off.
                m_bubbleStartTime = Util.GetSystemTime();

                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_fly_left" : "bubble_fly_right");
                m_bubbleState = BubbleState.BUBBLE_FLYING;

            }
            else if (m_bubbleState != BubbleState.BUBBLE_FLYING)
            {
                // jump from the ground, or while falling as long as the safety time is running
                if ((m_state != CharacterState.STATE_FALLING && m_state != Character.CharacterState.STATE_JUMPING) ||
                    (safetyjumptimer > 0 && m_state != Character.CharacterState.STATE_JUMPING))
                {
                    // A normal jump is allowed when she is not jumping and either not falling, or
                    // falling with the 0.25 s grace from UpdateStateChanges still running.
                    // Stepping off a ledge and pressing jump 0.1 s later still jumps. The reset of
                    // safetyjumptimer below prevents a second grace jump during the same fall.
                    m_blocked = false;

                    // A walk key held while she has no move state starts horizontal movement
                    // before the jump, so a jump from standing carries the pressed direction.
                    if (m_moveState == CharacterMoveState.MOVE_NONE)
                    {
                        if (m_level.IsWalkingLeft() == true)
                        {
                            MoveLeft();
                        }
                        else if (m_level.IsWalkingRight() == true)
                        {
                            MoveRight();
                        }
                    }

                    safetyjumptimer=0;// reset jump queue

                    Managers.AudioPlayer.PlaySound("giana_jump");

                    SetState(CharacterState.STATE_JUMPING);
                    m_jumpState = CharacterJumpState.JUMP_START;

                    // The jump velocity starts as the negated m_startJumpVelocity, and the jump
                    // gravity replaces the current gravity.
                    m_currentJumpVelocity = -m_startJumpVelocity;
                    m_gravity = m_jumpGravity;

                    m_game.GetGameProgress().GetAchievementsManager().IncreaseJumpCount();

                    // Clearing the ground collision id keeps the FLAG_JUMPED_ON block check in
                    // UpdateTimed from firing again for the ground she just left.
                    m_currentGroundCollisionId = 0;
                }
            }
        }
    }

    /// <summary>
    /// In flight, releasing jump only switches from climbing to floating; in every other bubble
    /// state the base handles it. The buffered jump flag is cleared in both cases. UpdateTimed also
    /// calls this to end an auto take-off.
    /// </summary>
    public override void JumpStop()
    {
        m_wantstojump = false;
        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_bubbleFlyUp = false;
        }
        else
        {
            base.JumpStop();
        }
    }

    //------------------------------------------------------------------------------
    // Handles left movement control
    //------------------------------------------------------------------------------
    public override void MoveLeft()
    {
        // Input is ignored while the bubble inflates. A press from BUBBLE_READY calls JumpStart to
        // launch and only afterwards stamps m_bubbleAutoTakeOffTime, because JumpStart clears that
        // field; the reverse order would leave no boost. In flight the base walking is skipped and
        // only the move state and fly clip are set. During the soda loop the key rotates the jet
        // instead.
        if (m_bubbleState == BubbleState.BUBBLE_ACTIVATING)
        {
            return;
        }

        if (m_sodaState == SodaState.SODA_INACTIVE)
        {
            // look is reset
            m_lookDir = LookDirection.LOOK_NONE;
            m_lookOffset = 0;

            if (m_bubbleState == BubbleState.BUBBLE_READY)
            {
                JumpStart();
                m_bubbleAutoTakeOffTime = Util.GetSystemTime();
            }
            
            if (m_bubbleState == BubbleState.BUBBLE_FLYING)
            {
                SetMoveState(CharacterMoveState.MOVE_WALK);

                // When she faces the other way, MOVE_TURN is set right after MOVE_WALK, so the
                // later call wins. The check below restarts the fly clip only when another clip,
                // such as a look clip, is playing.
                if (m_direction == CharacterDirection.DIR_RIGHT)
                {
                    SetMoveState(CharacterMoveState.MOVE_TURN);
                    StartAnimation("bubble_fly_left");
                }
                if (GetCurrentAnimationName() != GetComponent<GlobalAnimSet>().GetAnimName("bubble_fly_left"))
                {
                    StartAnimation("bubble_fly_left");
                }

            }
            else
            {
                base.MoveLeft();
            }
        }
        else if (m_sodaState == SodaState.SODA_LOOP)
        {
            // In the soda loop, left rotates the jet with -100 and right with +100. In
            // SODA_ACTIVATING and SODA_ENDING the movement keys do nothing.
            m_sodaJet.StartRotating(-100);
        }
    }

    //------------------------------------------------------------------------------
    // Handles right movement control
    //------------------------------------------------------------------------------
    public override void MoveRight()
    {
        // Mirror of MoveLeft with the directions, clips and rotation sign swapped.
        if (m_bubbleState == BubbleState.BUBBLE_ACTIVATING)
        {
            return;
        }

        if (m_sodaState == SodaState.SODA_INACTIVE)
        {
            // look is reset
            m_lookDir = LookDirection.LOOK_NONE;
            m_lookOffset = 0;

            if (m_bubbleState == BubbleState.BUBBLE_READY)
            {
                JumpStart();
                m_bubbleAutoTakeOffTime = Util.GetSystemTime();
            }
           
            if (m_bubbleState == BubbleState.BUBBLE_FLYING)
            {
                SetMoveState(CharacterMoveState.MOVE_WALK);

                if (m_direction == CharacterDirection.DIR_LEFT)
                {
                    SetMoveState(CharacterMoveState.MOVE_TURN);
                    StartAnimation("bubble_fly_right");
                }
                if (GetCurrentAnimationName() != GetComponent<GlobalAnimSet>().GetAnimName("bubble_fly_right"))
                {
                    StartAnimation("bubble_fly_right");
                }

            }
            else
            {
                base.MoveRight();
            }
        }
        else if (m_sodaState == SodaState.SODA_LOOP)
        {
            m_sodaJet.StartRotating(100);
        }
    }

    //------------------------------------------------------------------------------
    public override void MoveStop()
    {
        // During the soda loop, releasing the key only stops the jet's rotation.
        if (m_sodaState == SodaState.SODA_LOOP)
        {
            m_sodaJet.StopRotating();
        }
        else
        {
            base.MoveStop();
        }
    }

    //------------------------------------------------------------------------------
    // Check gravity force
    //------------------------------------------------------------------------------
    protected override bool CheckGravity()
    {
        // Gravity is off during any soda phase, while the bubble inflates or waits ready, and
        // while she rides an elevator. In all other cases the base decides.
        if (m_sodaState != SodaState.SODA_INACTIVE ||
            m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
            m_bubbleState == BubbleState.BUBBLE_READY ||
             m_onElevator == true)
        {
            return false;
        }
        return base.CheckGravity();
    }

    //------------------------------------------------------------------------------
    // Update MoveState when flying
    //------------------------------------------------------------------------------
    protected override void UpdateMoveStateChanges()
    {
        // nothing is required for the bubbleState
        if (m_bubbleState != BubbleState.BUBBLE_INACTIVE)
        {
            // With any bubble state other than inactive, the pending move state is copied over
            // directly, and both the sprint tracking and the base transition handling are skipped.
            if (m_moveState != m_newMoveState)
            {
                m_moveState = m_newMoveState;
            }
            return;
        }

        // check for sprinter achievement
        CheckForSprinterAchievement();
        // Sprint tracking compares m_moveState with m_newMoveState, so it has to run before
        // anything copies the new state over.
        base.UpdateMoveStateChanges();
    }

    //------------------------------------------------------------------------------
    // State changed
    //------------------------------------------------------------------------------
    protected override void UpdateStateChanges()
    {
        // start safety jump
        if ((m_newState == CharacterState.STATE_FALLING) && (m_state == CharacterState.STATE_GROUND))
            safetyjumptimer = 0.25f;

        // Stepping off ground into a fall starts the 0.25 s grace that JumpStart uses; UpdateTimed
        // counts it down. With the bubble flying or breaking, reaching ground while flying records
        // a bottom-wall contact and soft-breaks the bubble. A requested STATE_FALLING is replaced
        // by the current state so the bubble is not pulled into a fall, and other changes are
        // applied directly without the base.
        if ( m_bubbleState == BubbleState.BUBBLE_FLYING ||
            m_bubbleState == BubbleState.BUBBLE_BREAKING)
        {
            // if the character is flying and ground collision occurs, she must be
            // downgrading vertical pos changes
            if (m_bubbleState == BubbleState.BUBBLE_FLYING && m_newState == CharacterState.STATE_GROUND)
            {
                m_bubbleCollision = CollisionSpecs.COLLISION_BOTTOM_WALL;
                BubbleBreak(false);
                m_state = m_newState;
            }
            else if(m_state != m_newState)
            {
                if (m_newState == CharacterState.STATE_FALLING)
                {
                    m_newState = m_state;
                }
                m_state = m_newState;
            }
        
        }
        else
        {
            base.UpdateStateChanges();
        }
    }

    //------------------------------------------------------------------------------
    // Check for left/right colisions
    //------------------------------------------------------------------------------
    protected override bool CheckCollisionsLeftRight()
    {
        // Adds nothing of its own to the base side check.
        return base.CheckCollisionsLeftRight();
    }

    //------------------------------------------------------------------------------
    // Check for left/right collisions when above level
    //------------------------------------------------------------------------------
    private bool CheckCollisionsLeftRightAboveLevel()
    {
        // Side check against the level edges and a narrow strip of cells in collision row 0.
        // Positions are compared in whole units, floored when facing left and ceiled when facing
        // right, so a move within the same unit returns false without checking; 100.2 and then
        // 100.7 facing left both floor to 100. It returns true when a collision was found and the
        // position corrected.
        int posY = (int)m_position.y;
        int lastPosY = (int)m_lastCollisionLeftRightChecked.y;

        int posX = 0;
        int lastPosX = 0;

        if (m_direction == CharacterDirection.DIR_LEFT)
        {
            posX = (int)Mathf.Floor(m_position.x);
            lastPosX = (int)Mathf.Floor(m_lastCollisionLeftRightChecked.x);
        }
        else
        {
            posX = (int)Mathf.Ceil(m_position.x);
            lastPosX = (int)Mathf.Ceil(m_lastCollisionLeftRightChecked.x);
        }

        // Our position has not changed, so no need to check for collisions again.
        if ((posX == lastPosX) && (posY == lastPosY))
        {
            return false;
        }

        // The position is recorded before any test, so a clamp or an early return below still
        // marks it as checked.
        m_lastCollisionLeftRightChecked = m_position;

        // Check for left collision of level.
        if (m_position.x < ((int)m_collisionBox.width >> 1))
        {
            // Left edge: x may not go below half the box width; a width of 40 gives 20, because
            // the shift halves the truncated width.
            m_position.x = (int)m_collisionBox.width >> 1;
            CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, new Vector2(0, 0), 1, CollisionBoxType.CBOX_CORE);
            return true;
        }

        // Check for right collision of level.
        if (m_position.x > (m_collisionLayerWidth - m_collisionBox.width))
        {
            // Right edge: x is capped at the layer width minus a full box width, which differs
            // from the half-width margin on the left.
            m_position.x = m_collisionLayerWidth - m_collisionBox.width;
            CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(0, 0), 1, CollisionBoxType.CBOX_CORE);
            return true;
        }
        CollisionHandler handler = CollisionHandler.Instance;

        // safety net checks
        int sidepos = Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x));
        // Only three cells on the moving side are scanned, all in row y = 0. Facing left, sidepos
        // is floor(x) plus box.x, clamped at 0, and the scan runs from min(x, sidepos + 2) down to
        // sidepos. With x = 100.4 and box.x = -20 it checks 82, 81 and 80.
        int xEnd = Mathf.Min(m_collisionLayerWidth - 1, (int)m_position.x);

        if (m_direction == CharacterDirection.DIR_LEFT)
        {
            int y = 0;
            xEnd = Mathf.Min(xEnd, sidepos + 2);
            // Loop over all collisions areas we should check to our left and check for collisions in array.
            for (int x = xEnd; x >= sidepos; x--)
            {
                if (handler.HasCollisionFlag(x, y, CollisionType.Collide))
                {
                    // On a hit, x is rounded up to the next whole unit, and the last checked x is
                    // stored one unit further right than the new x. The next call then sees a
                    // changed position and checks again.
                    m_position.x = Mathf.Floor(m_position.x + 1);
                    
                    CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, new Vector2(0, 0), 1, CollisionBoxType.CBOX_CORE);
                    m_lastCollisionLeftRightChecked = new Vector2(m_position.x + 1, m_position.y);

                    return true;
                }
            }
        }
        // Facing right mirrors this: sidepos is ceil(x) + box.x + width - 1, capped at the last
        // column, and the scan runs from max(x, sidepos - 2) up to sidepos. With x = 100.4, box.x
        // = -20 and width 40 that is 118, 119 and 120.
        sidepos = Mathf.Min(m_collisionLayerWidth - 1, (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1));
        xEnd = Mathf.Max(0, (int)m_position.x);

        if (m_direction == CharacterDirection.DIR_RIGHT)
        {
            int y = 0;
            xEnd = Mathf.Max(xEnd, sidepos - 2);
            // Loop over all collision areas we should check to our right and check for collisions in array.
            for (int x = xEnd; x <= sidepos; x++)
            {
                if (handler.HasCollisionFlag(x, y, CollisionType.Collide))
                {
                    // A right hit moves x to Ceil(x - 1), so 100.4 becomes 100, and stores a last
                    // checked x one unit further left, forcing the same recheck as on the left
                    // side.
                    m_position.x = Mathf.Ceil(m_position.x - 1);

                    CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(0, 0), 1, CollisionBoxType.CBOX_CORE);
                    m_lastCollisionLeftRightChecked = new Vector2(m_position.x - 1, m_position.y);

                    return true;
                }
            }
        }

        return false;
    }

    //------------------------------------------------------------------------------
    // Called when a collision occurs
    //------------------------------------------------------------------------------
    protected override void CollisionOccured(CollisionSpecs type, Vector2 position, int collisionId, CollisionBoxType cbox)
    {
        // do not collide when already dead
        if (m_dead == true)
        {
            return;
        }

        // check bubble status
        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            // In flight, every contact other than NONE and COLLECTABLE raises a soft break. The
            // type is stored even when it is NONE, so m_bubbleCollision holds the latest contact
            // received in flight, which the clamps and the 1000 ms grace in UpdateTimed rely on.
            if (type != CollisionSpecs.COLLISION_NONE && type != CollisionSpecs.COLLISION_COLLECTABLE)
            {
                BubbleBreak(false);
            }

            m_bubbleCollision = type;
        }

        // The base handling runs after the bubble bookkeeping and before the block, drowning and
        // head-bump handling below.
        base.CollisionOccured(type, position, collisionId, cbox);

        if ((collisionId & CollisionHandler.FLAG_JUMPED_ON) == CollisionHandler.FLAG_JUMPED_ON)
        {
            // Any contact whose id carries FLAG_JUMPED_ON is passed to the level's block collision
            // at the contact position, with a zero delta.
            m_level.CollisionBlock(type, position, 0, cbox);
        }

        if (type == CollisionSpecs.COLLISION_BOTTOM_WALL)
        {
            if ((collisionId & CollisionHandler.FLAG_JUMPED_ON) == CollisionHandler.FLAG_JUMPED_ON)
            {
                // Landing on such ground also triggers the three points under her feet, as
                // UpdateTimed does: her x, and 32 to each side when inside the gameplay layer.
                m_level.CollisionBlock(type, new Vector2(m_position.x, m_position.y + 1.0f),
                                     0, CollisionBoxType.CBOX_CORE);

                if (m_position.x - (32) >= 0)
                {
                    m_level.CollisionBlock(type, new Vector2(m_position.x - (32), m_position.y + 1.0f), 0, CollisionBoxType.CBOX_CORE);
                }
                if (m_position.x + (32) < m_level.GetLayer(LayerType.Layer_GP).GetWidth())
                {
                    m_level.CollisionBlock(type, new Vector2(m_position.x + (32), m_position.y + 1.0f), 0, CollisionBoxType.CBOX_CORE);
                }
            }

            if ((collisionId & CollisionHandler.FLAG_DROWN) == CollisionHandler.FLAG_DROWN)
            {
                // Drowning: blinking is cleared, punk is reset in progress, and she goes inactive
                // and 32 lower for the water clip. m_deathTimer is set 500 ms ahead, so
                // UpdateTimed restarts 2500 ms after contact, unless die_water ends first and
                // AnimationEnd resets the timer.
                m_blink = false;

                // Reset punk
                m_game.GetGameProgress().SetPunk(false);

                m_dead = true;
                m_deathTimer = Util.GetSystemTime() + 500;

                // don't do anything, just wait
                SetState(CharacterState.STATE_INACTIVE);

                m_gianaState = GianaState.STATE_DIE_WATER;
                m_position.y += 32;


                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "die_water_left" : "die_water_right");
                Managers.AudioPlayer.PlaySound("water_fall");
            }
        }
        else if (type == CollisionSpecs.COLLISION_TOP_WALL)
        {
            // bubble stuff
            if (m_bubbleState == BubbleState.BUBBLE_FLYING)
            {
                // A head bump ends bubble flight with a hard break at once, whereas other contacts
                // only soft-break.
                BubbleBreak(true);
            }

            // when jumping up and a collision occurs, make her fall
            if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
            {
                m_jumpState = CharacterJumpState.JUMP_FALL_START_OBSTACLE;
                SetState(CharacterState.STATE_FALLING);
                // The jump turns into a fall starting at 60% of the reversed jump velocity,
                // limited by m_maxFallingVelocity. A jump velocity of -10 gives a fall velocity of
                // 6 unless the maximum is lower.
                m_currentFallingVelocity = Mathf.Min(-m_currentJumpVelocity * 0.6f, m_maxFallingVelocity);

                Managers.AudioPlayer.PlaySound("head_obstacle");
            }
        }
    }

    //--------------------------------------------------------------------------
    // Look up
    //--------------------------------------------------------------------------
    public override void LookUp(int move)
    {
        // if state is in typical ground position, e.g. stand and looking up position is visible.
        if (m_lookDir == LookDirection.LOOK_UP || 
            m_sodaState != SodaState.SODA_INACTIVE ||
            m_bubbleState == BubbleState.BUBBLE_READY ||
            m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
            m_bubbleState == BubbleState.BUBBLE_BREAKING ||
            (m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
        {
            // Looking is blocked while already looking up, during any soda phase, while the bubble
            // inflates, waits or breaks, and while she is inactive. In flight the look works even
            // when moving and uses the bubble clips. On foot it needs MOVE_NONE, and in the air it
            // sets the offset without changing the clip.
            return;
        }

        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = move;
            m_lookDir = LookDirection.LOOK_UP;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_look_up_left" : "bubble_look_up_right");
            return;
        }

        if (m_moveState != CharacterMoveState.MOVE_NONE)
        {
            return;
        }

        m_lookOffset = move;
        m_lookDir = LookDirection.LOOK_UP;

        if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
           (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
        {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "look_up_left" : "look_up_right");
        }
    }

    //--------------------------------------------------------------------------
    // Look Down
    //--------------------------------------------------------------------------
    public override void LookDown(int move)
    {
        // if state is in typical ground position, e.g. stand and looking up position is visible.
        if ((m_lookDir == LookDirection.LOOK_DOWN) || 
            m_sodaState != SodaState.SODA_INACTIVE ||
            m_bubbleState == BubbleState.BUBBLE_READY ||
            m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
            m_bubbleState == BubbleState.BUBBLE_BREAKING ||
            (m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
        {
            // Same gates and branches as LookUp, with the down clips.
            return;
        }

        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = move;
            m_lookDir = LookDirection.LOOK_DOWN;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_look_down_left" : "bubble_look_down_right");
            return;
        }
        
        if (m_moveState != CharacterMoveState.MOVE_NONE)
        {
            return;
        }

        m_lookOffset = move;
        m_lookDir = LookDirection.LOOK_DOWN;

        if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
           (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
        {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "look_down_left" : "look_down_right");
        }
    }

    //--------------------------------------------------------------------------
    // Look End
    //--------------------------------------------------------------------------
    public override void LookEnd()
    {
        // if state is in typical ground position, e.g. stand and looking up position is visible.
        if ((m_lookDir == LookDirection.LOOK_NONE) || 
            m_sodaState != SodaState.SODA_INACTIVE ||
            m_bubbleState == BubbleState.BUBBLE_READY ||
            m_bubbleState == BubbleState.BUBBLE_BREAKING ||
            (m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
        {
            // Unlike LookUp and LookDown, this gate does not include BUBBLE_ACTIVATING. In flight,
            // ending a look returns to the fly clip. On foot it is ignored while moving; otherwise
            // the offset is cleared and the stand clip starts, unless she is jumping or falling.
            return;
        }

        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = 0;
            m_lookDir = LookDirection.LOOK_NONE;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_fly_left" : "bubble_fly_right");
            return;
        }
        
        if (m_moveState != CharacterMoveState.MOVE_NONE)
        {
            return;
        }

        m_lookOffset = 0;
        m_lookDir = LookDirection.LOOK_NONE;

        if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
           (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
        {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
        }
    }

    /// <summary>
    /// A soft break (hard false) only raises m_bubbleBreaking, which the next flying update turns
    /// into stability loss. A hard break, unless the bubble is already breaking, restores the
    /// normal rates that ActivateBubble replaced, clears m_rebounding and m_gadgetActive, swaps the
    /// flight sound for the break sound and starts the break clip. AnimationEnd later makes her
    /// fall with the bubble inactive. A hard call while already breaking only raises the flag.
    /// </summary>
    private void BubbleBreak(bool hard)
    {
        // lock the breaking animation until it is complete, if hard a new break is started
        m_bubbleBreaking = true;

        if (hard == true && (m_bubbleState != BubbleState.BUBBLE_BREAKING))
        {
            // force the quick termination of the rebound, what means the termination of the free movement
            m_rebounding = false;
            m_gadgetActive = false;
            m_accelerationRate = ACCELERATION_RATE;
            m_slowdownnRate = SLOWDOWN_RATE;
            m_turnRate = TURN_RATE;

            m_blocked = false;

            // stop the bubble sound and start the breaking sound
            Managers.AudioPlayer.StopSound("giana_bubble_fly");
            Managers.AudioPlayer.PlaySound("giana_bubble_break");

            m_bubbleBreaking = false;

            // start the breaking effect
            m_bubbleState = BubbleState.BUBBLE_BREAKING;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_break_left" : "bubble_break_right");
        }
    }

    /// <summary>
    /// Only objects whose flags equal GAMEOBJ_FLAG_COLLECTABLE exactly are picked up; an object
    /// with that flag plus any other bit is ignored here.
    /// </summary>
    protected override void CollectOccured(LevelObject gameObject)
    {
        if (gameObject.GetFlags() == LevelObject.GAMEOBJ_FLAG_COLLECTABLE)
        {
            m_level.PickupBall(gameObject);
        }
    }

    /// <summary>
    /// Gives the form used for clips and shooting. It is written by InitAwake, Respawn,
    /// StartTransition and AnimationEnd.
    /// </summary>
    public bool IsPunk()
    {
        return m_punk;
    }

    protected override void UpdateScore(int score)
    {
        m_level.UpdateScore(score);
    }

    //------------------------------------------------------------------------------
    // Checks collision against solid objects
    //------------------------------------------------------------------------------
    public override void OnSodaCollision(ref Vector2 pushVector)
    {
    }

    //------------------------------------------------------------------------------
    // complex method start the punk -> normal normal -> punk transition
    // note that punk animation names are always the same, while punk animation
    // names are saved; if punk the transition is to normal, otherwise the opposite
    //------------------------------------------------------------------------------
    public void StartTransition()
    {
        // The state to restore after the transition is saved first. An inactive state is saved as
        // STATE_FALLING so she does not come back inactive. She then stays inactive, with
        // UpdateTimed enforcing it, until AnimationEnd.
        if (m_state == CharacterState.STATE_INACTIVE)
        {
            m_stateBeforeTransition = CharacterState.STATE_FALLING;
        }
        else
        {
            m_stateBeforeTransition = m_state;
        }
        m_state = CharacterState.STATE_INACTIVE;

        // switch off punkness
        if (m_punk)
        {
            // Punk to normal: punk is dropped in progress and locally right away, and the normal
            // clip names are installed. The saved clip name loses its first four characters, so
            // punk_l_walk would become normal_l_walk.
            m_gianaState = GianaState.STATE_TRANSITION_TO_NORMAL;
            m_game.GetGameProgress().SetPunk(false);
            m_punk = false;
            SetAnimations();
            m_animationNameBeforeTransition = GetCurrentAnimationName().ToString();
            m_animationNameBeforeTransition = "normal" + m_animationNameBeforeTransition.Substring(4);
        }
        else
        {
            // Normal to punk: punk is set only when AnimationEnd completes the transition. The
            // saved name loses its first six characters, so normal_l_stand would become
            // punk_l_stand.
            m_gianaState = GianaState.STATE_TRANSITION_TO_PUNK;
            m_animationNameBeforeTransition = GetCurrentAnimationName().ToString();
            m_animationNameBeforeTransition = "punk"+m_animationNameBeforeTransition.Substring(6);
        }

        // By this point m_punk is already false on the punk-to-normal path, and it is still false
        // on the normal-to-punk path. So the sound and animation names below are chosen from the
        // transition state, which names the target.
        Managers.AudioPlayer.PlaySound(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "giana_transition_normal" : "giana_transition_punk");

        // The transition clip is started through StartAnimationEx with argument 2. The world stays
        // frozen until AnimationEnd finishes the transition and calls UnfreezeWorld.
        switch (m_direction)
        {
            case CharacterDirection.DIR_LEFT:
                StartAnimationEx(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "transition_left_normal" : "transition_left_punk", 2);
            break;

            case CharacterDirection.DIR_RIGHT:
                StartAnimationEx(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "transition_right_normal" : "transition_right_punk", 2);
            break;
        }

        m_level.FreezeWorld();
    }

    //------------------------------------------------------------------------------
    // Processes messages from the VM
    //------------------------------------------------------------------------------
    public override void SendMessage(int message, int param)
    {
        // Messages are processed only while GianaLevel.s_active is set. Only MESSAGE_DIE is
        // handled, and any other die param is ignored.
        if (GianaLevel.s_active == true)
        {
            switch (message)
            {
                case (int)MessageType.MESSAGE_DIE:
                    {
                        switch (param)
                        {
                            // A fall below the level removes punk status, so the restart begins in the
                            // normal form.
                            case (int)MessageParam.PARAM_DIE_FALL:
                                m_game.GetGameProgress().SetPunk(false);
                                m_game.RestartCurrentLevel();
                            break;

                            // punks starts dying immediatelly
                            case (int)MessageParam.PARAM_DIE_COLLISION:
                                // Collision and fire deaths go through this class's
                                // DeadlyCollision, so a ready or flying bubble breaks first and a
                                // punk loses the punk form instead of dying.
                                DeadlyCollision((int)MessageParam.PARAM_DIE_COLLISION);
                            break;

                            // punks starts dying immediatelly
                            case (int)MessageParam.PARAM_DIE_FIRE:
                                DeadlyCollision((int)MessageParam.PARAM_DIE_FIRE);
                            break;
                        }
                        break;
                    }

            }
        }
    }

    //--------------------------------------------------------------------------
    // Start shooting animation
    //--------------------------------------------------------------------------
    private void StartShootingAnimation()
    {
        // Picks the shoot clip from her state: the jump variant in the air, the stand variant with
        // no movement, and the walk variant for the listed ground move states.
        // EndShootingAnimation undoes the choice when the clip ends.
        if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING ||
           (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING )
        {
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_jump_left" : "shoot_jump_right");
        }
        else if ((m_state & Character.CharacterState.STATE_GROUND) == Character.CharacterState.STATE_GROUND)
        {
            switch (m_moveState)
            {
                case CharacterMoveState.MOVE_NONE:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_stand_left" : "shoot_stand_right");
                    break;
                case CharacterMoveState.MOVE_WALK:
                case CharacterMoveState.MOVE_RUN:
                case CharacterMoveState.MOVE_SLOWDOWN:
                case CharacterMoveState.MOVE_TURN:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_walk_left" : "shoot_walk_right");
                    break;
            }
        }
    }

    //--------------------------------------------------------------------------
    // End shooting animation
    //--------------------------------------------------------------------------
    private void EndShootingAnimation()
    {
        // Runs from AnimationEnd once the shoot clip finishes and starts the clip that fits her
        // current state; a MOVE_TURN while facing left starts turn_right. Jump and fall phases
        // other than the listed ones leave the shoot clip in place.
        m_isShooting = false;
        if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
        {
            switch (m_moveState)
            {
                case CharacterMoveState.MOVE_NONE:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
                    break;
                case CharacterMoveState.MOVE_RUN:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "run_left" : "run_right");
                    break;
                case CharacterMoveState.MOVE_WALK:
                case CharacterMoveState.MOVE_SLOWDOWN:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
                    break;
                case CharacterMoveState.MOVE_TURN:
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "turn_right" : "turn_left");
                    break;
            }
        }
        else if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
        {
            if (m_jumpState == CharacterJumpState.JUMP_START)
            {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_start_left" : "jump_start_right");
            }
            else if (m_jumpState == CharacterJumpState.JUMP_LOOP)
            {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "jump_loop_left" : "jump_loop_right");
            }
        }
        else if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
        {
            if (m_jumpState == CharacterJumpState.JUMP_FALL_START)
            {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_start_left" : "fall_start_right");
            }
            else if (m_jumpState == CharacterJumpState.JUMP_FALL_LOOP)
            {
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_loop_left" : "fall_loop_right");
            }
        }
    }

    //--------------------------------------------------------------------------
    // Shoot
    //--------------------------------------------------------------------------
    public void Shoot()
    {
        // hide look animation
        m_lookOffset = 0;

        // Don't shoot if we are dead
        if (m_dead == true)
        {
            // m_lookOffset is already cleared above even when shooting is refused here.
            return;
        }

        // Don't shoot when Soda Jet is active
        if (m_sodaState != SodaState.SODA_INACTIVE)
        {
            return;
        }

        // With a bubble out, the shoot key pops it with a hard break instead of firing, except
        // while it is still inflating.
        if (m_bubbleState != BubbleState.BUBBLE_INACTIVE)
        {
            // can't touch taking off status but everything else breaks her gadget (button released for a while)
            if (m_bubbleState == BubbleState.BUBBLE_ACTIVATING)
            {
                return;
            }
            BubbleBreak(true);
        }
        else
        {
            // Allway deny if we shoot more than 3 shots
            if (m_shotCounter < 3)
            {
                // At most three shots can be out at once: the counter rises per shot, and
                // UnlockNextBullet or BulletHit lower it, never below 0. The counter is tested
                // before the punk check, and normal Giana cannot shoot at all.
                if (!m_punk)
                {
                    return;
                }

                m_isShooting = true;

                StartShootingAnimation();

                m_shotCounter++;

                Managers.AudioPlayer.PlaySound("giana_shoot");

                Vector2 shotPosition = new Vector2();

                // The shot spawns 52 above her position (20 + 32) and 64 ahead in her facing
                // direction. At (500, 300) facing left it appears at (436, 248).
                shotPosition.y = (m_position.y - (20 + (32)));
                shotPosition.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? -(64) : (64));

                // Every fired shot is created with index 1, so each is named gianashot_1.
                // StartShoot receives 0 for left and 1 for right, and the bullet is then
                // registered with the level.
                GameObject gianaProjectile = CreateGianaShot(1);
                GianaShot newBullet = gianaProjectile.GetComponent<GianaShot>();
                
                newBullet.StartShoot(((m_direction == CharacterDirection.DIR_LEFT) ? 0 : 1), GetComponent<Character>(), 1);
                LevelObject newBulletLevelObject = gianaProjectile.GetComponent<LevelObject>();
                newBulletLevelObject.SetPosition(shotPosition);
           
                m_level.AddBullet(newBullet);
            }
        }
    }

    /// <summary>
    /// Instantiates the shot prefab under the same parent as Giana and names it gianashot_ plus the
    /// index. It returns null when the prefab was not loaded or Giana has no parent.
    /// </summary>
    private GameObject CreateGianaShot(int shotIndex)
    {
        if (ShotPrefab == null) {
            return null;
        }
        var parent = transform.parent;
        if (parent == null) {
            return null;
        }
        var shot = Object.Instantiate(ShotPrefab);
        shot.name = "gianashot_" + shotIndex;
        shot.transform.parent = parent.transform;
        return shot;
    }

    //--------------------------------------------------------------------------
    // Unlock next bullet
    //--------------------------------------------------------------------------
    public void UnlockNextBullet()
    {
        // Frees one of the three shot slots; the clamp keeps extra calls at 0.
        m_shotCounter = Mathf.Max(0, m_shotCounter - 1);
    }

    //------------------------------------------------------------------------------
    // Bullet hit
    //------------------------------------------------------------------------------
    public override void BulletHit()
    {
        // Releases a shot slot in the same way as UnlockNextBullet.
        m_shotCounter = Mathf.Max(0, m_shotCounter - 1);
    }

    //------------------------------------------------------------------------------
    // checks for sprinter achievement
    //------------------------------------------------------------------------------
    private void CheckForSprinterAchievement()
    {
        // Tracks where an uninterrupted run began. Leaving MOVE_NONE for anything but a turn, or
        // leaving MOVE_TURN for anything but standing, stores the current x; entering MOVE_NONE or
        // MOVE_TURN resets it to -1. The second switch runs after the first, so NONE to TURN ends
        // at -1, while WALK to RUN keeps the earlier start.
        if (m_sprinterAchievementLocked)
        {
            if (m_newMoveState != m_moveState)
            {
                switch (m_moveState)
                {
                case CharacterMoveState.MOVE_NONE:
                        if (m_newMoveState != CharacterMoveState.MOVE_TURN)
                        {
                        m_sprintStart = m_position.x;
                        }
                        break;
                case CharacterMoveState.MOVE_TURN:
                        if (m_newMoveState != CharacterMoveState.MOVE_NONE)
                        {
                        m_sprintStart = m_position.x;
                        }
                        break;
                }

                switch (m_newMoveState)
                {
            case CharacterMoveState.MOVE_NONE:
            case CharacterMoveState.MOVE_TURN:
                        m_sprintStart = -1;
                        break;
                }
            }
        }
    }

    //------------------------------------------------------------------------------
    // Gadget picked
    //------------------------------------------------------------------------------
    public void GadgetCollected(VendingMachine source)
    {
        Managers.AudioPlayer.PlaySound("gadget");
        // The gadget type cast to int selects the inventory slot. The Activate and Has methods
        // read soda at 0 and bubble gum at 1, so GadgetType values must match those slots. The
        // source machine is stored so the matching Activate call can report GadgetUsed, and that
        // gadget's key is made visible.
        m_inventory[(int)source.GetGadgetType()] = true;

        if (source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE)
        {
            Game.GetGame().SetKeyVisible((int)DPadKey.KEY_BUBBLE, true);
            m_bubbleMachineListener = source;
        }
        else
        {
            Game.GetGame().SetKeyVisible((int)DPadKey.KEY_SODA, true);
            m_sodaMachineListener = source;
        }

        Game.GetGame().SetKeyVisible(source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE ? (int)DPadKey.KEY_BUBBLE : (int)DPadKey.KEY_SODA, true);
    }

    /// <summary>
    /// Starts bubble gum only when no gadget is active, she stands on ground and slot 1 holds gum.
    /// It swaps in the bubble movement rates, which a hard BubbleBreak restores, resets stability
    /// and contact data, consumes the gum, hides the key and notifies the source machine. The
    /// bubble is then ACTIVATING, becomes READY when AnimationEnd sees the start clip end, and
    /// FLYING on a jump or move key.
    /// </summary>
    public void ActivateBubble()
    {
        if (!m_gadgetActive && ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND) && m_inventory[1] == true)
        {
            // start the gadget and reset the bubble stability
            m_gadgetActive = true;

            // core stuff: rebounding=immobilizing giana, bubbleState does not matter, because the
            // m_rebounding immediately breaks the bubble gum; therefore it also is deactivated
            m_rebounding = true;

            m_bubbleStability = BUBBLE_ENDURANCE;
            m_bubbleCollision = CollisionSpecs.COLLISION_NONE;
            m_bubbleBreaking = false;

            Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_BUBBLEHEAD);

            m_accelerationRate = BUBBLE_ACCELERATION_RATE;
            m_slowdownnRate = BUBBLE_SLOWDOWN_RATE;
            m_turnRate = BUBBLE_TURN_RATE;

            m_bubbleState = BubbleState.BUBBLE_ACTIVATING;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_start_left" : "bubble_start_right");
            m_bubbleFirstUp = true;

            Managers.AudioPlayer.PlaySound("giana_bubble_start");

            m_bubbleVerticalVelocity = 0.0f;
            m_blocked = false;

            // Movement is stopped so the inflate clip plays in place; MoveLeft and MoveRight
            // ignore input until the state leaves BUBBLE_ACTIVATING.
            SetMoveState(CharacterMoveState.MOVE_NONE);

            m_inventory[1] = false;

            Game.GetGame().SetKeyVisible((int)DPadKey.KEY_BUBBLE, false);
            m_bubbleMachineListener.GadgetUsed();
        }
    }

    /// <summary>
    /// Needs no active gadget, ground contact, no movement and soda in slot 0. Here only the start
    /// clip begins. AnimationEnd then moves SODA_ACTIVATING to SODA_LOOP and creates the jet,
    /// UpdateTimed ends the loop after 5000 ms, and AnimationEnd returns to SODA_INACTIVE and
    /// clears m_gadgetActive.
    /// </summary>
    public void ActivateSoda()
    {
        if (!m_gadgetActive && ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)  &&
             (m_moveState == CharacterMoveState.MOVE_NONE) && (m_inventory[0] == true))
        {
            m_gadgetActive = true;

            Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_ERFRISCHT);

            m_sodaState = SodaState.SODA_ACTIVATING;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "soda_start_left" : "soda_start_right");
            m_blocked = false;

            m_inventory[0] = false;

            Game.GetGame().SetKeyVisible((int)DPadKey.KEY_SODA, false);
            m_sodaMachineListener.GadgetUsed();
           
        }
    }

    //------------------------------------------------------------------------------
    // Called by animation manager when a animation is completed
    //------------------------------------------------------------------------------
    public override void AnimationEnd()
    {
        // Every switch below runs on each call, so one clip end can advance more than one of the
        // shooting, soda, bubble and form sequences; each reacts only to the phase it is currently
        // in.
        if (m_isShooting)
        {
            EndShootingAnimation();
        }

        // Check for fire death animations
        if ((m_dead == true) && (m_deathParam == (int)MessageParam.PARAM_DIE_FIRE))
        {
            // A fire death begins with die_fire_start in DeadlyCollision. Each later clip end
            // restarts the loop clip for the facing direction, as long as m_deathParam says fire.
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "die_fire_loop_left" : "die_fire_loop_right");
        }

        switch (m_sodaState)
        {
            case SodaState.SODA_ACTIVATING:
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "soda_loop_left" : "soda_loop_right");
                m_sodaState = SodaState.SODA_LOOP;

                m_sodaStartTime = Util.GetSystemTime();

                // The jet is created 86.4 above her, the offset UpdateTimed also keeps. The values
                // 15 when facing right and 165 when facing left mirror each other around 90. The
                // 5000 ms loop timer starts here, not at activation.
                m_sodaJet = SodaJet.Create(this.gameObject, new Vector2(m_position.x, m_position.y - 86.4f), m_direction == CharacterDirection.DIR_RIGHT ? 15 : 165);
                m_sodaJet.SetPosition(new Vector2(m_position.x, m_position.y - 86.4f));
               
                break;

            case SodaState.SODA_ENDING:
                m_gadgetActive = false;
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "stand_left" : "stand_right");
                m_sodaState = SodaState.SODA_INACTIVE;
                break;
        }

        switch (m_bubbleState)
        {
            // transition to flying
            case BubbleState.BUBBLE_ACTIVATING:
                StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "bubble_stand_left" : "bubble_stand_right");
                m_bubbleState = BubbleState.BUBBLE_READY;
                break;

            // bubble breaks
            case BubbleState.BUBBLE_BREAKING:
                // Break finished: the bubble becomes inactive and she is set falling. A held
                // direction key is reapplied through MoveLeft or MoveRight, which now take their
                // normal paths because the bubble state is inactive.
                m_blocked = false;
                CorrectPosition(0);
                m_bubbleState = BubbleState.BUBBLE_INACTIVE;
                SetState(CharacterState.STATE_FALLING);
                if (Game.GetGame().GetCurrentLevel().IsLeftKeyActive())
                {
                    MoveLeft();
                }
                else if (Game.GetGame().GetCurrentLevel().IsRightKeyActive())
                {
                    MoveRight();
                }
                break;
        }

        switch (m_gianaState)
        {
            case GianaState.STATE_TRANSITION_TO_PUNK:
                // The transition to punk completes here: the achievement is unlocked, punk is
                // committed to progress and to m_punk, the saved state is restored and the punk
                // clips are installed before the world unfreezes.
                Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_PUNKER);
                Game.GetGame().GetGameProgress().SetPunk(true);
                m_punk = true;
                m_state = m_stateBeforeTransition;
                m_gianaState = GianaState.STATE_NORMAL;
                SetAnimations();
                Game.GetGame().GetCurrentLevel().UnfreezeWorld();

                // Resuming movement: a held walk key restarts walking when she was standing or
                // facing the other way. If she was moving but no key is held, MoveStop runs;
                // otherwise the clip saved by StartTransition starts again. Facing right with left
                // held, for example, takes the first branch and turns her left.
                if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_RIGHT) &&
                    Game.GetGame().GetCurrentLevel().IsWalkingLeft() == true)
                {
                    MoveLeft();
                }
                else if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_LEFT) &&
                    Game.GetGame().GetCurrentLevel().IsWalkingRight() == true)
                {
                    MoveRight();
                }
                else if (m_moveState != CharacterMoveState.MOVE_NONE && !Game.GetGame().GetCurrentLevel().IsWalkingLeft() && !Game.GetGame().GetCurrentLevel().IsWalkingRight())
                {
                    MoveStop();
                }
                else
                {
                    StartAnimation(m_animationNameBeforeTransition);
                }
                break;

            case GianaState.STATE_TRANSITION_TO_NORMAL:
                //check if the character is transforming from punk shooting, if so, it
                //must go back to the corresponding normal state
                if (m_animationNameBeforeTransition.IndexOf("shoot") != -1)
                {
                    // The normal set defines no shoot keys, so a saved shoot key is mapped to the
                    // walk, stand or jump-start key it came from before being reused below.
                    if (m_animationNameBeforeTransition == "shoot_walk_left")
                    {
                        m_animationNameBeforeTransition = "left";
                    }
                    else if (m_animationNameBeforeTransition == "shoot_walk_right")
                    {
                        m_animationNameBeforeTransition = "right";
                    }                   
                    else if (m_animationNameBeforeTransition == "shoot_stand_left")
                    {
                        m_animationNameBeforeTransition = "stand_left";
                    }
                    else if (m_animationNameBeforeTransition == "shoot_stand_right")
                    {
                        m_animationNameBeforeTransition = "stand_right";
                    }
                    else if (m_animationNameBeforeTransition == "shoot_jump_left")
                    {
                        m_animationNameBeforeTransition = "jump_start_left";
                    }
                    else if (m_animationNameBeforeTransition == "shoot_jump_right")
                    {
                        m_animationNameBeforeTransition = "jump_start_right";
                    }
                }

                // Unlike the punk branch, this branch does not call SetAnimations, because
                // StartTransition already installed the normal clips when it dropped punk.
                m_state = m_stateBeforeTransition;
                m_gianaState = GianaState.STATE_NORMAL;
                Game.GetGame().GetCurrentLevel().UnfreezeWorld();

                if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_RIGHT) &&
                    Game.GetGame().GetCurrentLevel().IsWalkingLeft() == true)
                {
                    MoveLeft();
                }
                else if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_LEFT) &&
                    Game.GetGame().GetCurrentLevel().IsWalkingRight() == true)
                {
                    MoveRight();
                }
                else if (m_moveState != CharacterMoveState.MOVE_NONE && !Game.GetGame().GetCurrentLevel().IsWalkingLeft() && !Game.GetGame().GetCurrentLevel().IsWalkingRight())
                {
                    MoveStop();
                }
                else
                {
                    StartAnimation(m_animationNameBeforeTransition);
                }

                // After she resumes, the base deadly collision runs with PARAM_DIE_COLLISION. It
                // bypasses the override in this class, so neither the punk check nor the death
                // sequence here runs again.
                base.DeadlyCollision((int)MessageParam.PARAM_DIE_COLLISION);

                break;

            case GianaState.STATE_DIE_WATER:
                // Water death: when die_water ends, the timer restarts from now, so UpdateTimed
                // waits a further 2000 ms. STATE_NORMAL lets the death velocity move her from then
                // on.
                SetState(CharacterState.STATE_INACTIVE);
                m_deathTimer = Util.GetSystemTime();
                m_gianaState = GianaState.STATE_NORMAL;
                break;
        }
    }
    //------------------------------------------------------------------------------
    // Deadly Collision occured
    //------------------------------------------------------------------------------
    public override void DeadlyCollision(int param)
    {
        // Ignored when she is already dead or while the HERO_BLINKING bit is set in m_heroState. A
        // ready or flying bubble absorbs the hit with a hard break plus the base handling. A punk
        // gets the base handling and then loses punk through StartTransition. Otherwise the death
        // sequence below runs.
        if (m_dead == true || (m_heroState & HERO_BLINKING)==HERO_BLINKING)
        {
            return;
        }
        m_deathParam = param;

        if( (m_bubbleState == BubbleState.BUBBLE_FLYING) || (m_bubbleState == BubbleState.BUBBLE_READY) )
        {
            BubbleBreak(true);
            base.DeadlyCollision(param);
        }
        else
        {
            if (IsPunk())
            {
                base.DeadlyCollision(param);
                StartTransition();
            }
            else
            {
                // stop using the gadget
                if (m_sodaState != SodaState.SODA_INACTIVE)
                {
                    // Any soda phase is cancelled, and the jet is released if it exists; in
                    // SODA_ACTIVATING no jet has been created yet.
                    m_sodaState = SodaState.SODA_INACTIVE;
                    if(m_sodaJet != null)
                    {
                        m_sodaJet.Hide();
                        m_sodaJet.Release();
                        m_sodaJet = null;
                    }
                 }

                // Reset punk
                m_game.GetGameProgress().SetPunk(false);

                Managers.AudioPlayer.PlaySound("giana_loose_life");

                // Death sequence: collisions off, m_dead set, the hop velocity loaded from
                // m_startDeathJumpVelocity, the inactive state, the fire or normal death clip, and
                // the timer UpdateTimed uses to restart 2000 ms later.
                SetColliding(false);
                m_dead = true;

                m_currentDeathJumpVelocity = m_startDeathJumpVelocity;

                // death state, don't do anything
                SetState(CharacterState.STATE_INACTIVE);

                if (param == (int)MessageParam.PARAM_DIE_FIRE)
                {
                    StartAnimation("die_fire_start");
                }
                else
                {
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "die_left" : "die_right");
                }
                m_deathTimer = Util.GetSystemTime();

                // Make sure we are always in front no matter what.
                m_ZOrder = GfxManager.ZPOS_HERO_DEAD;
            }
        }
    }

    //------------------------------------------------------------------------------
    // Called when something happens with our hero.
    //------------------------------------------------------------------------------
    public override void OnHeroEvent(HeroEvent heroEvent)
    {
        // Generic kills raise the kill count, and kills by jumping unlock one achievement. Bounces
        // unlock by m_bounceCount: a count of 2 unlocks one achievement, and 3 or more unlocks all
        // three checked here.
        switch (heroEvent)
        {
            case HeroEvent.HERO_EVENT_ENEMY_KILLED:
                m_game.GetGameProgress().GetAchievementsManager().IncreaseKillCount();
                break;
            case HeroEvent.HERO_EVENT_ENEMY_KILLED_BY_JUMP:
                m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_GUTERFLUG);
                break;
            case HeroEvent.HERO_EVENT_BOUNCE_OFF_ENEMY:
                if (m_bounceCount >= 2)
                {
                    m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_GEMISCHTESDOPPEL);
                }
                if (m_bounceCount >= 3)
                {
                    m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_FLUMMI);
                }
                if (m_bounceCount >= 3)
                {
                    m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_COMBOKILLER);
                }
                break;
        }
    }

    /// <summary>
    /// Boarding forces STATE_GROUND, while leaving only clears the flag. While the flag is set,
    /// CheckGravity returns false.
    /// </summary>
    public void SetOnElevator(bool status)
    {
        if (status==true)
        {
            SetState(CharacterState.STATE_GROUND);
        }
        m_onElevator = status;
    }

    public bool IsRidingElevator()
    {
        return m_onElevator;
    }

    /// <summary>
    /// Slot 0 is the soda: GadgetCollected fills it and ActivateSoda empties it.
    /// </summary>
    public bool HasSoda()
    {
        return m_inventory[0];
    }

    /// <summary>
    /// Slot 1 is the bubble gum: GadgetCollected fills it and ActivateBubble empties it.
    /// </summary>
    public bool HasBubbleGum()
    {
        return m_inventory[1];
    }

    //------------------------------------------------------------------------------
    // Called when we collide with a game object.
    //------------------------------------------------------------------------------
    protected override void CollisionWithGameObject( LevelObject LevelgameObject, Rect gameObjectRect)
    {
        // Touching an enemy with the bubble ready or flying pops the bubble and runs the base
        // deadly collision directly, skipping this class's DeadlyCollision and its punk and death
        // handling. Every other contact goes to the base handler.
        if ((LevelgameObject.GetFlags() & LevelObject.GAMEOBJ_FLAG_ENEMY) == LevelObject.GAMEOBJ_FLAG_ENEMY &&
            (m_bubbleState == BubbleState.BUBBLE_READY || m_bubbleState == BubbleState.BUBBLE_FLYING))
        {
            BubbleBreak(true);
            base.DeadlyCollision((int)MessageParam.PARAM_DIE_COLLISION); // break soap as well
        }
        else
        {
            base.CollisionWithGameObject(LevelgameObject, gameObjectRect);
        }
    }

    

    //------------------------------------------------------------------------------
    // Updates the animations for punk and normal
    //------------------------------------------------------------------------------
    private void SetAnimations()
    {
        // Maps the logical clip keys used across this class to normal_ or punk_ clip names and
        // selects sprite set 0 or 1 to match m_punk. Only the punk set defines the shoot keys and
        // only the normal set defines the fire death keys. It has to run again after m_punk
        // changes, as StartTransition and AnimationEnd do.
        GlobalAnimSet gas = GetComponent<GlobalAnimSet>();

        if (m_punk == false)
        {
            SetCurrentAnimSpriteIndex(0);

            // normal set
            gas.SetAnimName("left", "normal_l_walk");
            gas.SetAnimName("right", "normal_r_walk");
            gas.SetAnimName("stand_left", "normal_l_stand");
            gas.SetAnimName("stand_right", "normal_r_stand");
            gas.SetAnimName("run_left", "normal_l_run");
            gas.SetAnimName("run_right", "normal_r_run");
            gas.SetAnimName("turn_left", "normal_l_turn");
            gas.SetAnimName("turn_right", "normal_r_turn");
            gas.SetAnimName("jump_start_left", "normal_l_jump_start");
            gas.SetAnimName("jump_start_right", "normal_r_jump_start");
            gas.SetAnimName("jump_loop_left", "normal_l_jump_loop");
            gas.SetAnimName("jump_loop_right", "normal_r_jump_loop");
            gas.SetAnimName("fall_start_obstacle_left", "normal_l_fall_start_obstacle");
            gas.SetAnimName("fall_start_obstacle_right", "normal_r_fall_start_obstacle");
            gas.SetAnimName("fall_start_left", "normal_l_fall_start");
            gas.SetAnimName("fall_start_right", "normal_r_fall_start");
            gas.SetAnimName("fall_loop_left", "normal_l_fall_loop");
            gas.SetAnimName("fall_loop_right", "normal_r_fall_loop");
            gas.SetAnimName("die_left", "normal_l_die");
            gas.SetAnimName("die_right", "normal_r_die");
            gas.SetAnimName("die_water_left", "normal_l_die_water");
            gas.SetAnimName("die_water_right", "normal_r_die_water");
            gas.SetAnimName("die_fire_start", "normal_l_die_fire_start");
            gas.SetAnimName("die_fire_loop_left", "normal_l_die_fire_loop");
            gas.SetAnimName("die_fire_loop_right", "normal_r_die_fire_loop");
            gas.SetAnimName("look_up_right", "normal_r_watch_up");
            gas.SetAnimName("look_up_left", "normal_l_watch_up");
            gas.SetAnimName("look_down_left", "normal_l_watch_down");
            gas.SetAnimName("look_down_right", "normal_r_watch_down");

            // bubble set
            gas.SetAnimName("bubble_start_left", "normal_l_bubble_start");
            gas.SetAnimName("bubble_stand_left", "normal_l_bubble_stand");
            gas.SetAnimName("bubble_fly_left", "normal_l_bubble_fly");
            gas.SetAnimName("bubble_break_left", "normal_l_bubble_break");
            gas.SetAnimName("bubble_look_up_left", "normal_l_bubble_fly_watch_up");
            gas.SetAnimName("bubble_look_down_left", "normal_l_bubble_fly_watch_down");
            gas.SetAnimName("bubble_start_right", "normal_r_bubble_start");
            gas.SetAnimName("bubble_stand_right", "normal_r_bubble_stand");
            gas.SetAnimName("bubble_fly_right", "normal_r_bubble_fly");
            gas.SetAnimName("bubble_break_right", "normal_r_bubble_break");
            gas.SetAnimName("bubble_look_up_right", "normal_r_bubble_fly_watch_up");
            gas.SetAnimName("bubble_look_down_right", "normal_r_bubble_fly_watch_down");

            // soda set
            gas.SetAnimName("soda_start_left", "normal_l_sodajet_start");
            gas.SetAnimName("soda_loop_left", "normal_l_sodajet_loop");
            gas.SetAnimName("soda_end_left", "normal_l_sodajet_end");
            gas.SetAnimName("soda_start_right", "normal_r_sodajet_start");
            gas.SetAnimName("soda_loop_right", "normal_r_sodajet_loop");
            gas.SetAnimName("soda_end_right", "normal_r_sodajet_end");
        }
        else
        {
            // The punk set has the same keys as the normal set except the three fire death keys,
            // plus the six shoot keys that StartShootingAnimation uses.
            SetCurrentAnimSpriteIndex(1);

            // punk set
            gas.SetAnimName("left", "punk_l_walk");
            gas.SetAnimName("right", "punk_r_walk");
            gas.SetAnimName("stand_left", "punk_l_stand");
            gas.SetAnimName("stand_right", "punk_r_stand");
            gas.SetAnimName("run_left", "punk_l_run");
            gas.SetAnimName("run_right", "punk_r_run");
            gas.SetAnimName("turn_left", "punk_l_turn");
            gas.SetAnimName("turn_right", "punk_r_turn");
            gas.SetAnimName("jump_start_left", "punk_l_jump_start");
            gas.SetAnimName("jump_start_right", "punk_r_jump_start");
            gas.SetAnimName("jump_loop_left", "punk_l_jump_loop");
            gas.SetAnimName("jump_loop_right", "punk_r_jump_loop");
            gas.SetAnimName("fall_start_left", "punk_l_fall_start");
            gas.SetAnimName("fall_start_right", "punk_r_fall_start");
            gas.SetAnimName("fall_start_obstacle_left", "punk_l_fall_start_obstacle");
            gas.SetAnimName("fall_start_obstacle_right", "punk_r_fall_start_obstacle");
            gas.SetAnimName("fall_loop_left", "punk_l_fall_loop");
            gas.SetAnimName("fall_loop_right", "punk_r_fall_loop");
            gas.SetAnimName("die_left", "punk_l_die");
            gas.SetAnimName("die_right", "punk_r_die");
            gas.SetAnimName("die_water_left", "punk_l_die_water");
            gas.SetAnimName("die_water_right", "punk_r_die_water");
            gas.SetAnimName("shoot_stand_left", "punk_l_shoot_stand");
            gas.SetAnimName("shoot_stand_right", "punk_r_shoot_stand");
            gas.SetAnimName("shoot_walk_left", "punk_l_shoot_walk");
            gas.SetAnimName("shoot_walk_right", "punk_r_shoot_walk");
            gas.SetAnimName("shoot_jump_left", "punk_l_shoot_jump");
            gas.SetAnimName("shoot_jump_right", "punk_r_shoot_jump");
            gas.SetAnimName("look_up_right", "punk_r_watch_up");
            gas.SetAnimName("look_up_left", "punk_l_watch_up");
            gas.SetAnimName("look_down_left", "punk_l_watch_down");
            gas.SetAnimName("look_down_right", "punk_r_watch_down");

            // bubble set
            gas.SetAnimName("bubble_start_left", "punk_l_bubble_start");
            gas.SetAnimName("bubble_stand_left", "punk_l_bubble_stand");
            gas.SetAnimName("bubble_fly_left", "punk_l_bubble_fly");
            gas.SetAnimName("bubble_break_left", "punk_l_bubble_break");
            gas.SetAnimName("bubble_look_up_left", "punk_l_bubble_fly_watch_up");
            gas.SetAnimName("bubble_look_down_left", "punk_l_bubble_fly_watch_down");
            gas.SetAnimName("bubble_start_right", "punk_r_bubble_start");
            gas.SetAnimName("bubble_stand_right", "punk_r_bubble_stand");
            gas.SetAnimName("bubble_fly_right", "punk_r_bubble_fly");
            gas.SetAnimName("bubble_break_right", "punk_r_bubble_break");
            gas.SetAnimName("bubble_look_up_right", "punk_r_bubble_fly_watch_up");
            gas.SetAnimName("bubble_look_down_right", "punk_r_bubble_fly_watch_down");

            // soda set
            gas.SetAnimName("soda_start_left", "punk_l_sodajet_start");
            gas.SetAnimName("soda_loop_left", "punk_l_sodajet_loop");
            gas.SetAnimName("soda_end_left", "punk_l_sodajet_end");
            gas.SetAnimName("soda_start_right", "punk_r_sodajet_start");
            gas.SetAnimName("soda_loop_right", "punk_r_sodajet_loop");
            gas.SetAnimName("soda_end_right", "punk_r_sodajet_end");
        }
    }
}
