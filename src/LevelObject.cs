/*
 * Base behaviour for every placed level object: it reads its level position from XML, converts
 * that position to the transform on each play frame, and drives either a set of AnimSprite
 * components or, when NewAnim is set, an Animator on the first child. Unity calls Awake, Start and
 * Update in that order, and Update runs only while the game is in the play state, handing
 * subclasses a clamped millisecond delta through UpdateTimed. AnimSprite components call back into
 * AnimationEnd and AnimationStartFrame, which is how auto-destroy works and how the hero collision
 * box follows each frame's offset. Tint, alpha and visibility calls go either to the first child's
 * sprite renderers or to every AnimSprite, depending on NewAnim.
 */
using UnityEngine;

/// <summary>
/// The LevelObject class is root object for all sprites;
/// </summary>
public class LevelObject : MonoBehaviour, AnimationListener {
	public const int GAMEOBJ_FLAG_NONE = 0x00;
	public const int GAMEOBJ_FLAG_ENEMY = 0x01;
	public const int GAMEOBJ_FLAG_COLLECTABLE = 0x02;
	public const float SODA_JET_PUSH_FORCE = 400f;

	public bool NewAnim;

	public string m_defaultAnim = string.Empty;

	/// <summary>
	/// Written into the z of the local position on every position sync, so it sets draw depth
	/// against other objects.
	/// </summary>
	public float m_ZOrder = -0.15f;

	public bool m_playDefaultAnim = false;

	/// <summary>
	/// Level coordinates with y growing downward; _UpdatePosition flips y when writing the
	/// transform.
	/// </summary>
	public Vector2 m_position = new Vector2();

	protected Vector2 m_deltaPos = new Vector2();

	public Rect m_collisionBox;
	/// <summary>
	/// Hero box without the animation offset. AnimationStartFrame rebuilds m_heroCollisionBox from
	/// it, so offsets never accumulate.
	/// </summary>
	protected Rect m_orgCollisionBox;
	protected  Rect m_heroCollisionBox;
	protected  bool m_collide = true;
	protected  bool m_collidesWithSoda = false;
	protected   int m_flags = GAMEOBJ_FLAG_NONE;
	protected   float m_rotate;
	protected float m_pixelScale;

	private GfxManager m_gfxManager;
	public Vector2 m_offset = new Vector2();
	public bool m_active = true;

	private bool m_autoDestroyAfterAnim = false;

	private Game GianaGame;

	/// <summary>
	/// Selects which AnimSprite component StartAnimation plays on the legacy path; it changes only
	/// through SetCurrentAnimSpriteIndex.
	/// </summary>
	private int m_animSpriteIndex = 0;

	private string m_currentAnimName;

	private Transform m_leveObjectTransform;

	private string InvokeAnimName;

	public Vector3 m_oLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// Upper bound, in seconds, on the frame time passed on, so one long frame gives at most 200 ms
	/// of movement.
	/// </summary>
	public float MaxDeltatime = 0.2f;


	protected virtual void Awake() {
		// Cached here; _UpdatePosition and SetUserScale write through this reference.
		m_leveObjectTransform = transform;
	}

	protected virtual void Start() {
		m_pixelScale = GfxManager.m_pixelScale;

		// A configured default animation is not started here but on the first play-state Update.
		if(m_defaultAnim != string.Empty)
			m_playDefaultAnim = true;

		// Both boxes start from the inspector value, and SetHeroCollisionBox also stores it as the
		// unshifted original.
		SetCollisionBox(m_collisionBox);
		SetHeroCollisionBox(m_collisionBox);

		m_animSpriteIndex = 0;

		GianaGame = Game.GetGame();
	}

	protected virtual void Update() {
		if (GianaGame.GetState() != Game.GameState.GAME_STATE_PLAY)
			return;

		// Runs once, because the flag is cleared after starting. Update returns earlier in any
		// other game state, so the animation waits until play begins.
		if(m_playDefaultAnim) {
			StartAnimation(m_defaultAnim);	
			m_playDefaultAnim = false;
		}

		// Example: a 0.5 s hitch is clamped to 0.2 and passed as 200. A 16.7 ms frame becomes 16
		// because the cast truncates.
		int delta = (int)(Mathf.Min(MaxDeltatime, Time.deltaTime) * 1000.0f);
		
		// While the game is paused, the default animation can still start but nothing moves.
		if (!GianaGame.IsPaused())
			UpdateTimed(delta);
	}

	protected virtual void UpdateTimed(int delta) {
		_UpdatePosition();
	}

	public virtual void Parse(XMLNode node) {
		// Only the @x and @y attributes are read, and Convert.ToInt32 throws on non-numeric text.
		int x = System.Convert.ToInt32(node.GetValue("@x"));
		int y = System.Convert.ToInt32(node.GetValue("@y"));

		m_position = new Vector2(x, y);
	}

	public bool IsActive() {
		return m_active;
	}

	/// <summary>
	/// Update the position.
	/// </summary>
	public void _UpdatePosition() {
		// Level units become scene units through the pixel scale, and y is negated because the
		// level's y axis points down. With a scale of 0.01, position (200, 50) becomes (2, -0.5,
		// m_ZOrder).
		m_oLocalPosition.x = m_position.x * m_pixelScale;
		m_oLocalPosition.y = -m_position.y * m_pixelScale;
		m_oLocalPosition.z = m_ZOrder;

		m_leveObjectTransform.localPosition = m_oLocalPosition;
	}

	public void StartAnimation(string name) {
		// Unity reports a destroyed object as null, so calls that arrive after destruction are
		// ignored.
		if (this == null)
			return;
		
		// Stored before any early return; with a GlobalAnimSet the set's own name replaces it
		// below.
		m_currentAnimName = name;
		
		GlobalAnimSet globalAnim;
		string animSetAnimName = name;
		try {
			globalAnim = GetComponent<GlobalAnimSet>();
		} catch (System.NullReferenceException e){
			Debug.Log("GlobalAnim Failed"+e);
			return;
		}

		// A GlobalAnimSet maps the logical name to the set's own name. Without one, Animator
		// objects play nothing and legacy objects use the name unchanged.
		if (globalAnim != null) {
			m_currentAnimName = animSetAnimName = globalAnim.GetAnimName(name);
		}
		else if (NewAnim) {
			return;
		}


		// A clip plays only when the first child's controller has one with exactly the mapped
		// name; otherwise the current state keeps running.
		if (NewAnim) {
			//Loop through all animations
			AnimationClip[] anims = transform.GetChild(0).GetComponent<Animator>().runtimeAnimatorController.animationClips;
			for (int i = 0; i < anims.Length; i++) {
				//Compare to gfxname
				if (anims[i].name == animSetAnimName) {
					//Play animation
				    transform.GetChild(0).GetComponent<Animator>().Play(animSetAnimName);
				}
			}
		}
		else {
			// Legacy path: shows only the indexed AnimSprite, hides the rest, and registers this
			// object so AnimationEnd and AnimationStartFrame are called back.
			AnimSprite[] aniSprites = GetComponents<AnimSprite>();
			AnimSprite animSprite = aniSprites[m_animSpriteIndex];

			if (animSprite == null) {
				return;
			}

			ShowAnimSprite(m_animSpriteIndex);

			animSprite.m_animListener = this;
			if (animSprite.PlayAnim(animSetAnimName)) {}
		}
	}

	/// <summary>
	/// The destroy flag is set after the animation starts and stays set until a later call passes
	/// false. AnimationEnd then destroys the whole game object.
	/// </summary>
	public void StartAnimation(string name, bool destroyafteranim) {
		StartAnimation(name);
		m_autoDestroyAfterAnim = destroyafteranim;
	}

	public void StartAnimation(string name, int frameNo) {
		StartAnimation(name);
    }

	/// <summary>
	/// Plays on the AnimSprite at animIndex without storing that index, so later StartAnimation
	/// calls go back to m_animSpriteIndex.
	/// </summary>
	public void StartAnimationEx(string name, int animIndex) {
		if (NewAnim) {
			StartAnimation(name); //Don't use animIndex for the new animations
			return;
		}

		string animSetAnimName = name;
		GlobalAnimSet globalAnim = GetComponent<GlobalAnimSet>();
		if (globalAnim != null) {
			animSetAnimName = globalAnim.GetAnimName(name);
		}

		AnimSprite[] aniSprites = GetComponents<AnimSprite>();
		AnimSprite animSprite = aniSprites[animIndex];

		ShowAnimSprite(animIndex);

		if (animSprite == null) {
			return;
		}
		animSprite.m_animListener = this;
		if (animSprite.PlayAnim(animSetAnimName)) {}
	}

	public AnimSprite GetCurrentAnimation() {
		if (NewAnim) {
			// Animator objects have no AnimSprite components, so a new instance is returned
			// instead of a component.
			return new AnimSprite();
		}
		AnimSprite[] aniSprites = GetComponents<AnimSprite>();
		return aniSprites[m_animSpriteIndex];
	}

	public AnimationClip GetCurrentAnimClip() {
		return(transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip);
	}

	public float GetCurrentAnimProgressPercentage() {
		AnimatorStateInfo currentAnimInfo = transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		//Get progress
		float progress = currentAnimInfo.normalizedTime;
        // normalizedTime counts completed loops in its integer part, so 2.25 becomes 0.25. The
        // result is the fraction of the current loop in [0, 1), not a percentage.
        progress %= 1.0f;
		return progress;
	}

	protected string GetCurrentAnimationName() {
		if (NewAnim) {
			string name = transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;
			return name;
		}
		return m_currentAnimName;
	}

	protected string ParseXmlProperty(XMLNode node, string name) {
		// Only property nodes under the first properties element are searched, and the first with
		// a matching @name wins. Null means either no list or no match.
		XMLNodeList nodeList = node.GetNodeList("properties>0>property");

		if (nodeList == null)
			return null;

		foreach (XMLNode propNode in nodeList) {
			string propName = propNode.GetValue("@name");
			if (propName == name)
				return propNode.GetValue("@value");
		}

		return null;
	}

	public int GetFlags() {
		return m_flags;
	}

	public virtual int GetOtherFlags() {
		return 0;
	}

	public virtual void CollisionWithHero() {
	}

	public virtual void CorrectPosition(int margin) {
	}

	public virtual void OnSodaCollision(ref Vector2 pushVector) {
	}

	protected virtual void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox) {

	}

	public virtual void SendMessage(int message, int param) {
	}

	public virtual void AnimationEnd() {
		if (m_autoDestroyAfterAnim) {
			Destroy(gameObject);
		}
	}

	public virtual void AnimationRestart() {
	}

	public void AnimationStartFrame(Vector2 offset, Vector2 scale, float rotate) {
		// The box is rebuilt from the original on each frame, so an offset of (4, -2) moves it by
		// exactly that much instead of adding to the previous frame's shift.
		m_heroCollisionBox = m_orgCollisionBox;
		m_heroCollisionBox.x += offset.x;
		m_heroCollisionBox.y += offset.y;
		m_offset = offset;
	}

	// Called on every frame of the animation, delta is the time passed since the previous frame
	public void AnimationNextFrame(int delta) {
	}

	public bool IsColliding() {
		return m_collide;
	}

	public void SetColliding(bool status) {
		// The object is removed from the hero's CollisionDetection before the collider is
		// disabled, so the hero's list does not keep it. The object must have a BoxCollider2D.
		if (!status)
			((Character) Game.GetGame().GetCurrentLevel().m_giana).GetComponent<CollisionDetection>().RemoveLevelObject(this);

		GetComponent<BoxCollider2D>().enabled = status;

		m_collide = status;
	}

	/// <summary>
	/// Returns true, if the object collides with soda, false otherwise.
	/// </summary>
	/// <returns>True or false</returns>
	public bool CollidesWithSoda() {
		return m_collidesWithSoda;
	}

	public void SetVisible(bool visible) {
		// On Animator objects, visibility is set through alpha with a white tint, so showing or
		// hiding also clears any color set by SetColor.
		if (NewAnim) {
			if (visible) {
				foreach (Transform spriteTransform in transform.GetChild(0)) {
					spriteTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
				}
			}
			else {
				foreach (Transform spriteTransform in transform.GetChild(0)) {
					spriteTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
				}
			}
		}
		else {
			GetComponents<AnimSprite>()[m_animSpriteIndex].Hide(!visible);
		}
	}

	public void SetCollisionBox(Rect collisionBox) {
		m_collisionBox = collisionBox;

		// The current animation offset is applied when the box is set. Later offset changes move
		// only the hero box, through AnimationStartFrame.
		m_collisionBox.x += m_offset.x;
		m_collisionBox.y += m_offset.y;
	}

	protected void AddBoxCollider(Rect collisionBox) {
		// Adds a trigger collider the first time and resizes the existing one afterwards; both
		// branches set the same values.
		if (!gameObject.GetComponent<BoxCollider2D>()) {
			Rect a = collisionBox;

			BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();

			// Rect values are in level units and are scaled by 0.002. For the box (-32, -64, 64,
			// 64) this gives size (0.128, 0.128) and offset (0, 0.064).
			col.size = new Vector2(a.width * 0.002f, a.height * 0.002f);

			col.offset = new Vector2((a.width / 2 + a.x) * 0.002f, (a.height + a.y / 2) * 0.002f);

			col.isTrigger = true;
		}
		else {
			Rect a = collisionBox;

			BoxCollider2D col2 = gameObject.GetComponent<BoxCollider2D>();

			col2.size = new Vector2(a.width * 0.002f, a.height * 0.002f);

			col2.offset = new Vector2((a.width / 2 + a.x) * 0.002f, (a.height + a.y / 2) * 0.002f);

			col2.isTrigger = true;
		}
	}

	public Rect GetCollisionBox() {
		return m_collisionBox;
	}

	public void SetHeroCollisionBox(Rect heroCollisionBox) {
		m_heroCollisionBox = heroCollisionBox;

		m_heroCollisionBox.x += m_offset.x;
		m_heroCollisionBox.y += m_offset.y;

		// Saved without the offset, so AnimationStartFrame can reapply each frame's offset from a
		// fixed base.
		m_orgCollisionBox = heroCollisionBox;
	}

	public Rect GetHeroCollisionBox() {
		return m_heroCollisionBox;
	}

	public Rect GetHeroCollisionBoxWithPosition() {
		// Uses the position as the corner and ignores the box's own x and y offset.
		return new Rect(m_position.x, m_position.y, m_heroCollisionBox.width, m_heroCollisionBox.height);
	}

	public Vector2 GetPosition() {
		return m_position;
	}

	public void SetPosition(int x, int y) {
		m_position = new Vector2(x, y);
	}

	public void SetPosition(Vector2 pos) {
		m_position = pos;
	}

	protected Rect GetDisplayRect() {
		if (NewAnim) {
			return m_collisionBox;
		}
		return GetCurrentAnimation().GetDisplayRect();
	}

	/// <summary>
	/// Show the animation sprite with the given index only.
	/// </summary>
	/// <param name="animSpriteIndex">the index to show.</param>
	private void ShowAnimSprite(int animSpriteIndex) {
		AnimSprite[] animSprites = this.GetComponents<AnimSprite>();
		
		// All AnimSprites are hidden first, so exactly one is visible afterwards. An index past
		// the component count throws.
		for (int i = 0; i < animSprites.Length; i++)
			animSprites[i].Hide(true);
		animSprites[animSpriteIndex].Hide(false);
	}

	protected void SetCurrentAnimSpriteIndex(int index) {
		m_animSpriteIndex = index;
	}

	public void SetAlpha(float alpha) {
		if (NewAnim) {
			foreach (Transform spriteTransform in transform.GetChild(0)) {
				spriteTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			}
		}
		else {
			AnimSprite[] animSprites = this.GetComponents<AnimSprite>();

			for (int i = 0; i < animSprites.Length; i++)
				animSprites[i].SetAlpha(alpha);
		}
	}

	public void SetColor(Color color) {
		if (NewAnim) {
			foreach (Transform spriteTransform in transform.GetChild(0)) {
				spriteTransform.GetComponent<SpriteRenderer>().color = color;
			}
		}
		else {
			AnimSprite[] animSprites = this.GetComponents<AnimSprite>();

			for (int i = 0; i < animSprites.Length; i++)
				animSprites[i].SetColor(color);
		}
	}

	public void ResetColor() {
		if (NewAnim) {
			foreach (Transform spriteTransform in transform.GetChild(0)) {
				spriteTransform.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1); //Reset to normal color
			}
		}
		else {
			AnimSprite[] animSprites = this.GetComponents<AnimSprite>();

			for (int i = 0; i < animSprites.Length; i++)
				animSprites[i].ResetColor();
		}
	}

	public void SetUserScale(Vector2 userScale) {
		// Sets the transform scale directly, with z fixed at 1. Level positions and collision
		// boxes are not scaled.
		m_leveObjectTransform.localScale = new Vector3(userScale.x, userScale.y, 1.0f);
	}
}
