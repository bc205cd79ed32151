/*
 * Looking ground enemy turned into a stationary floater. Its horizontal speed and all ground,
 * platform-end, wall and jump checks are disabled, it ignores every message, and falling off an
 * edge does nothing.
 */
using UnityEngine;

public class Ghost : LookingGroundEnemy {
	
	protected override void Start()
	{
		base.Start();
		m_gravity = 0;//Disable gravity
		m_horizontalVelocity = 0;
		m_maxHorizontalVelocity = 0;
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
    }
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
	}
	
	protected override bool CheckGravity()
	{		
		return false;
	}
	
	public override void SendMessage (int message, int param)
	{
	}
	
	protected override bool CheckPlatformEnd()
	{
		return false;
	}

	protected override bool CheckGround ()
	{
		return false;
	}

	protected override bool CheckCollisionsLeftRight ()
	{
		return false;
	}

	protected override bool CheckCollisionsJump ()
	{
		return false;
	}

	protected override void OnGroundEnemyFall ()
	{
	}
}
