/*
 * Enemy that stays in place and bounces up and down between its start position and a height read
 * from the level data. A state machine drives it: UpdateTimed moves the ball in the UP and DOWN
 * states, while the landing and take-off animations advance DOWN_END and UP_START through
 * AnimationEnd.
 */
using System;
using UnityEngine;

public class BouncingBall : Enemy {
    private const int BOUNCINGBALL_STATE_UP = 0;
    private const int BOUNCINGBALL_STATE_DOWN = 1;
    private const int BOUNCINGBALL_STATE_DOWN_END = 2;
    private const int BOUNCINGBALL_STATE_UP_START = 3;

    private float m_jumpHeight;

    private int m_jumpDelay;
    
    private int m_bouncingBallState;
    
    /// <summary>
    /// Speed in level units per second when the ball moves at full rate.
    /// </summary>
    private float m_startVerticalVelocity = 600.0f;
    private float m_verticalVelocity;
    private float m_velocityRate = 1.0f;

    private Vector2 m_startPosition;

	/// <summary>
	/// Initializes a new instance of the <see cref="BouncingBall"/> class.
	/// </summary>
	public BouncingBall() {
	}

	protected override void Start() {
        base.Start();

        m_verticalVelocity = m_startVerticalVelocity;
        m_startPosition = m_position;
        m_maxHorizontalVelocity = 0; //No moving, just jumping
        // Starting in DOWN at the start position lands the ball on the first update, so the cycle
        // begins with the landing animation.
        m_bouncingBallState = BOUNCINGBALL_STATE_DOWN;
	    
        StartAnimation("move");
    }

    public override void Parse(XMLNode node) {
        base.Parse(node);

        string jumpHeightProp = ParseXmlProperty(node, "jumpheight");
        m_jumpHeight = jumpHeightProp.ToFloat();
		// The height from the level data is doubled before use.
		m_jumpHeight *= 2f;
    }

	protected override void UpdateTimed(int delta) {
		
		
		CheckActivation();
        if (!m_active)
			return;
        
        _UpdatePosition();
        
        switch (m_bouncingBallState) {
            case BOUNCINGBALL_STATE_UP:
            case BOUNCINGBALL_STATE_DOWN:
                // Speed depends on the height h above the start: rate = 2 × (1 − h / jumpHeight),
                // clamped to [0.05, 1]. With jumpHeight 100, h = 30 gives the full 600, h = 75
                // gives 300 and h = 99 gives 30, so the ball slows only in the upper half.
                m_velocityRate = 1.0f - ((m_startPosition.y - m_position.y) / m_jumpHeight);
                m_velocityRate *= 2.0f;
                m_velocityRate = Mathf.Max(0.05f, m_velocityRate);
                m_velocityRate = Mathf.Min(1.0f, m_velocityRate);

                m_verticalVelocity = m_startVerticalVelocity * m_velocityRate;

                if (m_bouncingBallState == BOUNCINGBALL_STATE_UP) {
                    // Going up means decreasing y in level coordinates; delta is in milliseconds.
                    m_position.y -= m_verticalVelocity * delta * 0.001f;
                
                    if (m_startPosition.y - m_position.y > m_jumpHeight) {
                        // Snapped to the exact top before it turns down.
                        m_position.y = m_startPosition.y - m_jumpHeight;
                        m_bouncingBallState = BOUNCINGBALL_STATE_DOWN;
                    }
                } else if (m_bouncingBallState == BOUNCINGBALL_STATE_DOWN) {
                    m_position.y += m_verticalVelocity * delta * 0.001f;
                
                    if (m_startPosition.y - m_position.y < 0) {
                        
						if (m_level.IsSpriteOnScreen(gameObject))
                            Managers.AudioPlayer.PlaySound("ball_jump");
						
						m_bouncingBallState = BOUNCINGBALL_STATE_DOWN_END;
                        StartAnimation("end_down");
                        // Snapped back to the start so that landing error does not build up over
                        // many bounces.
                        m_position = m_startPosition;
                    }
                }
                break;
            case BOUNCINGBALL_STATE_DOWN_END:
                break;
            case BOUNCINGBALL_STATE_UP_START:
                break;
        }
	}

	public override void AnimationEnd() {
	    // The landing animation leads to take-off, and take-off leads to the rising state.
	    // Animation ends in UP or DOWN are ignored.
	    switch (m_bouncingBallState) {
	        case BOUNCINGBALL_STATE_DOWN_END:
                StartAnimation("start_up");
                m_bouncingBallState = BOUNCINGBALL_STATE_UP_START;
	            break;
	        case BOUNCINGBALL_STATE_UP_START:
                StartAnimation("move");
                m_bouncingBallState = BOUNCINGBALL_STATE_UP;
	            break;
	        default:
	            break;
	    }
	}

	/// <summary>
	/// Empty override: soda collisions leave pushVector unchanged.
	/// </summary>
	public override void OnSodaCollision(ref Vector2 pushVector) {
	}
}
