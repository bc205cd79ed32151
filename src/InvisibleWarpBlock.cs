/*
 * Makes a hidden level block that plays its warp animation once when hit. Create instantiates the
 * block prefab, names it, records the given position and clears the activation flag; the lifecycle
 * overrides only defer to LevelObject.
 */
using UnityEngine;

public class InvisibleWarpBlock : LevelObject
{
	public Vector2 m_blockPosition;
	public bool m_activated;

	protected override void Awake ()
	{
		base.Awake ();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void UpdateTimed (int delta)
	{
		base.UpdateTimed (delta);
	}

	public void Hit()
	{
		// m_activated latches on the first hit, so later hits never restart the animation.
		if(!m_activated)
		{
			m_activated = true;
			StartAnimation("itemblock_warp");
		}
	}

	public static InvisibleWarpBlock Create(string name, Vector2 pos)
	{
		string prefab = "prefabs/invisiblewarpblock";
		GameObject go = Resources.Load(prefab, typeof(GameObject)) as GameObject;
		// Returns null when the prefab resource is missing, so callers must check before use.
		if(go == null)
			return null;

		GameObject instance = Instantiate(go) as GameObject;
		instance.name = name;

		InvisibleWarpBlock e = instance.GetComponent<InvisibleWarpBlock>();
		e.m_blockPosition = pos;
		e.m_activated = false;

		return e;
	}
}
