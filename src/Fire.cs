/*
 * Fire hazard that sends a message to the hero on contact and can be put out with soda. A soda hit
 * on a burning fire plays "extinct", and the end of that animation removes the object.
 */
using UnityEngine;

public class Fire : LevelObject {
	
	protected override void Start ()
	{
		base.Start();
		// Marks the fire as taking part in soda collisions.
		m_collidesWithSoda = true;
	}

	public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

	enum FireState
	{
		FIRE_BURNING = 0,
		FIRE_EXTINGUISHING = 1,
		FIRE_EXTINGUISHED
	}
	
	/// <summary>
	/// Starts as FIRE_BURNING, the enum value 0.
	/// </summary>
	private FireState m_fireState;
	
	protected override void UpdateTimed (int delta)
	{
		base.UpdateTimed (delta);
	
	}
	
	public override void CollisionWithHero ()
	{		
		Game.GetGame().GetCurrentLevel().m_giana.SendMessage(1, 2);
	}
	
	public override void AnimationEnd ()
	{		
		// Only the end of the extinguishing animation has an effect; in other states an animation
		// end is ignored.
		switch(m_fireState)
		{
		case FireState.FIRE_EXTINGUISHING:
			SetColliding(false);
			Destroy(gameObject);
			break;
		}
	}
	
    public override void OnSodaCollision(ref Vector2 pushVector)
    {
		switch(m_fireState)
		{
		case FireState.FIRE_BURNING:
			StartAnimation("extinct");			
			m_fireState = FireState.FIRE_EXTINGUISHING;
			break;
		}
	}
	
}
