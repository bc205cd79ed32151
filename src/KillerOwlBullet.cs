/*
 * A rock thrown by the killer owl: it starts moving upward and forward at 480, and DoMove bends
 * its path into an arc. When it lands in water, its hit animation switches to a splash.
 */
using UnityEngine;

public class KillerOwlBullet : Bullet
{
	public KillerOwlBullet()
	{
	}

	protected override void Start()
	{
		base.Start();
		// A negative y moves upward, matching other objects here that rise by decreasing y.
		m_directionVector.y = -0.8f;
		if (m_bulletDir == (int)BulletDir.LEFT)
			StartAnimation("fly_left");
		else
			StartAnimation("fly_right");
		m_velocity = 480.0f;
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
		// This acts as gravity: y grows by 3 per second, so the starting -0.8 turns downward after
		// about 267 ms.
		m_directionVector.y += 3 * delta * 0.001f;
	}
	
	public override void Hit(HitTarget target)
	{
		if (target == HitTarget.WATER)
		{
			GlobalAnimSet gl_anim = this.GetComponent<GlobalAnimSet>();
			gl_anim.SetAnimName("hit", "splash");
		}
		
		if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(this.gameObject))
			Managers.AudioPlayer.PlaySound("rock_down");
		
		base.Hit(target);
	}
}
