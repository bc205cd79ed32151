/*
 * Flying bee that plays a looping fly sound while it is visible and alive, and has its own water
 * death.
 */
using UnityEngine;

public class Bee : FlyingEnemy {
    private AudioSource m_sound;

	/// <summary>
	/// Initializes a new instance of the <see cref="Bee"/> class.
	/// </summary>
	public Bee() {
	}

	protected override void Start() {
        base.Start();
    }

	protected override void UpdateTimed(int delta) {
        //play fly sound
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING) {
            // The loop runs only while the bee is neither inactive nor falling. Leaving the screen
            // stops the loop and destroys its object, and because Unity reports the destroyed
            // source as null, a new loop starts when the bee is on screen again.
            if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject)) {
                if (m_sound == null)
                    m_sound = Managers.AudioPlayer.PlayMultiSound("bee_fly", true);
            } else {
                if (m_sound != null && m_sound.isPlaying) {
                    m_sound.Stop();
                    Destroy(m_sound.gameObject);
                }
            }
        }
            
        
		base.UpdateTimed(delta);
	}

	protected override void Die(string anim) {
	    SetCollisionBox(new Rect(-32.0f, -60.0f, 64.0f, 60.0f));

        if (m_sound != null) {
            m_sound.Stop();
            Destroy(m_sound.gameObject);
        }

	    // A water death only plays the splash sound; the base Die is skipped.
	    if (anim != "die_water") {
            base.Die(anim);
	    } else {
	        Managers.AudioPlayer.PlaySound("water_fall");
	    }
	}

	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox) {
        // Landing on water shifts the bee 32 units down and switches it to the second AnimSprite.
        // It then dies without the base death handling and becomes inactive.
        if (specs == CollisionSpecs.COLLISION_BOTTOM_WALL && (collisionId & m_waterCollisionId) == m_waterCollisionId) {
            m_position.y += 32.0f;
            SetCurrentAnimSpriteIndex(1);
	        Die("die_water");
            SetState(CharacterState.STATE_INACTIVE);
        } else {
            base.CollisionOccured(specs, position, collisionId, cbox);
        }
    }
}
