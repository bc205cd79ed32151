/*
 * A bridge block that gives way under the hero. The level calls Collapse with the tick's delta
 * while she stands on it (several probes may hit it in one tick); once she has stood on it for
 * COLLAPSE_TIME ms it removes its cells, tiles and collision through the level, so she falls.
 */
using UnityEngine;

public class CrumblingBridge
{
	private const int COLLAPSE_TIME = 500;

	private Vector2 m_gridPos;
	private int m_standTime;
	private long m_lastTick = -1;
	private bool m_collapsed;

	public CrumblingBridge(Vector2 gridPos)
	{
		m_gridPos = gridPos;
	}

	public void Collapse(int deltaMs)
	{
		if (m_collapsed || deltaMs <= 0)
			return;

		// Counts each tick once, however many probes of the hero touch the bridge in it.
		long now = Util.GetSystemTime();
		if (now == m_lastTick)
			return;
		m_lastTick = now;

		m_standTime += deltaMs;
		if (m_standTime < COLLAPSE_TIME)
			return;

		m_collapsed = true;
		GianaLevel level = Game.GetGame().GetCurrentLevel();

		// The block's cells all hold the blocks-map value of its origin cell, so its size is the
		// run of that value to the right of and below the origin.
		int x0 = (int)m_gridPos.x;
		int y0 = (int)m_gridPos.y;
		ushort[,] map = level.m_blocksMap;
		ushort value = map[x0, y0];
		int w = 1;
		while (x0 + w < map.GetLength(0) && map[x0 + w, y0] == value)
			w++;
		int h = 1;
		while (y0 + h < map.GetLength(1) && map[x0, y0 + h] == value)
			h++;

		if (level.IsHeroNear(new Vector2(x0 * GianaLevel.TILE_SIZE, y0 * GianaLevel.TILE_SIZE)))
			Managers.AudioPlayer.PlaySound("stone_destroyed");

		level.RemoveBlock(new Rect(x0, y0, w, h), true);
	}
}
