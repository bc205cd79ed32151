/*
 * Runs a timed soda stream fired from a level position at an angle in degrees. Setup builds a
 * bottle, a splash, six stream segments and twelve spray bubbles as child objects. Run is called
 * each tick with a millisecond delta and drives the whole effect from one timer: sound phases, a
 * shrink-then-fade sequence, bubble scrolling, rotation and the reach of the stream. Each Run
 * pushes the tip outward along the angle, then UpdateStream probes for collisions, moves the jet
 * end and splash to any hit, and may destroy a wall block or push a level object. Hide destroys
 * the children and stops whichever sound is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SodaJet : LevelObject {

    /// <summary>
    /// Total lifetime in milliseconds; the fade reaches zero alpha at this timer value.
    /// </summary>
    public const int SODA_TIME = 5 * 1000; // 5 seconds

    public const float SODA_ROTATE_STEP = 100f;
    
    private const int SODA_MAX_SEGMENTS = 6;
    /// <summary>
    /// Pixels per segment, equal to the 3 * 32 spacing used when the segments are laid out in
    /// Setup.
    /// </summary>
    private const int SODA_SEGMENT_LENGTH = 96;
    private const int SODA_MAX_SPRAY_BUBBLES = 12;
    private const float SODA_SPRAY_BUBBLE_SPEED = 1f;
    private const int SODA_START_SHRINKING = 4 * 1000; // 4 seconds
    private const int SODA_SOUND_START = 250;
    private const int SODA_SOUND_STOP = 4250;
    /// <summary>
    /// Pixels per second the tip may advance beyond last frame's length; a 16 ms tick allows 16 px.
    /// </summary>
    private const float SODA_STREAM_SPEED = 1000f;

    private enum SodaJetSoundState {
        SODAJET_SOUND_STARTING	= 0,
        SODAJET_SOUND_STREAM	= 1,
        SODAJET_SOUND_STOPPING	= 2
    }

    private enum SodaJetState {
        SODAJET_NORMAL		= 0,
        SODAJET_SHRINKING	= 1,
        SODAJET_DISAPPEAR	= 2
    }

    /// <summary>
    /// Ordered from the bottle outward; index 0 plays the start animation, the rest the mid
    /// animation.
    /// </summary>
    private List<SodaJetElement> m_sodaSegments = new List<SodaJetElement>(); 
    private List<SodaJetSprayBubble> m_sprayBubbles = new List<SodaJetSprayBubble>();
    
    private SodaJetElement m_bottle;
    private SodaJetElement m_splash;
    
    private SodaJetSoundState m_sodaJetSoundState;
    private SodaJetState m_sodaJetState;
    
    /// <summary>
    /// Jet tip in level pixels: reset each Run to the unobstructed tip, replaced by any hit, then
    /// extended by 20.
    /// </summary>
    private Vector2 m_collisionPoint;
    /// <summary>
    /// Degrees, kept within 0..360 by Rotate; 0 points along +x in level space.
    /// </summary>
    private float m_angle;
    private float m_rotateStep;
    private int m_collisionMapWidth;
    private int m_collisionMapHeight;
    
    /// <summary>
    /// Milliseconds since Setup, summed from Run's delta; all phase thresholds compare against it.
    /// </summary>
    private int m_timer;
    /// <summary>
    /// Timer value at which shrinking reached its 10% floor and the fade began.
    /// </summary>
    private int m_disappearStart;

    /// <summary>
    /// Both lengths are in pixels and capped at 576 (18 * 32).
    /// </summary>
    public float m_maxJetLength;
    public float m_currentJetLength;

    public static SodaJet Create(GameObject parent, Vector2 pos, float angle) {
        GameObject sodaJetObject = new GameObject("SodaJet");
        // The jet becomes a sibling of parent, not its child.
        sodaJetObject.transform.parent = parent.transform.parent.transform;

        SodaJet sodaJet = sodaJetObject.AddComponent<SodaJet>();
        sodaJet.Setup(parent, pos, angle);

        return sodaJet;
    }	

    /// <summary>
    /// The current level must already exist, because collision map size and level position are read
    /// from it.
    /// </summary>
    public void Setup(GameObject parent, Vector2 pos, float angle) {
        m_position = pos;
        m_angle = angle;

        m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STARTING;
        m_sodaJetState = SodaJetState.SODAJET_NORMAL;

        m_timer = 0;
        m_maxJetLength = 1.0f;
        m_currentJetLength = 1.0f;
        m_disappearStart = 0;
        m_rotateStep = 0;

        m_collisionMapWidth = Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth();
        m_collisionMapHeight = Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetHeight();

        Vector2 pl = Game.GetGame().GetCurrentLevel().GetLevelPos();
        Vector2 bottlePos;
        bottlePos.x = m_position.x - pl.x;
        bottlePos.y = m_position.y - pl.y;

        // Create bottle neck
        m_bottle = CreateSodaJetElement(gameObject);
        m_bottle.SetRotationPivot(bottlePos);
        m_bottle.StartAnimation("soda_bottle");

        // Create bottle splash
        m_splash = CreateSodaJetElement(parent.transform.parent.gameObject);
        m_splash.SetPosition(m_position);
        m_splash.StartAnimation("soda_splash");
        m_splash.SetAlpha(0.7f);

        for (int i = 0; i < SODA_MAX_SEGMENTS; i++) {
            m_sodaSegments.Add(CreateSodaJetElement(gameObject));

            if (i == 0) {
                m_sodaSegments[i].StartAnimation("soda_start");
            } else {
                m_sodaSegments[i].StartAnimation("soda_mid");
            }
            // Segments stack along local -y from the bottle; for example i = 2 sits 288 px below
            // it.
            m_sodaSegments[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y - (1 + i) * 3 * 32));
        }

        for (int i = 0; i < SODA_MAX_SPRAY_BUBBLES; i++) {
            m_sprayBubbles.Add(CreateSodaSprayBubble(gameObject));

            m_sprayBubbles[i].SetAlpha(0.2f);

            // Integer Random.Range excludes the upper bound, so this picks 1, 2 or 3.
            int rnd = Random.Range(1, 4);
            string animationName = "mid_translucent" + rnd;
            m_sprayBubbles[i].StartAnimation(animationName);

            // Spreads bubbles evenly over 576 px, 48 px apart; for example i = 3 starts at 144.
            m_sprayBubbles[i].SetDistance(18 * 32 * i / (float)SODA_MAX_SPRAY_BUBBLES);
            m_sprayBubbles[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y - m_sprayBubbles[i].GetDistance()));
        }

        Managers.AudioPlayer.PlaySound("soda_start");
    }

    public void Hide() {
        RemoveFromLayer(m_bottle.gameObject);
        for (int i = 0; i < m_sodaSegments.Count; i++) {
            RemoveFromLayer(m_sodaSegments[i].gameObject);			
        }
        for (int i = 0; i < m_sprayBubbles.Count; i++) {
            RemoveFromLayer(m_sprayBubbles[i].gameObject);
        }
        RemoveFromLayer(m_splash.gameObject);

        // Only the sound of the current phase is stopped.
        if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STOPPING) {
            Managers.AudioPlayer.StopSound("soda_stop");
        }
        else if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STREAM) {
            Managers.AudioPlayer.StopSound("soda_stream");
        }
        else if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STARTING) {
            Managers.AudioPlayer.StopSound("soda_start");
        }
    }

    public void StartRotating(float step) {
        m_rotateStep = step;
    }

    public void StopRotating() {
        m_rotateStep = 0;
    }

    /// <summary>
    /// The step length comes from Time.smoothDeltaTime in milliseconds; for example a step of 100
    /// over 20 ms turns 2 degrees.
    /// </summary>
    private void Rotate(int delta) {
        delta = (int)(Time.smoothDeltaTime * 1000);
        m_angle = m_angle + m_rotateStep * delta / 1000f;
        if (m_angle > 360) {
            m_angle = m_angle - 360;
        }
        if (m_angle < 0) {
            m_angle = m_angle + 360;
        }

        // Mirrors the angle and offsets it by 90 degrees to map the level-space angle onto the
        // object's z rotation.
        float modifiedAngle = 360.0f - m_angle;
        transform.localRotation = Quaternion.AngleAxis(modifiedAngle - 90, Vector3.forward);
    }
    
    /// <summary>
    /// Reports the first object listed in SodaCollisionDetection.TriggeringObjs that is still in
    /// the level, is colliding and accepts soda; x and y are used only as the hit position.
    /// </summary>
    bool CheckCollisionsWithGameObjects(int x, int y) {
        List<LevelObject> allObjects = Game.GetGame().GetCurrentLevel().GetGameObjects();
        for (int i = 0; i < SodaCollisionDetection.TriggeringObjs.Count; i++) {
            if (allObjects.Contains(SodaCollisionDetection.TriggeringObjs[i])) {
                if (SodaCollisionDetection.TriggeringObjs[i].IsColliding() && SodaCollisionDetection.TriggeringObjs[i].CollidesWithSoda()) {
                    CollisionWithGameObject(SodaCollisionDetection.TriggeringObjs[i], new Vector2(x, y));
                    return true;
                }
            }
        }

        return false;
    }

    bool CheckCollisions(int x, int y) {
        // Short-circuits, so game objects are checked only when the environment reports no hit.
        return CheckEnvironmentCollisions(x, y) || CheckCollisionsWithGameObjects(x, y);
    }

    bool CheckEnvironmentCollisions(int x, int y) {
        // Outside the map counts as a hit but leaves the jet end unchanged.
        if (x > m_collisionMapWidth - 1 || x < 0 || y > m_collisionMapHeight - 1 || y < 0) {
            return true;
        }

        // Cells with bit 32 stop the jet; cells that also have bit 64 get their wall block
        // destroyed.
        if ((CollisionHandler.Instance.GetCollision(x, y) & 32) == 32) {
            CollisionOccured(new Vector2(x, y), CollisionHandler.Instance.GetCollision(x, y));
            return true;
        }

        return false;
    }

    void CollisionWithGameObject(LevelObject gameObject, Vector2 position) {
        // Ends the jet 25 px past the contact point and hands the unit direction to the object by
        // reference.
        Vector2 velocity = SetJetEnd(position, 25f);
        gameObject.OnSodaCollision(ref velocity);
    }

    void CollisionOccured(Vector2 position, int collisionId) {
        SetJetEnd(position, 0);

        if ((collisionId & 64) == 64) {
            Game.GetGame().GetCurrentLevel().DestroyNormalWallBlockAt(position);
        }
    }

    /// <summary>
    /// Returns the unit direction from the origin to jetEnd and stretches the end by prolong; from
    /// (0,0) to (30,40) with prolong 20, the direction is (0.6,0.8), the length 70 and the end
    /// (42,56).
    /// </summary>
    Vector2 SetJetEnd(Vector2 jetEnd, float prolong) {
        m_collisionPoint = new Vector2(jetEnd.x, jetEnd.y);

        Vector2 startPoint = m_position;
        float sodaJetLength = Mathf.Sqrt((m_collisionPoint.x - startPoint.x) * (m_collisionPoint.x - startPoint.x) + (m_collisionPoint.y - startPoint.y) *
                                (m_collisionPoint.y - startPoint.y));

        Vector2 velocity = (m_collisionPoint - m_position) / sodaJetLength;
        sodaJetLength += prolong;
        m_collisionPoint += velocity * prolong;

        SetJetLength(sodaJetLength);

        m_splash.SetPosition(m_collisionPoint);

        return velocity;
    }

    /// <summary>
    /// Hides the segments beyond the length and never shows any, so Run must re-show them all
    /// first. For example, 300 px gives 3 segments and hides indices 3 to 5. The cap of 5 always
    /// hides index 5, and angles between 45 and 135 hide one more.
    /// </summary>
    void SetJetLength(float sodaJetLength) {
        m_currentJetLength = sodaJetLength;
        if (m_currentJetLength >= 18 * 32) {
            m_currentJetLength = 18 * 32;
        }
        int segments = (int)m_currentJetLength / SODA_SEGMENT_LENGTH;

        segments = Mathf.Min(SODA_MAX_SEGMENTS - 1, segments);
        if (m_angle < 135 && m_angle > 45) {
            segments--;
        }

        for (int i = 0; i < SODA_MAX_SEGMENTS; i++) {
            if (i >= segments) {
                m_sodaSegments[i].SetVisible(false);
            }
        }
    }

    public void Run(int delta) {
        m_timer = m_timer + delta;

        // Sound moves from starting to a looping stream after 250 ms and to stopping after 4250
        // ms; stopping is final.
        switch(m_sodaJetSoundState) {
        case SodaJetSoundState.SODAJET_SOUND_STARTING:
            if (m_timer > SODA_SOUND_START) {
                m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STREAM;

                Managers.AudioPlayer.StopSound("soda_start");
                Managers.AudioPlayer.PlaySound("soda_stream", true);
            }
            break;
        case SodaJetSoundState.SODAJET_SOUND_STREAM:
            if (m_timer > SODA_SOUND_STOP) {
                m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STOPPING;

                Managers.AudioPlayer.StopSound("soda_stream");
                Managers.AudioPlayer.PlaySound("soda_stop");
            }
            break;
        }

        switch(m_sodaJetState) {
        case SodaJetState.SODAJET_NORMAL:
            if (m_timer > SODA_START_SHRINKING) {
                m_sodaJetState = SodaJetState.SODAJET_SHRINKING;
            }
            break;
        case SodaJetState.SODAJET_SHRINKING:
            // At 4000 ms this is 1 and at 5000 ms it is 0, so the cosine eases the scale from 1
            // through 0.5 at 4500 ms. It drops below 0.1 at about 4795 ms, where the fade takes
            // over.
            float animationPercentage = (SODA_TIME - m_timer) / 1000.0f;

            float angle = (1.0f - animationPercentage) * 3.1415926535897932384626433832795f;
            float distance = (Mathf.Cos(angle) + 1) / 2;

            if (distance < 0.10f) {
                m_sodaJetState = SodaJetState.SODAJET_DISAPPEAR;
                m_disappearStart = m_timer;

                distance = 0.10f;
            }

            m_splash.SetUserScale(new Vector2(distance, distance));
            for (int i = 0; i < m_sodaSegments.Count; i++) {
                // Segments narrow in width only; their length stays unchanged.
                m_sodaSegments[i].SetUserScale(new Vector2(distance, 1));
            }

            break;
        case SodaJetState.SODAJET_DISAPPEAR:
            // Falls linearly from 1 at m_disappearStart to 0 at SODA_TIME; a start of 4800 and a
            // timer of 4900 give 0.5.
            float alpha = (float)(m_timer - m_disappearStart) / (SODA_TIME - m_disappearStart);
            alpha = 1f - alpha;
            // Past SODA_TIME the formula would go negative, so alpha is pinned to 0.
            if (m_timer > SODA_TIME) {
                alpha = 0;
            }

            m_splash.SetAlpha(alpha);
            for (int i = 0; i < m_sodaSegments.Count; i++) {
                m_sodaSegments[i].SetAlpha(alpha);
            }
            break;
        }
        for (int i = 0; i < m_sprayBubbles.Count; i++) {
            // Bubbles travel 1 px per millisecond and wrap every 576 px, restarting with a random
            // animation.
            m_sprayBubbles[i].SetDistance(m_sprayBubbles[i].GetDistance() + SODA_SPRAY_BUBBLE_SPEED * delta);
            while (m_sprayBubbles[i].GetDistance() > 576) {
                m_sprayBubbles[i].SetDistance(m_sprayBubbles[i].GetDistance() - 576);
                int rnd = Random.Range(1,4);
                string animationName = "mid_translucent" + rnd; //change animation as they start again from the beginning
                m_sprayBubbles[i].StartAnimation(animationName);
            }
            m_sprayBubbles[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y - m_sprayBubbles[i].GetDistance()));
            m_sprayBubbles[i].SetVisible(true);

            // A bubble shows only between 20 px from the bottle and the current jet length.
            if (m_sprayBubbles[i].GetDistance() > m_currentJetLength || m_sprayBubbles[i].GetDistance() < 20) {
                m_sprayBubbles[i].SetVisible(false);
            }
        }

        Rotate(delta);

        // The reach grows from last frame's length, so after a blocked frame the tip re-extends
        // gradually, clamped to 2 to 576 px.
        m_maxJetLength = m_currentJetLength + SODA_STREAM_SPEED * delta /1000f; // soda stream speed * delta
        m_maxJetLength = Mathf.Min(18 * 32, m_maxJetLength);
        m_maxJetLength = Mathf.Max(2, m_maxJetLength);

        Vector2 direction;
        // Truncated to whole pixels to match the collision map grid.
        direction.x = (int)(m_position.x + m_maxJetLength * Mathf.Cos(m_angle * 3.1415926535897932384626433832795f / 180));
        direction.y = (int)(m_position.y + m_maxJetLength * Mathf.Sin(m_angle * 3.1415926535897932384626433832795f / 180));

        m_collisionPoint.x = direction.x;
        m_collisionPoint.y = direction.y;

        // Must run before UpdateStream, whose SetJetLength hides the surplus segments.
        for (int i = 0; i < m_sodaSegments.Count; i++) {
            m_sodaSegments[i].SetVisible(true);
        }

        UpdateStream(delta);
    }

    /// <summary>
    /// Probes the origin and each bubble's world position, converted to level pixels with y flipped
    /// and divided by the pixel scale. Hidden bubbles beyond the jet are still probed. Each hit
    /// rewrites m_collisionPoint, so later hits override earlier ones, and the final call extends
    /// the result by 20 px.
    /// </summary>
    public void UpdateStream(int delta) {
        CheckCollisions((int)m_position.x, (int)m_position.y);

        foreach (LevelObject sprayBubble in m_sprayBubbles) {
            var sodaJetBubblePosition = new Vector2(sprayBubble.transform.position.x - Game.GetGame().GetCurrentLevel().transform.position.x,
                Game.GetGame().GetCurrentLevel().transform.position.y - sprayBubble.transform.position.y);
            CheckCollisions((int)(sodaJetBubblePosition.x / GfxManager.m_pixelScale), (int)(sodaJetBubblePosition.y / GfxManager.m_pixelScale));
        }

        SetJetEnd(m_collisionPoint, 20f);
    }

    public void Release() {
    }

    /// <summary>
    /// Returns null when the level's Giana has no SodaPrefab; otherwise it parents the instance and
    /// sets its z order to -0.35.
    /// </summary>
    SodaJetElement CreateSodaJetElement(GameObject parent) {
        GameObject prefabSodaJet = Game.GetGame().GetCurrentLevel().m_giana.SodaPrefab;
        if (prefabSodaJet == null) {
            return null;
        }

        GameObject instanceSodaJet = (GameObject)Object.Instantiate(prefabSodaJet);
        instanceSodaJet.name = "sodajetelement";
        instanceSodaJet.transform.parent = parent.transform;
        instanceSodaJet.GetComponent<SodaJetElement>().m_ZOrder = -0.35f;

        return instanceSodaJet.GetComponent<SodaJetElement>();
    }

    SodaJetSprayBubble CreateSodaSprayBubble(GameObject parent) {
        // Loaded by path from Resources; returns null when the prefab is absent.
        GameObject prefabSodaSprayBubble = (GameObject)Resources.Load("prefabs/sodajetspraybubble", typeof(GameObject));
        if (prefabSodaSprayBubble == null) {
            return null;
        }

        GameObject instanceSodaSprayBubble = (GameObject)Object.Instantiate(prefabSodaSprayBubble);
        instanceSodaSprayBubble.name = "sodajetspraybubble";
        instanceSodaSprayBubble.transform.parent = parent.transform;

        return instanceSodaSprayBubble.GetComponent<SodaJetSprayBubble>();
    }

    private void RemoveFromLayer(GameObject removeObj) {
        // Unity's Destroy takes effect at the end of the frame.
        Destroy(removeObj);
    }
}
