/*
 * Rolling collectable ball that appears facing the hero's direction, first plays an "up" animation
 * in place, and only then starts rolling. The switch to rolling is made from AnimationEnd, and
 * movement while rolling comes from the GroundEnemy base update.
 */
using UnityEngine;

public class Ball : GroundEnemy {
    private enum BallState {
        BALL_START,
        BALL_ROLLING
    };

    /// <summary>
    /// Defaults to BALL_START, so the first animation end moves the ball into rolling.
    /// </summary>
    private BallState m_ballState;

    /// <summary>
	/// Initializes a new instance of the <see cref="Ball"/> class.
	/// </summary>
	public Ball() {
	}

	protected override void Start() {
	    base.Start();

        // The ball rolls the way the hero faces at spawn time.
        m_direction = Game.GetGame().GetCurrentLevel().m_giana.GetDirection();
        m_collidesWithSoda = false;
        m_flags = GAMEOBJ_FLAG_COLLECTABLE;

        SetCollisionBox(new Rect(-32.0f, -32.0f, 64.0f, 32.0f));
	    SetHeroCollisionBox(new Rect(-32.0f, -64.0f, 64.0f, 64.0f));

	    StartAnimation("up");
    }

	/// <summary>
	/// Updates the ball.
	/// </summary>
	/// <param name="delta">The time passed since the last call to this methog.</param>
	protected override void UpdateTimed(int delta) {
	    switch (m_ballState) {
	        case BallState.BALL_START:
	            //only keep the position in sync - wait for end of anim
	            _UpdatePosition();
	            break;

	        case BallState.BALL_ROLLING:
	            base.UpdateTimed(delta);
	            break;
	    }
    }

	/// <summary>
	/// Changes the direction: walks to the opposite.
	/// </summary>
	protected override void ChangeDirection() {
	    switch (m_direction) {
	        case CharacterDirection.DIR_LEFT:
	            // Steps 2 units back toward the side it came from before reversing.
	            m_position.x += 2.0f;
	            m_direction = CharacterDirection.DIR_RIGHT;
	            break;

	        case CharacterDirection.DIR_RIGHT:
	            m_position.x -= 2.0f;
	            m_direction = CharacterDirection.DIR_LEFT;
	            break;

	        default:
	            break;
	    }

        ProcessDirection();
    }

	/// <summary>
	/// Processes the direction: in our case sets walking animation and moves to the right direction.
	/// </summary>
	protected override void ProcessDirection() {
	    // Chooses the move call and the matching animation for the current direction; any other
	    // direction leaves the ball as it is.
	    switch (m_direction) {
	        case CharacterDirection.DIR_LEFT:
	            MoveLeft();
                StartAnimation("left");
	            break;

            case CharacterDirection.DIR_RIGHT:
	            MoveRight();
                StartAnimation("right");
	            break;

	        default:
	            break;
	    }
	}

	/// <summary>
	/// Start new animation with corect starting frame depending on current animation.
	/// </summary>
	/// <param name="animName">animations's name.</param>
	private void StartAnimationWithCorrectFrame(string animName) {
	    // Mirrors the frame position: with 8 frames and frame 2 showing, the result is 5. It is
	    // then clamped to [0, max - 1].
	    int frameNo = GetCurrentAnimation().GetMaxFrameNumber() - 1 - GetCurrentAnimation().GetCurrentFrameNumber();

        frameNo = Mathf.Min(frameNo, GetCurrentAnimation().GetMaxFrameNumber() - 1);
	    frameNo = Mathf.Max(0, frameNo);

	    StartAnimation(animName, frameNo);
	}

	/// <summary>
	/// This method is called when an animation is ended.
	/// </summary>
	public override void AnimationEnd() {
	    switch (m_ballState) {
	        case BallState.BALL_START:
                // Only the first animation end has an effect; ends while rolling fall to the
                // default case and are ignored.
                StartAnimation(m_direction == CharacterDirection.DIR_RIGHT ? "right" : "left");
                m_ballState = BallState.BALL_ROLLING;
	            break;

	        default:
	            break;
	    }
	} 
}
