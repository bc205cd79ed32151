/*
 * An aimed bullet from the killer eye: it flies at 600 along the direction vector from Setup and
 * rotates its sprite to match. It passes through the environment and enemies, ignores hits, and is
 * destroyed after 5000 ms.
 */
using UnityEngine;

public class KillerEyeBullet : Bullet
{
	private long m_shotTime;
	private int m_maxTime;
	private float m_angle;

	public KillerEyeBullet()
	{
	}

	protected override void Start()
	{
		base.Start();
		StartAnimation("shot_fx");
		m_shotTime = Util.GetSystemTime();
		m_maxTime = 5000;
	    // This converts the direction to degrees. Direction (1, 0) gives atan2(0, -1) = 180, so
	    // m_angle is -180 and the rotation 360 - m_angle is 540, which is the same as 180.
	    m_angle = -57.2957795f * Mathf.Atan2(m_directionVector.y, -m_directionVector.x);
		m_velocity = 600f;
	}

	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		// Because Hit is empty and environment collisions are turned off, this class removes the
		// bullet through this 5000 ms timeout.
		if (Util.GetSystemTime() - m_shotTime > m_maxTime) {
			UnityEngine.Object.Destroy(this.gameObject);
		}
		float angle = 360.0f - m_angle;
		transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
	}

	public override bool CheckEnemyCollision(Enemy enemy)
	{
		return false;
	}
	
	public override EnvironmentCollision CheckEnvironmentCollision()
	{
		return EnvironmentCollision.NONE;
	}

	protected override void DoMove(int delta)
	{
		base.DoMove(delta);
	}
	
	public override void Hit(HitTarget target)
	{
	}
}
