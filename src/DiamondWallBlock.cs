using UnityEngine;

/// <summary>
/// A wall block that gives a diamond on every head-butt (the level counts it) and plays its
/// diamond animation each time; the big one is the hidden kind, whose tiles the level hides.
/// </summary>
public class DiamondWallBlock : LevelObject
{
	public Vector2 m_blockPosition;
	public bool m_big;

	public void Hit()
	{
		StartAnimation(m_big ? "itemblock_diamond_big" : "itemblock_diamond");
	}

	public static DiamondWallBlock Create(string name, Vector2 pos, bool big)
	{
		string prefab = "prefabs/diamondwallblock";
		GameObject go = Resources.Load(prefab, typeof(GameObject)) as GameObject;
		// Returns null when the prefab resource is missing; callers must check for it.
		if(go == null)
			return null;

		GameObject instance = Instantiate(go) as GameObject;
		instance.name = name;

		DiamondWallBlock e = instance.GetComponent<DiamondWallBlock>();
		e.m_blockPosition = pos;
		e.m_big = big;

		return e;
	}
}
