/*
 * Runs a boss enemy as a state machine over DragonState. Each frame, UpdateTimed calls
 * DoGameplayStep, which runs the Update handler of the current state. SetDragonState runs the old
 * state's Leave handler, records that state in m_lastDragonState, then runs the new state's Enter
 * handler. Parse turns level XML into DragonParameters, and Activate starts the fight by moving
 * from DS_WAIT to DS_WALK. Hits arrive through SendMessage, timed transitions come from the Update
 * handlers and animation-timed ones from AnimationEnd, while flight behaviour follows a small text
 * script in flyActionOrder.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Dragon : Enemy
{
	public enum DragonState
	{
		DS_WAIT,
		DS_WALK,
		DS_WALK_SHOOT,
		DS_WALK_TURN,
		DS_WALK_HIT,
		DS_LIFT_OFF,
		DS_LAND,
		DS_FLY_UP,
		DS_FLY,
		DS_FLY_DOWN,
		DS_FLY_TURN,
		DS_FLY_HIT,
		DS_FLY_SHOOT_UNAIMED,
		DS_FLY_SHOOT_AIMED,
		DS_SWOOP_ATTACK,
		DS_FLY_AWAY,
		DS_DIE,
		DS_DEAD
	}
	public enum FlightActions
	{
		FA_SHOOT_UNAIMED,
		FA_SHOOT_AIMED,
		FA_SWOOP,
		FA_WAIT,
		FA_LAND,
		FA_NONE
	}
	/// <summary>
	/// Per-instance tuning filled by Parse and stored by SetParameters. After Parse the time fields
	/// hold milliseconds, though the XML gives seconds, and hitPoints is decremented in place as
	/// the dragon takes hits.
	/// </summary>
	public struct DragonParameters
	{
		public int hitPoints;
		public bool vulnerableToShots;
		public bool canDie;
		public bool isClassicModeEndBoss;
		public float walkSpeed;
		public bool walkChaseGiana;
		public int walkTurnDelay;
		public bool walkFireBreath;
		public int walkFireBreathCoolDown;
		public int walkFireBreathCoolDownAfterHit;
		public int walkDuration;
		public int hitsBeforeFlight;
		public bool canFly;
		/// <summary>
		/// x is the horizontal cruise speed in DS_FLY; y is the climb and descent speed used by
		/// DS_FLY_UP, DS_FLY_DOWN and DS_FLY_AWAY.
		/// </summary>
		public Vector2 flightSpeed;
		public int flyDuration;
		/// <summary>
		/// Space-separated script read by GetNextFlightAction: A is an aimed shot, L lands, S
		/// swoops, U fires an unaimed volley and W followed by seconds waits. Any other letter
		/// lands, and so does reaching the end of the script.
		/// </summary>
		public string flyActionOrder;
		/// <summary>
		/// Shot count for ShootUnaimed. Indexes 0 to 4 get distinct sideways spreads, and any
		/// further shots keep an x of 0.
		/// </summary>
		public int flyNumUnaimedShots;
		public bool classicmodeEndBoss;
	}
	public Dragon.DragonParameters m_params;
	/// <summary>
	/// Change this only through SetDragonState; writing it directly skips the Leave and Enter
	/// handlers.
	/// </summary>
	public Dragon.DragonState m_dragonState;
	/// <summary>
	/// State held before the latest transition. DS_FLY_TURN and DS_FLY_HIT read it to decide where
	/// to return, and DS_SWOOP_ATTACK reads it to tell a fresh swoop from a resumed one.
	/// </summary>
	public Dragon.DragonState m_lastDragonState;
	/// <summary>
	/// Y of the floor the dragon walks on. Y grows downward here, since climbing subtracts from y,
	/// so with m_flightHeight at 340 the cruise level is 1024 - 340 = 684.
	/// </summary>
	private float m_groundLevel;
	/// <summary>
	/// Guards each shooting state so its projectile is spawned once: either after animation frame 3
	/// in Update or, if that frame was never seen, in AnimationEnd.
	/// </summary>
	private bool m_projectileFired;
	private bool m_isClassicModeEndboss;
	/// <summary>
	/// Milliseconds Giana may stay behind a chasing dragon before it turns around.
	/// </summary>
	private float m_walkTurnDelayTimer;
	/// <summary>
	/// Counts down in milliseconds; the walking fire breath is allowed only once it drops below
	/// zero.
	/// </summary>
	private int m_walkFireBreathTimer;
	/// <summary>
	/// Milliseconds spent in DS_WALK since the last landing, compared with walkDuration to trigger
	/// lift-off.
	/// </summary>
	private int m_walkTimer;
	/// <summary>
	/// Hits since the dragon last lifted off or landed, compared with hitsBeforeFlight after a
	/// walking hit.
	/// </summary>
	private int m_hitsTakenInCurrentState;
	/// <summary>
	/// Accumulates only while in DS_FLY itself, so time spent shooting, swooping, turning or being
	/// hit does not count toward flyDuration.
	/// </summary>
	private float m_flyTimer;
	/// <summary>
	/// Index of the next unread character in flyActionOrder. It is reset to 0 on every lift-off, so
	/// each flight replays the script from the start.
	/// </summary>
	private int m_flightActionInstructionPointer;
	public Dragon.FlightActions m_currentFlightAction;
	/// <summary>
	/// Milliseconds left of the current W action; it is decremented on every DS_FLY frame.
	/// </summary>
	private int m_currentFlightActionTimer;
	/// <summary>
	/// Height above m_groundLevel at which level flight and swoops start.
	/// </summary>
	private float m_flightHeight;
	/// <summary>
	/// Set when an aimed shot begins, so the shot goes where Giana was then, not where she is when
	/// it fires.
	/// </summary>
	private Vector2 m_aimedShotTarget;
	private float m_swoopXSpeed;
	/// <summary>
	/// Full swoop length in milliseconds; m_swoopTimer counts up toward it.
	/// </summary>
	private float m_swoopTime;
	private int m_swoopTimer;
	/// <summary>
	/// Maps swoop progress from 0 to 1 onto the depth below flight level, as a fraction of
	/// m_flightHeight.
	/// </summary>
	private SimpleLookupTable m_swoopLookUp = new SimpleLookupTable();
	/// <summary>
	/// Set once the dragon is dead; makes CheckCollisionsLeftRight ignore walls so the dragon can
	/// walk off.
	/// </summary>
	private bool m_runAway;
	/// <summary>
	/// One-shot guard so the level exit in DS_FLY_AWAY runs once, even though the dragon keeps
	/// climbing afterwards.
	/// </summary>
	private bool m_transferringToMap;
	private Giana m_Giana;
	/// <summary>
	/// True while hits are ignored. It runs from SetCollision(false) until InvurneableKeeper runs,
	/// 2 seconds after SetCollision(true).
	/// </summary>
	public bool Invurnable;
	/// <summary>
	/// System time at which the current blink started; UpdateTimed derives the fade from it.
	/// </summary>
	private float m_timer1;
	public bool Blink;
	/// <summary>
	/// Resets all runtime state, builds the swoop curve and shows the standing pose without running
	/// any Enter handler. The dragon then idles in DS_WAIT until Activate.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		this.m_dragonState = Dragon.DragonState.DS_WAIT;
		this.m_lastDragonState = Dragon.DragonState.DS_WAIT;
		this.m_groundLevel = 1024f;
		this.m_flightHeight = 340f;
		this.m_projectileFired = false;
		this.m_walkTurnDelayTimer = 0f;
		this.m_walkFireBreathTimer = 0;
		this.m_walkTimer = 0;
		this.m_hitsTakenInCurrentState = 0;
		this.m_flyTimer = 0f;
		this.m_flightActionInstructionPointer = 0;
		this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
		this.m_currentFlightActionTimer = 0;
		this.m_aimedShotTarget = default(Vector2);
		this.m_swoopXSpeed = 90f;
		this.m_swoopTime = 3000f;
		this.m_swoopTimer = 0;
		this.m_runAway = false;
		this.m_transferringToMap = false;
		// Zero horizontal velocity for the base class, since every state handler moves the dragon
		// with SetPosition instead.
		this.m_maxHorizontalVelocity = 0f;
		// Depth rises to 1 over the first 20% of the swoop, holds until 70%, then climbs back by
		// 100%. With linear interpolation, 7.5% progress (225 ms of 3000) gives 0.625, which puts
		// the dragon 0.625 * 340 = 212.5 below flight level.
		this.m_swoopLookUp.AddPair(0f, 0f);
		this.m_swoopLookUp.AddPair(0.05f, 0.5f);
		this.m_swoopLookUp.AddPair(0.1f, 0.75f);
		this.m_swoopLookUp.AddPair(0.15f, 0.85f);
		this.m_swoopLookUp.AddPair(0.2f, 1f);
		this.m_swoopLookUp.AddPair(0.7f, 1f);
		this.m_swoopLookUp.AddPair(0.85f, 0.85f);
		this.m_swoopLookUp.AddPair(0.9f, 0.75f);
		this.m_swoopLookUp.AddPair(0.95f, 0.5f);
		this.m_swoopLookUp.AddPair(1f, 0f);
		this.m_swoopLookUp.Calculate(SimpleLookupTable.InterpolationMethod.LINEAR);
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "stand_left" : "stand_right");
		// Cached player reference used by the chase, fire breath and aimed-shot logic. It is set
		// here, so Start must run before any of those.
		this.m_Giana = base.m_level.m_giana;
	}
	/// <summary>
	/// Reads optional XML properties and falls back to built-in defaults for any that are missing,
	/// then hands the result to SetParameters. Flags that default to false need exactly "true";
	/// walk_shoot and can_fly default to true and turn off only on exactly "false".
	/// </summary>
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		string hitPointsText = base.ParseXmlProperty(node, "hitpoints");
		string vulnerableText = base.ParseXmlProperty(node, "vulnerable_to_shots");
		string canDieText = base.ParseXmlProperty(node, "can_die");
		string walkSpeedText = base.ParseXmlProperty(node, "walk_speed");
		string chaseText = base.ParseXmlProperty(node, "walk_chasegiana");
		string turnDelayText = base.ParseXmlProperty(node, "walk_turndelay");
		string walkShootText = base.ParseXmlProperty(node, "walk_shoot");
		string shootCoolDownText = base.ParseXmlProperty(node, "walk_shoot_cooldown");
		string shootCoolDownAfterHitText = base.ParseXmlProperty(node, "walk_shoot_cd_afterhit");
		string walkDurationText = base.ParseXmlProperty(node, "walk_duration");
		string hitsBeforeFlightText = base.ParseXmlProperty(node, "walk_hits_before_flight");
		string canFlyText = base.ParseXmlProperty(node, "can_fly");
		string flySpeedXText = base.ParseXmlProperty(node, "fly_speed_x");
		string flySpeedYText = base.ParseXmlProperty(node, "fly_speed_y");
		string flyDurationText = base.ParseXmlProperty(node, "fly_duration");
		string actionScriptText = base.ParseXmlProperty(node, "fly_actionscript");
		string unaimedShotsText = base.ParseXmlProperty(node, "fly_num_unaimed_shots");
		string classicEndBossText = base.ParseXmlProperty(node, "classicmode_endboss");
		Dragon.DragonParameters parameters = default(Dragon.DragonParameters);
		// Convert.ToInt32 here uses the current culture and ToFloat reads a dot or a comma under
		// every culture; both throw on text that isn't a number. The action script parser below
		// uses the invariant culture.
		parameters.hitPoints = ((hitPointsText != null) ? Convert.ToInt32(hitPointsText) : 10);
		parameters.vulnerableToShots = (vulnerableText != null && vulnerableText == "true");
		parameters.canDie = (canDieText != null && canDieText == "true");
		parameters.walkSpeed = ((walkSpeedText != null) ? walkSpeedText.ToFloat() : 60f);
		parameters.walkChaseGiana = (chaseText != null && chaseText == "true");
		// Seconds become milliseconds: a walk_turndelay of "0.5" becomes 500.
		parameters.walkTurnDelay = ((turnDelayText != null) ? ((int)(1000f * turnDelayText.ToFloat())) : 1000);
		parameters.walkFireBreath = (walkShootText == null || !(walkShootText == "false"));
		parameters.walkFireBreathCoolDown = ((shootCoolDownText != null) ? ((int)(1000f * shootCoolDownText.ToFloat())) : 6000);
		parameters.walkFireBreathCoolDownAfterHit = ((shootCoolDownAfterHitText != null) ? ((int)(1000f * shootCoolDownAfterHitText.ToFloat())) : 1000);
		// walk_duration and fly_duration are read as whole seconds, so "20" becomes 20000 ms.
		parameters.walkDuration = ((walkDurationText != null) ? (1000 * Convert.ToInt32(walkDurationText)) : 20000);
		parameters.hitsBeforeFlight = ((hitsBeforeFlightText != null) ? Convert.ToInt32(hitsBeforeFlightText) : 2);
		parameters.canFly = (canFlyText == null || !(canFlyText == "false"));
		parameters.flightSpeed.x = ((flySpeedXText != null) ? flySpeedXText.ToFloat() : 60f);
		parameters.flightSpeed.y = ((flySpeedYText != null) ? flySpeedYText.ToFloat() : 60f);
		parameters.flyDuration = ((flyDurationText != null) ? (1000 * Convert.ToInt32(flyDurationText)) : 20000);
		// The default script swoops, waits 1 s, fires a volley, waits 3 s, fires again, waits 3 s,
		// fires an aimed shot, waits 3 s, swoops and waits 1 s. It then reaches the end and lands,
		// unless flyDuration ran out first.
		parameters.flyActionOrder = ((actionScriptText != null) ? actionScriptText : "S W1 U W3 U W3 A W3 S W1");
		parameters.flyNumUnaimedShots = ((unaimedShotsText != null) ? Convert.ToInt32(unaimedShotsText) : 3);
		parameters.classicmodeEndBoss = (classicEndBossText != null && classicEndBossText == "true");
		this.SetParameters(parameters);
	}
	/// <summary>
	/// delta is subtracted from and compared with the millisecond timers, so it is treated as
	/// milliseconds throughout.
	/// </summary>
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		if (this.Blink)
		{
			// With d as the system time elapsed since the blink started, fade = |1 - 2d/1600|: 1
			// at d = 0, 0 at d = 800, 1 again at d = 1600 and 1.5 at d = 2000. RGB uses half of
			// fade, so the sprite darkens and fades out, then returns.
			float fade = (this.m_timer1 - Util.GetSystemTime()) / 1600f;
			fade = Mathf.Abs(1f + fade * 2f);
			base.SetColor(new Color(0.5f * fade, 0.5f * fade, 0.5f * fade, fade * 1f));
		}
		// Gameplay runs every frame after the base update and the blink colour, whatever the
		// state.
		this.DoGameplayStep(delta);
	}
	/// <summary>
	/// Walls turn the dragon only in DS_WALK, DS_FLY and DS_SWOOP_ATTACK; in other states the
	/// result is returned with no state change. A swoop that hits a wall becomes a fly turn, and
	/// because m_lastDragonState then holds DS_SWOOP_ATTACK, the turn resumes the swoop.
	/// </summary>
	protected override bool CheckCollisionsLeftRight()
	{
		if (this.m_runAway)
		{
			return false;
		}
		bool collided = base.CheckCollisionsLeftRight();
		if (collided)
		{
			switch (this.m_dragonState)
			{
			case Dragon.DragonState.DS_FLY:
				this.SetDragonState(Dragon.DragonState.DS_FLY_TURN);
				break;
			case Dragon.DragonState.DS_WALK:
				this.SetDragonState(Dragon.DragonState.DS_WALK_TURN);
				break;
			case Dragon.DragonState.DS_SWOOP_ATTACK:
				this.SetDragonState(Dragon.DragonState.DS_FLY_TURN);
				break;
			}
		}
		return collided;
	}
	/// <summary>
	/// Gravity is off, so the state handlers alone set the dragon's height.
	/// </summary>
	protected override bool CheckGravity()
	{
		return false;
	}
	/// <summary>
	/// Only message 1 with param 3 counts as a hit. All other messages are ignored, and the base
	/// implementation is not called.
	/// </summary>
	public override void SendMessage(int message, int param)
	{
		if (message == 1 && param == 3)
		{
			this.OnHitByGiana();
		}
	}
	/// <summary>
	/// Stores a copy of the struct and primes the timers. The first fire breath then waits
	/// walkFireBreathCoolDownAfterHit, and the first chase turn waits walkTurnDelay.
	/// </summary>
	public void SetParameters(Dragon.DragonParameters parameters)
	{
		this.m_params = parameters;
		this.m_walkFireBreathTimer = this.m_params.walkFireBreathCoolDownAfterHit;
		this.m_walkTurnDelayTimer = (float)this.m_params.walkTurnDelay;
	}
	/// <summary>
	/// Dispatches one frame to the current state's Update handler. Several handlers are empty
	/// because those states end only through AnimationEnd.
	/// </summary>
	private void DoGameplayStep(int delta)
	{
		switch (this.m_dragonState)
		{
		case Dragon.DragonState.DS_WAIT:
			this.DoGameplayStep_Wait_Update(delta);
			break;
		case Dragon.DragonState.DS_WALK:
			this.DoGameplayStep_Walk_Update(delta);
			break;
		case Dragon.DragonState.DS_WALK_TURN:
			this.DoGameplayStep_Walk_Turn_Update(delta);
			break;
		case Dragon.DragonState.DS_WALK_SHOOT:
			this.DoGameplayStep_Walk_Shoot_Update(delta);
			break;
		case Dragon.DragonState.DS_WALK_HIT:
			this.DoGameplayStep_Walk_Hit_Update(delta);
			break;
		case Dragon.DragonState.DS_LIFT_OFF:
			this.DoGameplayStep_LiftOff_Update(delta);
			break;
		case Dragon.DragonState.DS_LAND:
			this.DoGameplayStep_Land_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_UP:
			this.DoGameplayStep_FlyUp_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY:
			this.DoGameplayStep_Fly_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_DOWN:
			this.DoGameplayStep_FlyDown_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_TURN:
			this.DoGameplayStep_Fly_Turn_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_HIT:
			this.DoGameplayStep_Fly_Hit_Update(delta);
			break;
		case Dragon.DragonState.DS_SWOOP_ATTACK:
			this.DoGameplayStep_SwoopAttack_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_UNAIMED:
			this.DoGameplayStep_Fly_ShootUnaimed_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_AIMED:
			this.DoGameplayStep_Fly_ShootAimed_Update(delta);
			break;
		case Dragon.DragonState.DS_FLY_AWAY:
			this.DoGameplayStep_FlyAway_Update(delta);
			break;
		case Dragon.DragonState.DS_DIE:
			this.DoGameplayStep_Die_Update(delta);
			break;
		case Dragon.DragonState.DS_DEAD:
			this.DoGameplayStep_Dead_Update(delta);
			break;
		}
	}
	/// <summary>
	/// Order matters here. The old state's Leave handler runs before m_dragonState changes, so the
	/// turn handlers flip m_direction before the next Enter handler picks a left or right
	/// animation. Passing the current state again re-runs its Leave and Enter handlers and sets
	/// m_lastDragonState to that same state.
	/// </summary>
	private void SetDragonState(Dragon.DragonState state)
	{
		switch (this.m_dragonState)
		{
		case Dragon.DragonState.DS_WAIT:
			this.DoGameplayStep_Wait_Leave();
			break;
		case Dragon.DragonState.DS_WALK:
			this.DoGameplayStep_Walk_Leave();
			break;
		case Dragon.DragonState.DS_WALK_TURN:
			this.DoGameplayStep_Walk_Turn_Leave();
			break;
		case Dragon.DragonState.DS_WALK_SHOOT:
			this.DoGameplayStep_Walk_Shoot_Leave();
			break;
		case Dragon.DragonState.DS_WALK_HIT:
			this.DoGameplayStep_Walk_Hit_Leave();
			break;
		case Dragon.DragonState.DS_LIFT_OFF:
			this.DoGameplayStep_LiftOff_Leave();
			break;
		case Dragon.DragonState.DS_LAND:
			this.DoGameplayStep_Land_Leave();
			break;
		case Dragon.DragonState.DS_FLY_UP:
			this.DoGameplayStep_FlyUp_Leave();
			break;
		case Dragon.DragonState.DS_FLY:
			this.DoGameplayStep_Fly_Leave();
			break;
		case Dragon.DragonState.DS_FLY_DOWN:
			this.DoGameplayStep_FlyDown_Leave();
			break;
		case Dragon.DragonState.DS_FLY_TURN:
			this.DoGameplayStep_Fly_Turn_Leave();
			break;
		case Dragon.DragonState.DS_FLY_HIT:
			this.DoGameplayStep_Fly_Hit_Leave();
			break;
		case Dragon.DragonState.DS_SWOOP_ATTACK:
			this.DoGameplayStep_SwoopAttack_Leave();
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_UNAIMED:
			this.DoGameplayStep_Fly_ShootUnaimed_Leave();
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_AIMED:
			this.DoGameplayStep_Fly_ShootAimed_Leave();
			break;
		case Dragon.DragonState.DS_FLY_AWAY:
			this.DoGameplayStep_FlyAway_Leave();
			break;
		case Dragon.DragonState.DS_DIE:
			this.DoGameplayStep_Die_Leave();
			break;
		case Dragon.DragonState.DS_DEAD:
			this.DoGameplayStep_Dead_Leave();
			break;
		}
		this.m_lastDragonState = this.m_dragonState;
		this.m_dragonState = state;
		switch (this.m_dragonState)
		{
		case Dragon.DragonState.DS_WAIT:
			this.DoGameplayStep_Wait_Enter();
			break;
		case Dragon.DragonState.DS_WALK:
			this.DoGameplayStep_Walk_Enter();
			break;
		case Dragon.DragonState.DS_WALK_TURN:
			this.DoGameplayStep_Walk_Turn_Enter();
			break;
		case Dragon.DragonState.DS_WALK_SHOOT:
			this.DoGameplayStep_Walk_Shoot_Enter();
			break;
		case Dragon.DragonState.DS_WALK_HIT:
			this.DoGameplayStep_Walk_Hit_Enter();
			break;
		case Dragon.DragonState.DS_LIFT_OFF:
			this.DoGameplayStep_LiftOff_Enter();
			break;
		case Dragon.DragonState.DS_LAND:
			this.DoGameplayStep_Land_Enter();
			break;
		case Dragon.DragonState.DS_FLY_UP:
			this.DoGameplayStep_FlyUp_Enter();
			break;
		case Dragon.DragonState.DS_FLY:
			this.DoGameplayStep_Fly_Enter();
			break;
		case Dragon.DragonState.DS_FLY_DOWN:
			this.DoGameplayStep_FlyDown_Enter();
			break;
		case Dragon.DragonState.DS_FLY_TURN:
			this.DoGameplayStep_Fly_Turn_Enter();
			break;
		case Dragon.DragonState.DS_FLY_HIT:
			this.DoGameplayStep_Fly_Hit_Enter();
			break;
		case Dragon.DragonState.DS_SWOOP_ATTACK:
			this.DoGameplayStep_SwoopAttack_Enter();
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_UNAIMED:
			this.DoGameplayStep_Fly_ShootUnaimed_Enter();
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_AIMED:
			this.DoGameplayStep_Fly_ShootAimed_Enter();
			break;
		case Dragon.DragonState.DS_FLY_AWAY:
			this.DoGameplayStep_FlyAway_Enter();
			break;
		case Dragon.DragonState.DS_DIE:
			this.DoGameplayStep_Die_Enter();
			break;
		case Dragon.DragonState.DS_DEAD:
			this.DoGameplayStep_Dead_Enter();
			break;
		}
	}
	private void DoGameplayStep_Wait_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "stand_left" : "stand_right");
	}
	private void DoGameplayStep_Wait_Update(int delta)
	{
	}
	private void DoGameplayStep_Wait_Leave()
	{
	}
	/// <summary>
	/// Refills the chase delay, so each return to walking waits the full walkTurnDelay before
	/// turning. The looping walk sound plays until Walk_Leave stops it.
	/// </summary>
	private void DoGameplayStep_Walk_Enter()
	{
		this.m_walkTurnDelayTimer = (float)this.m_params.walkTurnDelay;
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "left" : "right");
		Managers.AudioPlayer.PlaySound("dragon_walk", true);
	}
	/// <summary>
	/// Each frame checks, in priority order: a pending chase turn, then the fire breath, then
	/// lift-off once walkDuration is used up, and otherwise a step forward. Both timers advance on
	/// every walking frame, even when a transition follows.
	/// </summary>
	private void DoGameplayStep_Walk_Update(int delta)
	{
		this.m_walkFireBreathTimer -= delta;
		this.m_walkTimer += delta;
		// While chasing, the turn delay runs down only while Giana is alive and behind the dragon.
		// It refills whenever she is in front or dead.
		if (this.m_params.walkChaseGiana)
		{
			if (!this.IsGianaInFrontOfDragon() && this.m_Giana.IsAlive())
			{
				this.m_walkTurnDelayTimer -= (float)delta;
				if (this.m_walkTurnDelayTimer < 0f)
				{
					this.SetDragonState(Dragon.DragonState.DS_WALK_TURN);
					return;
				}
			}
			else
			{
				this.m_walkTurnDelayTimer = (float)this.m_params.walkTurnDelay;
			}
		}
		// Breathing fire needs an expired cooldown, a living Giana and Giana in front; otherwise
		// the walk clock is checked.
		if (this.m_params.walkFireBreath && this.m_walkFireBreathTimer < 0 && this.m_Giana.IsAlive() && this.IsGianaInFrontOfDragon())
		{
			this.SetDragonState(Dragon.DragonState.DS_WALK_SHOOT);
		}
		else if (this.m_walkTimer >= this.m_params.walkDuration)
		{
			this.SetDragonState(Dragon.DragonState.DS_LIFT_OFF);
		}
		else
		{
			// Speed is scaled by 0.0015 per millisecond: the default walkSpeed of 60 at a delta of
			// 16 moves 60 * 16 * 0.0015 = 1.44 units.
			Vector2 position = this.GetPosition();
			if (this.m_direction == Character.CharacterDirection.DIR_LEFT)
			{
				position.x -= this.m_params.walkSpeed * (float)delta * 0.0015f;
			}
			else
			{
				position.x += this.m_params.walkSpeed * (float)delta * 0.0015f;
			}
			this.SetPosition(position);
		}
	}
	private void DoGameplayStep_Walk_Leave()
	{
		Managers.AudioPlayer.StopSound("dragon_walk");
	}
	/// <summary>
	/// Plays the turn toward the opposite side. The direction itself flips in Walk_Turn_Leave, when
	/// AnimationEnd returns to DS_WALK.
	/// </summary>
	private void DoGameplayStep_Walk_Turn_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "turn_right" : "turn_left");
	}
	private void DoGameplayStep_Walk_Turn_Update(int delta)
	{
	}
	private void DoGameplayStep_Walk_Turn_Leave()
	{
		this.m_direction = ((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? Character.CharacterDirection.DIR_RIGHT : Character.CharacterDirection.DIR_LEFT);
	}
	private void DoGameplayStep_Walk_Shoot_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "walk_shoot_left" : "walk_shoot_right");
		this.m_projectileFired = false;
	}
	/// <summary>
	/// Fires once the animation passes frame 3; if that frame is never seen, AnimationEnd fires
	/// instead.
	/// </summary>
	private void DoGameplayStep_Walk_Shoot_Update(int delta)
	{
		if (!this.m_projectileFired && this.GetCurrentAnimation().GetCurrentFrameNumber() > 3)
		{
			this.ShootWalk();
			this.m_projectileFired = true;
		}
	}
	/// <summary>
	/// Leaving for any reason restarts the full walkFireBreathCoolDown, whether or not the breath
	/// fired.
	/// </summary>
	private void DoGameplayStep_Walk_Shoot_Leave()
	{
		this.m_walkFireBreathTimer = this.m_params.walkFireBreathCoolDown;
	}
	/// <summary>
	/// OnHitByGiana has already decremented hitPoints before this runs. With hit points left, the
	/// hit pose and sound play; at zero or below, the landing pose plays instead. Collision goes
	/// off and further hits are ignored until Walk_Hit_Leave.
	/// </summary>
	private void DoGameplayStep_Walk_Hit_Enter()
	{
		if (this.m_params.hitPoints > 0)
		{
			this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "walk_hit_left" : "walk_hit_right");
		}
		else
		{
			this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "land_left" : "land_right");
		}
		if (this.m_params.hitPoints > 0)
		{
			Managers.AudioPlayer.PlaySound("dragon_knock_out");
		}
		this.SetCollision(false);
		this.m_hitsTakenInCurrentState++;
	}
	private void DoGameplayStep_Walk_Hit_Update(int delta)
	{
	}
	/// <summary>
	/// Re-enables collision, which starts the 2 s blinking grace period. It also sets the shorter
	/// after-hit cooldown, 1000 ms by default, before the next breath.
	/// </summary>
	private void DoGameplayStep_Walk_Hit_Leave()
	{
		this.SetCollision(true);
		this.m_walkFireBreathTimer = this.m_params.walkFireBreathCoolDownAfterHit;
	}
	/// <summary>
	/// With no hit points left, collision is switched off here and never switched back, because
	/// AnimationEnd then sends the dragon to DS_FLY_AWAY.
	/// </summary>
	private void DoGameplayStep_LiftOff_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "startfly_left" : "startfly_right");
		if (this.m_params.hitPoints <= 0)
		{
			this.SetCollision(false);
		}
	}
	private void DoGameplayStep_LiftOff_Update(int delta)
	{
	}
	/// <summary>
	/// Each flight starts fresh: the flight clock, hit count and script pointer reset. FA_NONE
	/// makes DS_FLY fetch the first script action at once.
	/// </summary>
	private void DoGameplayStep_LiftOff_Leave()
	{
		this.m_flyTimer = 0f;
		this.m_hitsTakenInCurrentState = 0;
		this.m_flightActionInstructionPointer = 0;
		this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
	}
	/// <summary>
	/// Snaps y onto the ground in case the descent went past it, and swaps the looping flight sound
	/// for the landing sound.
	/// </summary>
	private void DoGameplayStep_Land_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "land_left" : "land_right");
		this.SetPosition(new Vector2(this.m_position.x, this.m_groundLevel));
		Managers.AudioPlayer.StopSound("dragon_fly");
		Managers.AudioPlayer.PlaySound("dragon_land");
	}
	private void DoGameplayStep_Land_Update(int delta)
	{
	}
	/// <summary>
	/// Resets the walk clock and hit count, so the next walking phase lasts a full walkDuration.
	/// </summary>
	private void DoGameplayStep_Land_Leave()
	{
		this.m_walkTimer = 0;
		this.m_hitsTakenInCurrentState = 0;
	}
	/// <summary>
	/// Starts the looping flight sound; Land_Enter is where it stops.
	/// </summary>
	private void DoGameplayStep_FlyUp_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_left" : "fly_right");
		Managers.AudioPlayer.PlaySound("dragon_fly", true);
	}
	/// <summary>
	/// Climbs at flightSpeed.y until y reaches flight level, 1024 - 340 = 684 by default. The last
	/// step may go slightly past it.
	/// </summary>
	private void DoGameplayStep_FlyUp_Update(int delta)
	{
		if (this.m_position.y > this.m_groundLevel - this.m_flightHeight)
		{
			Vector2 position = this.GetPosition();
			position.y -= this.m_params.flightSpeed.y * (float)delta * 0.0015f;
			this.SetPosition(position);
		}
		else
		{
			this.SetDragonState(Dragon.DragonState.DS_FLY);
		}
	}
	private void DoGameplayStep_FlyUp_Leave()
	{
	}
	private void DoGameplayStep_Fly_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_left" : "fly_right");
	}
	/// <summary>
	/// Runs the flight script. Once m_flyTimer reaches flyDuration the dragon descends, wherever it
	/// is in the script. Otherwise a new action is fetched when none is active or a wait has run
	/// out. A wait keeps the dragon cruising; every other action clears m_currentFlightAction and
	/// switches state, so the next action is fetched as soon as the dragon returns to DS_FLY.
	/// </summary>
	private void DoGameplayStep_Fly_Update(int delta)
	{
		this.m_flyTimer += (float)delta;
		this.m_currentFlightActionTimer -= delta;
		if (this.m_flyTimer >= (float)this.m_params.flyDuration)
		{
			this.SetDragonState(Dragon.DragonState.DS_FLY_DOWN);
		}
		else
		{
			if (this.m_currentFlightAction == Dragon.FlightActions.FA_NONE || (this.m_currentFlightAction == Dragon.FlightActions.FA_WAIT && this.m_currentFlightActionTimer < 0))
			{
				// For W actions, GetNextFlightAction writes the wait length in milliseconds into
				// the timer; for other actions it leaves the timer untouched.
				this.m_currentFlightAction = this.GetNextFlightAction(ref this.m_currentFlightActionTimer);
				switch (this.m_currentFlightAction)
				{
				case Dragon.FlightActions.FA_SHOOT_UNAIMED:
					this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
					this.SetDragonState(Dragon.DragonState.DS_FLY_SHOOT_UNAIMED);
					return;
				case Dragon.FlightActions.FA_SHOOT_AIMED:
					this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
					this.SetDragonState(Dragon.DragonState.DS_FLY_SHOOT_AIMED);
					return;
				case Dragon.FlightActions.FA_SWOOP:
					this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
					this.SetDragonState(Dragon.DragonState.DS_SWOOP_ATTACK);
					return;
				case Dragon.FlightActions.FA_LAND:
					this.m_currentFlightAction = Dragon.FlightActions.FA_NONE;
					this.SetDragonState(Dragon.DragonState.DS_FLY_DOWN);
					return;
				case Dragon.FlightActions.FA_WAIT:
					break;
				}
			}
			// Cruising moves only horizontally; walls turn the dragon through
			// CheckCollisionsLeftRight.
			Vector2 position = this.GetPosition();
			if (this.m_direction == Character.CharacterDirection.DIR_LEFT)
			{
				position.x -= this.m_params.flightSpeed.x * (float)delta * 0.0015f;
			}
			else
			{
				position.x += this.m_params.flightSpeed.x * (float)delta * 0.0015f;
			}
			this.SetPosition(position);
		}
	}
	private void DoGameplayStep_Fly_Leave()
	{
	}
	private void DoGameplayStep_FlyDown_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_left" : "fly_right");
	}
	/// <summary>
	/// Descends until y reaches m_groundLevel; Land_Enter then snaps y exactly onto the ground.
	/// </summary>
	private void DoGameplayStep_FlyDown_Update(int delta)
	{
		if (this.m_position.y < this.m_groundLevel)
		{
			Vector2 position = this.GetPosition();
			position.y += this.m_params.flightSpeed.y * (float)delta * 0.0015f;
			this.SetPosition(position);
		}
		else
		{
			this.SetDragonState(Dragon.DragonState.DS_LAND);
		}
	}
	private void DoGameplayStep_FlyDown_Leave()
	{
	}
	/// <summary>
	/// A turn started from level flight plays the flight turn, and one started from a swoop plays
	/// the swoop turn. AnimationEnd returns to whichever of the two it came from.
	/// </summary>
	private void DoGameplayStep_Fly_Turn_Enter()
	{
		if (this.GetLastDragonState() == Dragon.DragonState.DS_FLY)
		{
			this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_turn_right" : "fly_turn_left");
		}
		else
		{
			this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "swoop_turn_right" : "swoop_turn_left");
		}
	}
	private void DoGameplayStep_Fly_Turn_Update(int delta)
	{
	}
	/// <summary>
	/// The direction flips only on leaving, after the turn animation, so the animation is chosen
	/// from the old direction.
	/// </summary>
	private void DoGameplayStep_Fly_Turn_Leave()
	{
		this.m_direction = ((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? Character.CharacterDirection.DIR_RIGHT : Character.CharacterDirection.DIR_LEFT);
	}
	/// <summary>
	/// Unlike the walking hit, this always plays the hit pose and sound. m_lastDragonState keeps
	/// the interrupted state for AnimationEnd to resume.
	/// </summary>
	private void DoGameplayStep_Fly_Hit_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_hit_left" : "fly_hit_right");
		Managers.AudioPlayer.PlaySound("dragon_knock_out");
		this.SetCollision(false);
		this.m_hitsTakenInCurrentState++;
	}
	private void DoGameplayStep_Fly_Hit_Update(int delta)
	{
	}
	private void DoGameplayStep_Fly_Hit_Leave()
	{
		this.SetCollision(true);
	}
	/// <summary>
	/// The swoop clock restarts only when coming from DS_FLY. Returning from a fly turn or a hit
	/// keeps m_swoopTimer, so the dive continues along the same curve.
	/// </summary>
	private void DoGameplayStep_SwoopAttack_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "swoopattack_left" : "swoopattack_right");
		Managers.AudioPlayer.PlaySound("dragon_swoop");
		if (this.GetLastDragonState() == Dragon.DragonState.DS_FLY)
		{
			this.m_swoopTimer = 0;
		}
	}
	/// <summary>
	/// Ends early with a turn when ReachedObstacle_Air finds an obstacle ahead. After m_swoopTime
	/// it snaps back to flight level and resumes level flight.
	/// </summary>
	private void DoGameplayStep_SwoopAttack_Update(int delta)
	{
		this.m_swoopTimer += delta;
		if (this.ReachedObstacle_Air())
		{
			this.SetDragonState(Dragon.DragonState.DS_FLY_TURN);
		}
		else if ((float)this.m_swoopTimer >= this.m_swoopTime)
		{
			this.SetPosition(new Vector2(this.m_position.x, this.m_groundLevel - this.m_flightHeight));
			this.SetDragonState(Dragon.DragonState.DS_FLY);
		}
		else
		{
			// Horizontal swoop speed is the fixed m_swoopXSpeed of 90, not flightSpeed.x: 90 * 16
			// * 0.0015 = 2.16 units at a delta of 16.
			Vector2 position = this.GetPosition();
			if (this.m_direction == Character.CharacterDirection.DIR_LEFT)
			{
				position.x -= this.m_swoopXSpeed * (float)delta * 0.0015f;
			}
			else
			{
				position.x += this.m_swoopXSpeed * (float)delta * 0.0015f;
			}
			float flightLevel = this.m_groundLevel - this.m_flightHeight;
			// The table gives 0..1 of the flight height below flight level. For example, at 1500
			// of 3000 ms the value is 1, so y = 684 + 340 = 1024, the ground, with the defaults.
			position.y = flightLevel + this.m_swoopLookUp.GetValue((float)this.m_swoopTimer / this.m_swoopTime) * this.m_flightHeight;
			this.SetPosition(position);
		}
	}
	private void DoGameplayStep_SwoopAttack_Leave()
	{
	}
	private void DoGameplayStep_Fly_ShootUnaimed_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_shoot_left" : "fly_shoot_right");
		this.m_projectileFired = false;
	}
	/// <summary>
	/// Like the walking breath, this fires once after frame 3, or in AnimationEnd if that frame
	/// never came.
	/// </summary>
	private void DoGameplayStep_Fly_ShootUnaimed_Update(int delta)
	{
		if (!this.m_projectileFired && this.GetCurrentAnimation().GetCurrentFrameNumber() > 3)
		{
			this.ShootUnaimed();
			this.m_projectileFired = true;
		}
	}
	private void DoGameplayStep_Fly_ShootUnaimed_Leave()
	{
	}
	/// <summary>
	/// Captures a target 26 units above Giana's current position, so the shot heads to where she
	/// stood when the animation began.
	/// </summary>
	private void DoGameplayStep_Fly_ShootAimed_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_fart_left" : "fly_fart_right");
		this.m_projectileFired = false;
		this.m_aimedShotTarget = this.m_Giana.GetPosition() + new Vector2(0f, -26f);
	}
	/// <summary>
	/// ShootAimed sets m_projectileFired itself, which stops this check from firing again.
	/// </summary>
	private void DoGameplayStep_Fly_ShootAimed_Update(int delta)
	{
		if (!this.m_projectileFired && this.GetCurrentAnimation().GetCurrentFrameNumber() > 3)
		{
			this.ShootAimed();
		}
	}
	private void DoGameplayStep_Fly_ShootAimed_Leave()
	{
	}
	/// <summary>
	/// Reached when hit points are gone: after a fatal hit when canDie is off, or at the end of a
	/// lift-off begun with no hit points. Collision stays off from here on. One achievement is
	/// unlocked every time, and a second when the current level name is classicmode_boss.
	/// </summary>
	private void DoGameplayStep_FlyAway_Enter()
	{
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "fly_away_left" : "fly_away_right");
		Managers.AudioPlayer.PlaySound("dragon_fly", true);
		this.SetCollision(false);
		Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_ENDGEGNER);
		if (Game.GetGame().GetGameProgress().GetCurrentLevelName() == "classicmode_boss")
		{
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_OLDSCHOOL);
		}
	}
	/// <summary>
	/// Climbs at flightSpeed.y until y drops below 0, then leaves the level once. A
	/// classicmodeEndBoss dragon starts the classic_start sub-level, passing task parameter 2 when
	/// the current level IsPerfect and 1 otherwise. Any other dragon unlocks an achievement chosen
	/// by the parent level id, records the remaining time, marks the level finished and opens the
	/// level summary.
	/// </summary>
	private void DoGameplayStep_FlyAway_Update(int delta)
	{
		Debug.Log("Test");
		Vector2 position = this.GetPosition();
		position.y -= this.m_params.flightSpeed.y * (float)delta * 0.0015f;
		this.SetPosition(position);
		if (!this.m_transferringToMap && this.m_position.y < 0f)
		{
			this.m_transferringToMap = true;
			if (this.m_params.classicmodeEndBoss)
			{
				Game.GetGame().StartSubLevel("classic_start", "8-10", 0, 1, Game.GetGame().GetCurrentLevel().IsPerfect() ? ((Game.GameTaskParam)2) : ((Game.GameTaskParam)1), "classic_start", "8-10", 1, false);
			}
			else
			{
				// Parent level ids outside this list get no extra achievement but still finish the
				// level below.
				if (Game.GetGame().m_parentLevelId == "2-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_INSULANER);
				}
				else if (Game.GetGame().m_parentLevelId == "3-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_AUFZUNEUENUFERN);
				}
				else if (Game.GetGame().m_parentLevelId == "4-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_VIERGEWINNT);
				}
				else if (Game.GetGame().m_parentLevelId == "5-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_GIBMIRFUENF);
				}
				else if (Game.GetGame().m_parentLevelId == "6-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_HINTERDEMHORIZONT);
				}
				else if (Game.GetGame().m_parentLevelId == "7-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_ROBINSONCRUSOE);
				}
				else if (Game.GetGame().m_parentLevelId == "8-9")
				{
					Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACM_ACHTEWELTWUNDER);
				}
				Game.GetGame().GetGameProgress().SetTimeLeft((uint)Game.GetGame().GetCurrentLevel().GetTime());
				Game.GetGame().GetGameProgress().SetLevelFinished(Game.GameTaskParam.LEVEL_FINISHED, true);
				Game.GetGame().GoToLevelSummary();
			}
		}
	}
	private void DoGameplayStep_FlyAway_Leave()
	{
	}
	/// <summary>
	/// Reached after a fatal walking hit, or after landing with no hit points, when canDie is set.
	/// Spawns the diamond exit where the dragon stands, with collision switched off for good.
	/// </summary>
	private void DoGameplayStep_Die_Enter()
	{
		Managers.AudioPlayer.PlaySound("dragon_swoop");
		this.SetCollision(false);
		this.StartAnimation((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? "die_left" : "die_right");
		Game.GetGame().GetCurrentLevel().SpawnDiamondExit(this.GetPosition());
	}
	private void DoGameplayStep_Die_Update(int delta)
	{
	}
	private void DoGameplayStep_Die_Leave()
	{
	}
	/// <summary>
	/// m_runAway makes wall collisions be skipped so the dragon can leave the screen; AnimationEnd
	/// has no case for this state.
	/// </summary>
	private void DoGameplayStep_Dead_Enter()
	{
		this.m_runAway = true;
		this.SetCollision(false);
		this.m_direction = Character.CharacterDirection.DIR_LEFT;
		this.StartAnimation("walk_mini_right");
		Managers.AudioPlayer.PlaySound("dragon_walk", true);
	}
	/// <summary>
	/// Moves toward increasing x at walkSpeed every frame, regardless of m_direction.
	/// </summary>
	private void DoGameplayStep_Dead_Update(int delta)
	{
		Vector2 position = this.GetPosition();
		position.x += this.m_params.walkSpeed * (float)delta * 0.0015f;
		this.SetPosition(position);
	}
	private void DoGameplayStep_Dead_Leave()
	{
	}
	/// <summary>
	/// Ignored while Invurnable. Otherwise a hit point is taken first, so the Enter handlers and
	/// AnimationEnd see the new count. Walking states go to DS_WALK_HIT, and airborne ones,
	/// including lift-off and landing, go to DS_FLY_HIT. In any other state, including DS_WAIT, the
	/// point is taken with no state change.
	/// </summary>
	private void OnHitByGiana()
	{
		if (this.Invurnable)
		{
			return;
		}
		this.m_params.hitPoints--;
		if (this.m_dragonState == Dragon.DragonState.DS_WALK || this.m_dragonState == Dragon.DragonState.DS_WALK_SHOOT || this.m_dragonState == Dragon.DragonState.DS_WALK_TURN)
		{
			this.SetDragonState(Dragon.DragonState.DS_WALK_HIT);
		}
		else if (this.m_dragonState == Dragon.DragonState.DS_LIFT_OFF || this.m_dragonState == Dragon.DragonState.DS_LAND || this.m_dragonState == Dragon.DragonState.DS_FLY || this.m_dragonState == Dragon.DragonState.DS_FLY_UP || this.m_dragonState == Dragon.DragonState.DS_FLY_DOWN || this.m_dragonState == Dragon.DragonState.DS_FLY_TURN || this.m_dragonState == Dragon.DragonState.DS_SWOOP_ATTACK || this.m_dragonState == Dragon.DragonState.DS_FLY_SHOOT_UNAIMED || this.m_dragonState == Dragon.DragonState.DS_FLY_SHOOT_AIMED)
		{
			this.SetDragonState(Dragon.DragonState.DS_FLY_HIT);
		}
	}
	private void OnCollision(LevelObject collider)
	{
	}
	private bool ReachedObstacle_Ground()
	{
		int y = (int)(Mathf.Ceil(this.m_position.y) + this.m_collisionBox.y - (float)((int)(this.m_collisionBox.height / 2f)));
		int x = (int)Mathf.Ceil(this.m_position.x);
		if (this.m_direction == Character.CharacterDirection.DIR_RIGHT)
		{
			x += (int)(this.m_collisionBox.width / 4f);
		}
		else
		{
			x -= (int)(this.m_collisionBox.width / 4f);
		}
		int collision = CollisionHandler.Instance.GetCollision(x, y);
		return (collision & 32) == 32;
	}
	/// <summary>
	/// Samples the collision map at the leading edge and tests flag bit 32. The sample sits at the
	/// dragon's y, on the box's left edge when facing left or its right edge when facing right.
	/// </summary>
	private bool ReachedObstacle_Air()
	{
		int y = (int)Mathf.Ceil(this.m_position.y);
		int x = (int)(Mathf.Ceil(this.m_position.x) + this.m_collisionBox.x);
		if (this.m_direction == Character.CharacterDirection.DIR_RIGHT)
		{
			x += (int)this.m_collisionBox.width;
		}
		int collision = CollisionHandler.Instance.GetCollision(x, y);
		return (collision & 32) == 32;
	}
	/// <summary>
	/// Compares x only; Giana at exactly the dragon's x counts as not in front.
	/// </summary>
	private bool IsGianaInFrontOfDragon()
	{
		Vector2 position = this.m_Giana.GetPosition();
		return (this.m_direction == Character.CharacterDirection.DIR_LEFT && position.x < this.GetPosition().x) || (this.m_direction != Character.CharacterDirection.DIR_LEFT && position.x > this.GetPosition().x);
	}
	/// <summary>
	/// Turning collision off makes the dragon invulnerable at once. Turning it back on restores
	/// colliding immediately, but the dragon stays Invurnable and blinking for 2 more seconds,
	/// until InvurneableKeeper runs.
	/// </summary>
	private void SetCollision(bool bCollision)
	{
		if (!bCollision)
		{
			base.SetColliding(bCollision);
			this.Invurnable = true;
		}
		else
		{
			base.SetColliding(bCollision);
			this.Blink = true;
			this.m_timer1 = Util.GetSystemTime();
			// Invoke finds the method by its name string, so renaming InvurneableKeeper means
			// changing this text too.
			base.Invoke("InvurneableKeeper", 2f);
		}
	}
	/// <summary>
	/// Ends the grace period started by SetCollision(true) and restores the normal colour.
	/// </summary>
	private void InvurneableKeeper()
	{
		this.Invurnable = false;
		this.Blink = false;
		base.ResetColor();
	}
	/// <summary>
	/// Reads digits and dots starting right after a W, moving the pointer past them, then converts
	/// seconds to milliseconds using the invariant culture. For "W2.5 U" it reads "2.5", stops at
	/// the space and returns 2500; reaching the end of the script also ends the loop.
	/// </summary>
	private int ReadFlighActionParameter()
	{
		string digits = string.Empty;
		char c = this.m_params.flyActionOrder[this.m_flightActionInstructionPointer];
		while ((c >= '0' && c <= '9') || c == '.')
		{
			digits += c;
			this.m_flightActionInstructionPointer++;
			if (this.m_flightActionInstructionPointer < this.m_params.flyActionOrder.Length)
			{
				c = this.m_params.flyActionOrder[this.m_flightActionInstructionPointer];
			}
			else
			{
				c = ' ';
			}
		}
		return (int)(1000f * Convert.ToSingle(digits, CultureInfo.InvariantCulture));
	}
	/// <summary>
	/// Consumes one action letter. After a W's number, the pointer skips one more character, so a
	/// separator must follow the number; any characters at or below a space are then skipped.
	/// Tracing "W1 U": the W at 0 moves the pointer to 1, the number ends at 2, the skip reaches 3,
	/// and the next call reads U. Past the end it returns FA_LAND with 0, so every script ends in a
	/// landing.
	/// </summary>
	private Dragon.FlightActions GetNextFlightAction(ref int fOutParameter)
	{
		if (this.m_flightActionInstructionPointer >= this.m_params.flyActionOrder.Length)
		{
			fOutParameter = 0;
			return Dragon.FlightActions.FA_LAND;
		}
		Dragon.FlightActions result;
		switch (this.m_params.flyActionOrder[this.m_flightActionInstructionPointer++])
		{
		case 'A':
			result = Dragon.FlightActions.FA_SHOOT_AIMED;
			break;
		case 'L':
			result = Dragon.FlightActions.FA_LAND;
			break;
		case 'S':
			result = Dragon.FlightActions.FA_SWOOP;
			break;
		case 'U':
			result = Dragon.FlightActions.FA_SHOOT_UNAIMED;
			break;
		case 'W':
			result = Dragon.FlightActions.FA_WAIT;
			fOutParameter = this.ReadFlighActionParameter();
			this.m_flightActionInstructionPointer++;
			break;
		default:
			result = Dragon.FlightActions.FA_LAND;
			break;
		}
		while (this.m_flightActionInstructionPointer < this.m_params.flyActionOrder.Length && this.m_params.flyActionOrder[this.m_flightActionInstructionPointer] <= ' ')
		{
			this.m_flightActionInstructionPointer++;
		}
		return result;
	}
	private Dragon.DragonState GetLastDragonState()
	{
		return this.m_lastDragonState;
	}
	/// <summary>
	/// Drives every animation-timed transition: turns, hits, lift-off, landing and death leave only
	/// from here. The shooting states fire here if frame 3 was never passed, then return to walking
	/// or flying.
	/// </summary>
	public override void AnimationEnd()
	{
		switch (this.m_dragonState)
		{
		case Dragon.DragonState.DS_WALK_TURN:
			this.SetDragonState(Dragon.DragonState.DS_WALK);
			break;
		case Dragon.DragonState.DS_WALK_SHOOT:
			if (!this.m_projectileFired)
			{
				this.ShootWalk();
			}
			this.SetDragonState(Dragon.DragonState.DS_WALK);
			break;
		case Dragon.DragonState.DS_WALK_HIT:
			// With hitsBeforeFlight at 2, the first walking hit returns to DS_WALK and the second
			// lifts off. At zero hit points, canDie decides between dying on the spot and flying
			// away.
			if (this.m_params.hitPoints > 0)
			{
				if (this.m_hitsTakenInCurrentState >= this.m_params.hitsBeforeFlight)
				{
					this.SetDragonState(Dragon.DragonState.DS_LIFT_OFF);
				}
				else
				{
					this.SetDragonState(Dragon.DragonState.DS_WALK);
				}
			}
			else if (this.m_params.canDie)
			{
				this.SetDragonState(Dragon.DragonState.DS_DIE);
			}
			else
			{
				this.SetDragonState(Dragon.DragonState.DS_FLY_AWAY);
			}
			break;
		case Dragon.DragonState.DS_LIFT_OFF:
			if (this.m_params.hitPoints <= 0)
			{
				this.SetDragonState(Dragon.DragonState.DS_FLY_AWAY);
			}
			else
			{
				this.SetDragonState(Dragon.DragonState.DS_FLY_UP);
			}
			break;
		case Dragon.DragonState.DS_LAND:
			if (this.m_params.hitPoints <= 0 && this.m_params.canDie)
			{
				this.SetDragonState(Dragon.DragonState.DS_DIE);
			}
			else
			{
				this.SetDragonState(Dragon.DragonState.DS_WALK);
			}
			break;
		case Dragon.DragonState.DS_FLY_TURN:
			// m_lastDragonState is DS_FLY or DS_SWOOP_ATTACK here: the state the turn interrupted.
			this.SetDragonState(this.GetLastDragonState());
			break;
		case Dragon.DragonState.DS_FLY_HIT:
			// A fatal airborne hit with canDie flies down first, so the end of DS_LAND then starts
			// DS_DIE. Otherwise the dragon resumes the phase it was hit in. A hit during lift-off
			// goes straight to climbing, because LiftOff_Leave already reset the flight, and a
			// resumed swoop keeps its timer since m_lastDragonState becomes DS_FLY_HIT.
			if (this.m_params.hitPoints <= 0 && this.m_params.canDie)
			{
				this.SetDragonState(Dragon.DragonState.DS_FLY_DOWN);
			}
			else if (this.m_params.hitPoints <= 0)
			{
				this.SetDragonState(Dragon.DragonState.DS_FLY_AWAY);
			}
			else
			{
				switch (this.GetLastDragonState())
				{
				case Dragon.DragonState.DS_LIFT_OFF:
				case Dragon.DragonState.DS_FLY_UP:
					this.SetDragonState(Dragon.DragonState.DS_FLY_UP);
					break;
				case Dragon.DragonState.DS_LAND:
					this.SetDragonState(Dragon.DragonState.DS_LAND);
					break;
				case Dragon.DragonState.DS_FLY_DOWN:
					this.SetDragonState(Dragon.DragonState.DS_FLY_DOWN);
					break;
				case Dragon.DragonState.DS_FLY:
				case Dragon.DragonState.DS_FLY_TURN:
				case Dragon.DragonState.DS_FLY_SHOOT_UNAIMED:
				case Dragon.DragonState.DS_FLY_SHOOT_AIMED:
					this.SetDragonState(Dragon.DragonState.DS_FLY);
					break;
				case Dragon.DragonState.DS_SWOOP_ATTACK:
					this.SetDragonState(Dragon.DragonState.DS_SWOOP_ATTACK);
					break;
				default:
					this.SetDragonState(Dragon.DragonState.DS_FLY_DOWN);
					break;
				}
			}
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_UNAIMED:
			if (!this.m_projectileFired)
			{
				this.ShootUnaimed();
			}
			this.SetDragonState(Dragon.DragonState.DS_FLY);
			break;
		case Dragon.DragonState.DS_FLY_SHOOT_AIMED:
			if (!this.m_projectileFired)
			{
				this.ShootAimed();
			}
			this.SetDragonState(Dragon.DragonState.DS_FLY);
			break;
		case Dragon.DragonState.DS_DIE:
			this.SetDragonState(Dragon.DragonState.DS_DEAD);
			break;
		}
	}
	/// <summary>
	/// Starts the fight; until this runs the dragon stands still in DS_WAIT.
	/// </summary>
	protected override void Activate()
	{
		base.Activate();
		this.SetDragonState(Dragon.DragonState.DS_WALK);
	}
	/// <summary>
	/// Spawns one projectile 32 units above the dragon, moving along the unit vector from the
	/// dragon's position to m_aimedShotTarget. If the prefab fails to load, it returns before
	/// setting m_projectileFired, so the Update handler tries again next frame.
	/// </summary>
	private void ShootAimed()
	{
		Managers.AudioPlayer.PlaySound("dragon_fart");
		Vector2 position = default(Vector2);
		position.y = this.m_position.y - 32f;
		position.x = this.m_position.x;
		Vector2 direction = this.m_aimedShotTarget - this.GetPosition();
		// Dividing by the length gives a unit vector: an offset of (30, 40) becomes (0.6, 0.8).
		direction /= Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
		GameObject prefab = (GameObject)Resources.Load("prefabs/dragonprojectile", typeof(GameObject));
		if (prefab == null)
		{
			return;
		}
		GameObject bullet = UnityEngine.Object.Instantiate(prefab);
		bullet.name = "bullet";
		bullet.transform.parent = base.transform.parent.transform;
		LevelObject levelObject = bullet.GetComponent<LevelObject>();
		DragonProjectile projectile = bullet.GetComponent<DragonProjectile>();
		projectile.Setup(direction, base.GetComponent<Character>());
		levelObject.SetPosition(position);
		base.m_level.AddBullet(projectile);
		this.m_projectileFired = true;
	}
	/// <summary>
	/// Spawns flyNumUnaimedShots projectiles 80 units above and 16 ahead of the dragon, each with a
	/// y of 1 and an x spread chosen by index. The default 3 shots use x values of 0, -0.5 and 0.5.
	/// A failed prefab load ends the volley early without setting m_projectileFired.
	/// </summary>
	private void ShootUnaimed()
	{
		Managers.AudioPlayer.PlaySound("dragon_shoot");
		for (int i = 0; i < this.m_params.flyNumUnaimedShots; i++)
		{
			Vector2 position = default(Vector2);
			position.y = this.m_position.y - 80f;
			position.x = this.m_position.x + ((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? -16f : 16f);
			Vector2 vector = new Vector2();
			vector.y = 1f;
			switch (i)
			{
			case 0:
				vector.x = 0f;
				break;
			case 1:
				vector.x = -0.5f;
				break;
			case 2:
				vector.x = 0.5f;
				break;
			case 3:
				vector.x = -1f;
				break;
			case 4:
				vector.x = 1f;
				break;
			}
			GameObject prefab = (GameObject)Resources.Load("prefabs/dragonprojectile", typeof(GameObject));
			if (prefab == null)
			{
				return;
			}
			GameObject bullet = UnityEngine.Object.Instantiate(prefab);
			bullet.name = "bullet_" + i;
			bullet.transform.parent = base.transform.parent.transform;
			LevelObject levelObject = bullet.GetComponent<LevelObject>();
			DragonProjectile projectile = bullet.GetComponent<DragonProjectile>();
			projectile.Setup(vector, base.GetComponent<Character>());
			levelObject.SetPosition(position);
			base.m_level.AddBullet(projectile);
		}
		this.m_projectileFired = true;
	}
	/// <summary>
	/// Spawns one breath projectile 64 units above and 32 units ahead of the dragon, heading
	/// forward with a slight y of 0.1.
	/// </summary>
	private void ShootWalk()
	{
		Managers.AudioPlayer.PlaySound("dragon_shoot");
		Vector2 position = default(Vector2);
		position.y = this.m_position.y - 64f;
		position.x = this.m_position.x + ((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? -32 : 32);
		Vector2 direction = default(Vector2);
		direction.x = ((this.m_direction == Character.CharacterDirection.DIR_LEFT) ? -1f : 1f);
		direction.y = 0.1f;
		GameObject prefab = (GameObject)Resources.Load("prefabs/dragonprojectile", typeof(GameObject));
		if (prefab == null)
		{
			return;
		}
		GameObject bullet = UnityEngine.Object.Instantiate(prefab);
		bullet.name = "bullet";
		bullet.transform.parent = base.transform.parent.transform;
		LevelObject levelObject = bullet.GetComponent<LevelObject>();
		DragonProjectile projectile = bullet.GetComponent<DragonProjectile>();
		projectile.Setup(direction, base.GetComponent<Character>());
		base.m_level.AddBullet(projectile);
		levelObject.SetPosition(position);
		this.m_projectileFired = true;
	}
}
