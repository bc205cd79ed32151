/*
 * A bullet that starts with the "shot_a" animation at velocity 480 and never reports an enemy
 * collision; its other overrides only call through to Bullet.
 */
using UnityEngine;

public class DragonProjectile : Bullet
{
	protected override void Start()
	{
		base.Start();
		
		StartAnimation("shot_a");
		
		m_velocity = 480;
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
	}
	
	public override bool CheckEnemyCollision(Enemy enemy)
	{	
		return false;
	}
	
	protected override void DoMove(int delta)
	{ 
		base.DoMove(delta);
	}
	
	public override void Hit(Bullet.HitTarget target)
	{
		base.Hit(target);
	}
}
