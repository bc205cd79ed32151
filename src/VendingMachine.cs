/*
 * Runs a machine that drops a soda or bubble gum gadget when the hero presses it, and stays empty
 * while the hero holds that item. Parse picks the gadget type, animation definition and drop side.
 * Start snaps the machine's y to a multiple of 32 and registers its solid rect. CollisionWithHero
 * starts a press, and AnimationEnd spawns the gadget or goes empty. UpdateTimed releases the
 * button once the hero leaves the top box and refills when the item is gone, and AnimationRestart
 * empties a ready machine if the hero already holds the item.
 */
using UnityEngine;

public class VendingMachine : LevelObject
{
    public enum VMState
    {
        VM_READY,
        VM_EMPTY,
        VM_PUSHDOWN,
        VM_PUSHED_DOWN,
        VM_EMPTY_PUSH,
        VM_PUSHED,
        VM_RELEASE
    }

    public enum GadgetType
    {
        GADGET_SODA,
        GADGET_BUBBLE
    }

    public enum VMDropside
    {
        VM_LEFT,
        VM_RIGHT,
    }

    protected GadgetType m_gadgetType;
    protected VMState m_vmState;
    protected VMDropside m_dropside;
    protected LevelObject m_gadget;
    private AudioSource m_sound;
	public TextAsset m_xmlDefinition1;
	public TextAsset m_xmlDefinition2;
    private GianaLevel m_level;

    protected Rect m_normalCollision = new Rect(-32, -160, 96, 160);
    protected Rect m_normalCollisionBox = new Rect(-48, -168, 94, 8);
    /// <summary>
    /// The empty solid rect reaches 8 units higher than the normal one, and the empty hero box is 4
    /// units tall instead of 8.
    /// </summary>
    protected Rect m_emptyCollision = new Rect(-32, -168, 96, 168);
    protected Rect m_emptyCollisionBox = new Rect(-48, -168, 94, 4);

    // Use this for initialization
    protected override void Start()
    {
        // Rounds y to the nearest multiple of 32: 50 has residual 18 and becomes 64, while 40 has
        // residual 8 and becomes 32.
        float residual = m_position.y % 32;
        
        if (residual >= 16)
        {
			m_position.y = m_position.y + (32-residual);
		}
        else
        {
			m_position.y = m_position.y - (residual);
		}
        base.Start();

        m_level = Game.GetGame().GetCurrentLevel();

        m_collidesWithSoda = true;
        SetHeroCollisionBox(m_normalCollisionBox);
        m_level.SetCollision(m_normalCollision, new Vector2(m_position.x, m_position.y), (int)(CollisionType.Collide | CollisionType.Normal));
        LoadAnimations();
        StartAnimation("ready");
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);

        string gadget = ParseXmlProperty(node, "gadget");
        string dropside = ParseXmlProperty(node, "dropside");

		AnimSprite anim = GetComponent<AnimSprite>();
		
        if (gadget == "bubble")
        {
            m_gadgetType = GadgetType.GADGET_BUBBLE;
			anim.m_xmlDefinition = m_xmlDefinition1;
        }
        else //use default value in all other cases
        {
            m_gadgetType = GadgetType.GADGET_SODA;
			anim.m_xmlDefinition = m_xmlDefinition2;

        }

        //deafault use right value in all other cases
        if (dropside != "left")
        {
            m_dropside = VMDropside.VM_RIGHT;
        }
        else 
        {
            m_dropside = VMDropside.VM_LEFT;
        }
    }

    //We need different pushdown animations for animsprite
    private void LoadAnimations()
    {
        // Only a right drop side renames the pushdown animation to r_pushdown; left keeps the
        // default one.
        if (m_dropside == VMDropside.VM_RIGHT)
        {
            GlobalAnimSet glas = GetComponent<GlobalAnimSet>();
            glas.SetAnimName("pushdown","r_pushdown");
        }
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        switch (m_vmState)
        {
            case VMState.VM_PUSHED_DOWN:
                // Both boxes are shifted from local to world coordinates before the test. The
                // release animation starts only after the hero has left the machine's top box, so
                // standing on it keeps it pressed.
                Rect c = m_level.m_giana.GetCollisionBox();
                c.x += m_level.m_giana.GetPosition().x;
                c.y += m_level.m_giana.GetPosition().y;

                Rect c2 = GetHeroCollisionBox();
                c2.x +=m_position.x;
                c2.y +=m_position.y;
                if (!Util.RectsIntersect(c, c2))
                {
                    StartAnimation("release");
                    m_vmState = VMState.VM_RELEASE;

                }
                break;
            case VMState.VM_EMPTY:

                // Refills as soon as the hero no longer holds the kind of item this machine gives.
                if ((m_gadgetType == GadgetType.GADGET_SODA && !m_level.m_giana.HasSoda()) ||
                    (m_gadgetType == GadgetType.GADGET_BUBBLE && !m_level.m_giana.HasBubbleGum()))
                {
                    if (m_level.IsSpriteOnScreen(gameObject))
                    {
                        Managers.AudioPlayer.PlaySound("button2");
                    }

                    StartAnimation("ready");
                    m_vmState = VMState.VM_READY;
                    SetHeroCollisionBox(m_normalCollisionBox);
                    // The empty rect is written with flags 0 before the normal rect is restored,
                    // which leaves the extra top strip covered only by the empty rect with no
                    // collision flags.
                    m_level.SetCollision(m_emptyCollision, new Vector2((int)m_position.x, (int)m_position.y), 0);
                    m_level.SetCollision(m_normalCollision, new Vector2((int)m_position.x, (int)m_position.y), (int)(CollisionType.Collide | CollisionType.Normal));
                }
                break;
        }
    }

    public override void AnimationEnd()
    {
        switch (m_vmState)
        {
            // A missing gadget prefab returns here and leaves the machine in VM_PUSHDOWN.
            case VMState.VM_PUSHDOWN:

                //instatiate the prefab
                GameObject prefab = (GameObject)Resources.Load("prefabs/gadget", typeof(GameObject));
                if (prefab == null)
                    return;

                GameObject gadgetGO = Instantiate(prefab) as GameObject;
                gadgetGO.name = "gadget";
                // The gadget is parented to the machine's parent, not the machine, and Init gives
                // it a reference to this machine.
                gadgetGO.transform.parent = transform.parent.transform;

                LevelObject gadget = gadgetGO.GetComponent<LevelObject>();
                Gadget script = gadgetGO.GetComponent<Gadget>();

                script.Init(this);

                // Drops the gadget 96 units to the chosen side at the machine's height: x 320
                // gives 224 on the left or 416 on the right.
                Vector2 v = new Vector2((m_dropside == VMDropside.VM_LEFT) ? m_position.x - 96 : m_position.x + 96, m_position.y);

                gadget.SetPosition(v);

                m_vmState = VMState.VM_PUSHED_DOWN;

                break;
            case VMState.VM_EMPTY_PUSH:
                StartAnimation("empty");
                // An empty press also ends in VM_PUSHED_DOWN, so it goes through the same release
                // and back to VM_EMPTY as a dispensing press.
                m_vmState = VMState.VM_PUSHED_DOWN;

                break;
            case VMState.VM_RELEASE:
                StartAnimation("empty");
                m_vmState = VMState.VM_EMPTY;
                SetHeroCollisionBox(m_emptyCollisionBox);
                m_level.SetCollision(m_emptyCollision, new Vector2((int)m_position.x, (int)m_position.y), (int)(CollisionType.Collide | CollisionType.Normal));
                break;
        }
    }

    // Have to use AnimationRestart, because triggers events
    public override void AnimationRestart()
    {
        // Runs each time the ready animation loops: it clicks while on screen and switches to
        // empty if the hero already holds the item.
        VMState state = m_vmState;
        switch (state)
        {
            case VMState.VM_READY:
                if (m_level.IsSpriteOnScreen(gameObject))
                {
                    Managers.AudioPlayer.PlaySound("button2");
                }

                if ((m_gadgetType == GadgetType.GADGET_SODA && m_level.m_giana.HasSoda()) ||
                (m_gadgetType == GadgetType.GADGET_BUBBLE && m_level.m_giana.HasBubbleGum()))
                {
                    StartAnimation("empty");
                    m_vmState = VMState.VM_EMPTY;
                    SetHeroCollisionBox(m_emptyCollisionBox);
                    m_level.SetCollision(m_emptyCollision, new Vector2((int)m_position.x, (int)m_position.y), (int)(CollisionType.Collide | CollisionType.Normal));

                }

                break;
            default: break;
        }
    }

    public override void CollisionWithHero()
    {
        switch (m_vmState)
        {
            case VMState.VM_READY:
                if (m_sound != null && m_sound.isPlaying)
                {
                    m_sound.Stop();
                }
                Managers.AudioPlayer.PlaySound("achievement");
                StartAnimation("pushdown");
                m_vmState = VMState.VM_PUSHDOWN;
                break;
            // Pressing an empty machine plays its own animation and dispenses nothing.
            case VMState.VM_EMPTY:
                StartAnimation("empty_pushdown");
                m_vmState = VMState.VM_EMPTY_PUSH;
                break;
        }
    }

    public void GadgetUsed()
    {
    }

    public GadgetType GetGadgetType()
    {
        return m_gadgetType;
    }
}
