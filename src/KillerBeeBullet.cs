/*
 * A bullet fired by the killer bee: it picks its flight animation from the direction given to
 * Setup, flies at 320, ignores enemies, and plays a hit sound when it hits near the visible
 * screen.
 */
using UnityEngine;

public class KillerBeeBullet : Bullet
{
	public KillerBeeBullet()
	{
	}

	protected override void Start()
	{
		base.Start();
		GlobalAnimSet gl_anim = this.GetComponent<GlobalAnimSet>();
		if (gl_anim != null)
		{
			// Any other direction, or a missing GlobalAnimSet, leaves the fly animation name as it
			// is configured on the object.
			switch (m_bulletDir)
			{
			case (int)BulletDir.LEFT:
				gl_anim.SetAnimName("fly", "shot_left");
				break;
			case (int)BulletDir.RIGHT:
				gl_anim.SetAnimName("fly", "shot_right");
				break;
			case (int)BulletDir.DOWN:
				gl_anim.SetAnimName("fly", "shot_down");
				break;
			}
		}
		
		StartAnimation("fly");
		m_velocity = 320.0f;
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

	public override void Hit(HitTarget target)
	{
        // The sound also plays when the bullet is just off screen, within 350 px horizontally and
        // 100 px vertically.
        if (Game.GetGame().GetCurrentLevel().IsSpriteNearScreen(this.gameObject, new Vector2(350, 100)))
			Managers.AudioPlayer.PlaySound("bee_hit");
		base.Hit(target);
	}
}
