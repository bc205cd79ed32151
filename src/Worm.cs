/*
 * Moves a worm in alternating steps and pauses, switching phase at each animation end rather than
 * in each update. AnimationEnd toggles between a step phase (walk animation, MOVE_RUN) and a hold
 * phase (hold animation, MOVE_NONE), and ends a turn in the hold phase. UpdateAcceleration turns
 * the move state into velocity: full speed while running, zero when turning or slowing down.
 */
using UnityEngine;

public class Worm : GroundEnemy
{
    private enum WormWalkState
    {
        WORM_STEP,
        WORM_HOLD
    }

    private WormWalkState m_wormState;
    public Worm()
    {
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        //code is on override for animation end
    }

    public override void AnimationEnd()
    {

        // A finished turn always lands in the hold phase; its step sound checks only visibility,
        // not pause.
        if (m_moveState == CharacterMoveState.MOVE_TURN)
        {
            if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject))
            {
                Managers.AudioPlayer.PlaySound("worm_walk");
            }

            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "hold_left" : "hold_right");
            m_wormState = WormWalkState.WORM_HOLD;
            m_moveState = CharacterMoveState.MOVE_NONE;
        }
        else
        {
            switch (m_wormState)
            {
                case WormWalkState.WORM_STEP:
                    // The step sound plays only for an on-screen worm while the game is not
                    // paused.
                    if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject) && !Game.GetGame().IsPaused())
                    {
                        Managers.AudioPlayer.PlaySound("worm_walk");
                    }

                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "hold_left" : "hold_right");
                    m_wormState = WormWalkState.WORM_HOLD;
                    m_moveState = CharacterMoveState.MOVE_NONE;
                    break;
                case WormWalkState.WORM_HOLD:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "left" : "right");
                    m_wormState = WormWalkState.WORM_STEP;
                    m_moveState = CharacterMoveState.MOVE_RUN;
                    break;
            }
        }
    }

    protected override void UpdateAcceleration(int delta)
    {
        switch (m_moveState)
        {
            // Walk is promoted to run without setting speed, so full speed applies from the next
            // call.
            case CharacterMoveState.MOVE_WALK:
                m_moveState = CharacterMoveState.MOVE_RUN;
                break;
            case CharacterMoveState.MOVE_RUN:
                m_horizontalVelocity = m_maxHorizontalVelocity;
                break;
            case CharacterMoveState.MOVE_TURN:
                m_horizontalVelocity = 0;
                break;
            // Slowing down stops the worm at once and ends its movement.
            case CharacterMoveState.MOVE_SLOWDOWN:
                m_horizontalVelocity = 0;
                SetMoveState(CharacterMoveState.MOVE_NONE);
                break;
            default:
                break;
        }
    }
}
