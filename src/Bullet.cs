/*
 * Projectile fired by a Character. Setup sets its direction and shooter, and each update syncs the
 * transform, then moves the bullet while it is flying. The Check methods test terrain and
 * characters but do not call Hit themselves. Hit stops movement, tells the shooter and plays the
 * hit animation, and the bullet destroys its game object when that animation ends. Terrain tests
 * sample the collision handler over the bullet's box in steps of three units, while character
 * tests search the bullet's own CollisionDetection trigger list.
 */
using UnityEngine;

public class Bullet : LevelObject {
    public enum EnvironmentCollision {
        NONE,
        GROUND_COLLISION,
        WATER_COLLISION,
        OTHER_COLLISION
    }

    public enum BulletDir {
        LEFT,
        RIGHT,
        DOWN
    }

    public enum HitTarget {
        HERO,
        ENEMY,
        WATER,
        ENVIRONMENT
    }

    protected enum BulletState {
        BULLET_START,
        BULLET_FLY,
        BULLET_HIT
    }

    protected Vector2 m_directionVector;
    /// <summary>
    /// Speed in level units per second; this class never sets it.
    /// </summary>
    protected float m_velocity;
    protected BulletState m_state;

    private Rect m_collisionRect;
    private int m_collisionLayerWidth;
    private int m_collisionLayerHeight;

    protected Character m_shooter;
    /// <summary>
    /// Set only by the int overload of Setup.
    /// </summary>
    protected int m_bulletDir;

    /// <summary>
    /// Instantly prepares the bullet by specifying its direction and shooter.
    /// </summary>
    /// <param name="dir">Direction of bullet (left or right)</param>
    /// <param name="shooter">Shooter character</param>
    public void Setup(int dir, Character shooter) {
        // Level y grows downward, so DOWN is (0, 1); left and right are unit x vectors.
        if (dir == (int)BulletDir.DOWN) { //down
            m_directionVector.x = 0;
            m_directionVector.y = 1;
        } else {
            m_directionVector.x = (dir == (int)BulletDir.RIGHT) ? 1 : -1;	//1=right 0=left
            m_directionVector.y = 0; //neutral height
        }

        m_bulletDir = dir;
        m_shooter = shooter;
    }

    /// <summary>
    /// Instantly prepares the bullet by specifying its direction and shooter.
    /// </summary>
    /// <param name="dir">Direction of bullet</param>
    /// <param name="shooter">Shooter character</param>
    public void Setup(Vector2 dir, Character shooter) {
        // The vector is used as given, without normalizing, so its length scales the speed.
        // m_bulletDir is left unchanged.
        m_directionVector = dir;
        m_shooter = shooter;
    }

    /// <summary>
    /// Called by Unity when game is started.
    /// </summary>
    protected override void Start() {
        base.Start();
    }

    /// <summary>
    /// Called by Unity every frame and gets passed the Engine delta.
    /// </summary>
    /// <param name="delta">The amount of time in milliseconds passed since last frame.</param>
    protected override void UpdateTimed(int delta) {
        // The transform is synced before moving, so it shows the previous frame's position.
        base.UpdateTimed(delta);

        switch (m_state) {
            case BulletState.BULLET_START:
                // The first update only switches state, so movement starts one frame later.
                m_state = BulletState.BULLET_FLY;
                break;

            case BulletState.BULLET_FLY:
                DoMove(delta);
                break;
            
            case BulletState.BULLET_HIT:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Causes the bullet to start moving in its direction and also calls the AI methods to 
    /// determine collision etc.
    /// </summary>
    /// <param name="delta">The amount of time in milliseconds passed since last frame.</param>
    protected virtual void DoMove(int delta) {
        // Example: a velocity of 300 and a delta of 16 ms move the bullet 4.8 units along its
        // direction.
        m_position.x += m_directionVector.x * m_velocity * delta * 0.001f;
        m_position.y += m_directionVector.y * m_velocity * delta * 0.001f;
    }

    /// <summary>
    /// Sets the direction the bullet will be moving in.
    /// </summary>
    /// <param name="dir">The direction as Vector2</param>
    private void SetDirection(Vector2 dir) {
        m_directionVector = dir;
    }

    /// <summary>
    /// Gets the direction the bullet is flying in as a Vector2.
    /// </summary>
    /// <returns>The direction the bullet is flying in as a Vector2</returns>
    private Vector2 GetDirection() {
        return m_directionVector;
    }

    /// <summary>
    /// Hit notifier, gets called when the bullet has hit something.
    /// </summary>
    /// <param name="target">The target that it has hit. Options are HERO, ENEMY and ENVIRONEMENT</param>
    public virtual void Hit(HitTarget target) {
        // m_shooter is used without a null check, so Setup must have run first. The state change
        // stops further DoMove calls.
        m_state = BulletState.BULLET_HIT;
        m_shooter.BulletHit();
        StartAnimation("hit");
    }

    /// <summary>
    /// Checks if the bullet has hit the environment (blocks etc).
    /// </summary>
    /// <returns>Returns whether a collision occured. If not, NONE is returned.</returns>
    public virtual EnvironmentCollision CheckEnvironmentCollision() {
        CollisionHandler ch = CollisionHandler.Instance;

        // Layer sizes are reread from the gameplay layer on every call.
        m_collisionLayerWidth = Game.GetGame().GetCurrentLevel().GetLayer(LayerType.Layer_GP).GetWidth();
        m_collisionLayerHeight = Game.GetGame().GetCurrentLevel().GetLayer(LayerType.Layer_GP).GetHeight();

        // The box x and y act as offsets to the left of and above the position. Example: position
        // (100.4, 50.2) with box x −10 and y −8 gives xmin 90, xmax 100, ymin 50 and ymax 43.
        int xmin = (int)(Mathf.Floor(m_position.x) + m_collisionBox.x);
        int xmax = (int)m_position.x; xmax = Mathf.Min(m_collisionLayerWidth - 1, xmax);
        int ymin = (int)(Mathf.Ceil(m_position.y) - 1.0f);
        int ymax = (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y);
        ymin = Mathf.Min(m_collisionLayerHeight, ymin);

        xmin = Mathf.Max(0, xmin);
        ymax = Mathf.Max(0, ymax);

        // Cells are sampled every third unit, starting at the bottom-right corner. For the example
        // above, x is 100, 97, 94, 91 and y is 50, 47, 44, so cells between the samples are not
        // read.
        for (int i = xmax; i >= xmin; i -= 3) {
            for (int j = ymin; j >= ymax; j -= 3) {
                int col = ch.GetCollision(i, j);

                // Water is tested first, so a cell with both bits reports water.
                if ((col & 4) == 4) { // water
                    return EnvironmentCollision.WATER_COLLISION;
                } else if ((col & 32) == 32) { // ground
                    return EnvironmentCollision.GROUND_COLLISION;
                }
            }
        }

        // Reached only when no terrain was hit. A box that lies wholly outside the layer bounds
        // reports OTHER_COLLISION.
        if (xmin > m_collisionLayerWidth - 1) {
            return EnvironmentCollision.OTHER_COLLISION;
        }

        if (ymax > m_collisionLayerHeight - 1) {
            return EnvironmentCollision.OTHER_COLLISION;
        }

        if (xmax < 0) {
            return EnvironmentCollision.OTHER_COLLISION;
        }

        if (ymin < 0) {
            return EnvironmentCollision.OTHER_COLLISION;
        }

        return EnvironmentCollision.NONE;
    }

    /// <summary>
    /// Checks if the bullet has hit the specified enemy.
    /// </summary>
    /// <param name="enemy">The enemy that you want to check against if you have hit it.</param>
    /// <returns>Returns true is bullet has hit specified enemy, false if it hasn't.</returns>
    public virtual bool CheckEnemyCollision(Enemy enemy) {
        return CheckCharacterCollision(enemy);
    }

    /// <summary>
    /// Checks if the bullet has hit the specified hero.
    /// </summary>
    /// <param name="hero">The hero that you want to check against if you have hit it.</param>
    /// <returns>Returns true is bullet has hit specified hero, false if it hasn't.</returns>
    public virtual bool CheckHeroCollision(Hero hero) {
        return CheckCharacterCollision(hero);
    }

    /// <summary>
    /// Checks if the bullet has hit the specified character.
    /// </summary>
    /// <param name="character">The character that you want to check against if you have hit it.</param>
    /// <returns>Returns true is bullet has hit specified character, false if it hasn't.</returns>
    protected bool CheckCharacterCollision(Character character) {
        // A character that has stopped colliding never counts as hit.
        if (character.IsColliding()) {
            LevelObject[] levelObjs = (this.GetComponent<CollisionDetection>()).TriggerObjArray;
            if (levelObjs.Length > 0) {
                // Walks this bullet's trigger list from the end and skips null entries, which
                // include destroyed objects. The first reference equal to the character gives
                // true.
                for (int i = levelObjs.Length - 1; i >= 0; i--) {
                    if (levelObjs[i] == null) continue;

                    if (levelObjs[i] == character)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// This method is called when an animation is ended.
    /// </summary>
    public override void AnimationEnd() {
        // Only the end of the hit animation matters; the bullet destroys its own game object
        // there.
        switch (m_state) {
            case BulletState.BULLET_START:
                break;

            case BulletState.BULLET_FLY:
                break;

            case BulletState.BULLET_HIT:
                Object.Destroy(this.gameObject);
                break;
        }
    }
}
