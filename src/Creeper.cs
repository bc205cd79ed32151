/*
 * Hazard that loops between creeping and pausing. The creep animation plays, its end starts a
 * pause timed with Util.GetSystemTime, and UpdateTimed restarts the creep once the configured
 * pause has elapsed. Touching it kills Giana by fire in either state. A table of collision
 * rectangles indexed by animation frame is built at Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Creeper : LevelObject
{
	private enum CreeperState
	{
		CREEPER_PAUSE,
		CREEPER_CREEP
	}

	private long m_pause;
	private long m_pauseStart;

	public Dictionary<int, Rect> m_collisionBoxes = new Dictionary<int,Rect>();
	private CreeperState m_creeperState = CreeperState.CREEPER_CREEP;

	protected override void Start()
	{
		base.Start();
		
		InitCollisionBoxes();
		m_creeperState = CreeperState.CREEPER_CREEP;
		StartAnimation("creep");
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		
		string pause = ParseXmlProperty(node, "pause");
		
		// The XML pause is given in seconds and converted to GetSystemTime scale by ×1000; for
		// example "1.5" becomes 1500, and the int cast drops any remaining fraction.
		m_pause = (int)(pause.ToFloat() * 1000);
	}

	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);

		switch (m_creeperState)
		{
			case CreeperState.CREEPER_PAUSE:
				// Strict comparison, so a pause of 0 resumes creeping on the first update after
				// the time advances.
				if (Util.GetSystemTime() - m_pauseStart > m_pause)
				{
					m_creeperState = CreeperState.CREEPER_CREEP;
					StartAnimation("creep");
				}
				break;
			case CreeperState.CREEPER_CREEP:
				// Multiplies the 18-entry box count by the animation progress to pick a box index.
				int frameNumber = (int)(m_collisionBoxes.Count * GetCurrentAnimProgressPercentage());
				
				break;
		}
	}

	public override void CollisionWithHero()
	{
		// No state check, so contact is deadly during the pause as well.
		Game.GetGame().GetCurrentLevel().m_giana.SendMessage((int)Character.MessageType.MESSAGE_DIE, (int)Character.MessageParam.PARAM_DIE_FIRE);
	}

	public override void AnimationEnd()
	{
		if (m_creeperState == CreeperState.CREEPER_CREEP)
		{
			// The pause timer starts only when a creep animation ends.
			m_pauseStart = Util.GetSystemTime();
			m_creeperState = CreeperState.CREEPER_PAUSE;
		}
	}

	private void InitCollisionBoxes()
	{
		// 18 boxes keyed 0–17, all anchored at (-20, 0); height grows from 76 to 268 by key 5,
		// holds through key 8, then shrinks back to 76, and width narrows from 120 to 60 while
		// tall.
		m_collisionBoxes[0] = new Rect(-20, 0, 120, 76);
		m_collisionBoxes[1] = new Rect(-20, 0, 120, 76);
		m_collisionBoxes[2] = new Rect(-20, 0, 60, 140);
		m_collisionBoxes[3] = new Rect(-20, 0, 60, 172);
		m_collisionBoxes[4] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[5] = new Rect(-20, 0, 60, 268);
		m_collisionBoxes[6] = new Rect(-20, 0, 60, 268);
		m_collisionBoxes[7] = new Rect(-20, 0, 60, 268);
		m_collisionBoxes[8] = new Rect(-20, 0, 60, 268);
		m_collisionBoxes[9] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[10] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[11] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[12] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[13] = new Rect(-20, 0, 60, 236);
		m_collisionBoxes[14] = new Rect(-20, 0, 60, 172);
		m_collisionBoxes[15] = new Rect(-20, 0, 120, 140);
		m_collisionBoxes[16] = new Rect(-20, 0, 120, 76);
		m_collisionBoxes[17] = new Rect(-20, 0, 120, 76);
	}
}
