/*
 * An enemy that jumps out of the water and back in a loop driven by m_piranhaState and
 * AnimationEnd. UpdateTimed raises it at 300 px/s to its jump height, waits for the turn
 * animation, and drops it at double speed back to the start. It then plays a splash with
 * collisions off. After the jump delay it collides again and jumps. Jump height and delay come
 * from XML, and a soda hit sends message 1, which ends a rise early.
 */
using System;
using System.Globalization;

public class Piranha : Enemy
{
	const int PIRANHA_STATE_UP = 0;
	const int PIRANHA_STATE_TURN = 1;
	const int PIRANHA_STATE_DOWN = 2;
	const int PIRANHA_STATE_SPLASH = 3;
	const int PIRANHA_STATE_INVISIBLE = 4;
	
	private float m_verticalVelocity = 300.0f;
	private float m_jumpHeight;
	private int m_jumpDelay;
	
	private int m_piranhaState;
	private long m_timer;
	
	private UnityEngine.Vector2 m_startPosition;
	public float m_tempDelay;
	private AnimSprite m_waterDrops;

	public Piranha()
	{
	}
	
	/**
	 * Init object
	 */
	protected override void Start()
	{
		base.Start();
		m_startPosition = m_position;
		// This adds 60 px to the parsed height; for example, jumpheight 25,5 becomes 25.5 * 4 =
		// 102 and then 162 px.
		m_jumpHeight += 60f;
		// The delay is given in seconds; 1.5 becomes 1500 ms.
		m_jumpDelay = (int)(m_tempDelay * 1000);
		
		m_maxHorizontalVelocity = 0;
		
		// The piranha starts hidden, so its first jump waits on the invisible-state timer, which
		// has not been set yet and counts from zero.
		m_piranhaState = PIRANHA_STATE_INVISIBLE;
		StartAnimation("up");
	}
	
	/**
	 * Parse xml data
	 */
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		string jumpHeight = ParseXmlProperty(node, "jumpheight");
		string jumpDelay = ParseXmlProperty(node, "jumpdelay");
		
		// Commas are accepted as decimal separators by turning them into points before invariant
		// parsing.
		jumpHeight = jumpHeight.Replace(",", ".");
		jumpDelay = jumpDelay.Replace(",", ".");
		m_jumpHeight = System.Convert.ToSingle(jumpHeight, CultureInfo.InvariantCulture);
		m_tempDelay = System.Convert.ToSingle(jumpDelay, CultureInfo.InvariantCulture);
		m_jumpHeight *= 4;
		
	}
	
	/**
	 * Update the logic of the object
	 */
	protected override void UpdateTimed(int delta)
	{
		CheckActivation();
		_UpdatePosition();
		
		if (m_active)
		{
			switch (m_piranhaState)
			{
			case PIRANHA_STATE_UP:
				m_position.y -= m_verticalVelocity * delta * 0.001f;
				// Once past the peak, the position is clamped to exactly the jump height before
				// the turn starts.
				if (m_startPosition.y - m_position.y > m_jumpHeight)
				{
					m_position.y = m_startPosition.y - m_jumpHeight;
					m_piranhaState = PIRANHA_STATE_TURN;
					if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject)
						&& !Game.GetGame().IsPaused())
						Managers.AudioPlayer.PlaySound("piranha_snap");
					StartAnimation("turn");
				}
				break;
			case PIRANHA_STATE_TURN:
				break;
			case PIRANHA_STATE_DOWN:
				m_position.y += 2 * m_verticalVelocity * delta * 0.001f;
				// The piranha descends until it is below the start, then snaps back to the start
				// position.
				if (m_startPosition.y - m_position.y < 0)
				{
					m_piranhaState = PIRANHA_STATE_SPLASH;
					StartAnimation("splash");
					if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject))
						Managers.AudioPlayer.PlaySound("water_fall");
					// It cannot collide while splashing or hidden.
					SetColliding(false);
					m_position = m_startPosition;
					m_timer = Util.GetSystemTime();
				}
				break;
			case PIRANHA_STATE_SPLASH:
				break;
			case PIRANHA_STATE_INVISIBLE:
				// The piranha waits m_jumpDelay ms after the splash before jumping again.
				if (Util.GetSystemTime() - m_timer > m_jumpDelay)
				{
					SetColliding(true);
					m_piranhaState = PIRANHA_STATE_UP;
					StartAnimation("up");
					if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject))
						Managers.AudioPlayer.PlaySound("water_fall");
				}
				break;
			default:
				break;
			}
		}
	}
	
	/**
	 * Handles animation end events
	 */
	public override void AnimationEnd()
	{
		switch (m_piranhaState)
		{
		case PIRANHA_STATE_UP:
			// While rising, each finished up animation plays the snap sound and restarts; the snap
			// is muted while the game is paused.
			if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject)
				&& !Game.GetGame().IsPaused())
				Managers.AudioPlayer.PlaySound("piranha_snap");
			StartAnimation("up");
			break;
		case PIRANHA_STATE_TURN:
			m_piranhaState = PIRANHA_STATE_DOWN;
			StartAnimation("down");
			break;
		case PIRANHA_STATE_SPLASH:
			m_piranhaState = PIRANHA_STATE_INVISIBLE;
			StartAnimation("invisible");
			break;
		default:
			break;
		}
	}
	
	public override void SendMessage(int message, int param)
	{
		switch (message)
		{
		case 1:
			// Only a rising piranha reacts; it starts its turn where it is and then falls.
			if (m_piranhaState == PIRANHA_STATE_UP)
			{
				m_piranhaState = PIRANHA_STATE_TURN;
				StartAnimation("turn");
			}
			break;
		}
	}
	
	// Giana has hit a soda bullet
	// Revert the jump of the piranha
	public override void OnSodaCollision(ref UnityEngine.Vector2 pushVector)
	{
		SendMessage(1, 0);
	}
}
