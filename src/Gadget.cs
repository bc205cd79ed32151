/*
 * Pickup tied to a VendingMachine. Init picks one of two sprite definitions based on the machine's
 * gadget type, and touching the pickup hands the source machine to the hero and removes the
 * pickup.
 */
using UnityEngine;

public class Gadget : LevelObject {

	private VendingMachine m_source;
	public TextAsset m_xmlDefinition1;
	public TextAsset m_xmlDefinition2;
	
	/// <summary>
	/// Bubble gadgets get the first definition; every other type gets the second.
	/// </summary>
	public void Init(VendingMachine source)
	{
		m_source = source;
		AnimSprite tiledSprite = GetComponent<AnimSprite>();
		if(m_source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE)
		{
			tiledSprite.m_xmlDefinition = m_xmlDefinition1;
		}
		else
		{
			tiledSprite.m_xmlDefinition = m_xmlDefinition2;
		}
	}
	
	protected override void Start()
	{
		base.Start();
		StartAnimation("gadget");
	}
	
	public override void Parse (XMLNode node)
	{
		base.Parse(node);
	}
	
	protected override void UpdateTimed (int delta)
	{
		base.UpdateTimed(delta);
	}
	
	public override void CollisionWithHero()
	{
		Game.GetGame().GetCurrentLevel().m_giana.GadgetCollected(m_source);
		SetColliding(false);
		AnimSprite sprite = GetComponent<AnimSprite>();
		sprite.Hide(true);
		// Collision is turned off and the sprite hidden first, so the pickup is not collected
		// twice before it is destroyed.
		Destroy(gameObject);
	}
}
