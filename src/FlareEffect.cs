/*
 * A sprite whose scale grows from 0 to 1 and then shrinks back to 0. Init records the start time
 * and sets the ratio to zero. Start builds a child sprite from m_flareMaterial, sized by the
 * texture and the pixel scale. UpdateTimed moves through three states: exploding over
 * s_explosionLength, collapsing over the same length, then inactive. When inactive, it destroys
 * the GameObject if FLAG_REMOVE_FROM_LAYER_AT_END was passed.
 */
using UnityEngine;

public class FlareEffect : LevelObject 
{	
	public const int 			FLAG_NONE							= 0;
	public const int 			FLAG_REMOVE_FROM_LAYER_AT_END		= 0x01;
	
	/// <summary>
	/// Duration of each phase, in the units returned by Util.GetSystemTime.
	/// </summary>
	private static float		s_explosionLength					= 100.0f;

	
	public Material m_flareMaterial;
	private int m_flareFlags;
	private FlareState m_flareState;
	private long m_explosionStart;
	private float m_ratio;
	
	protected override void Start()
	{
		base.Start();
		
		float pixelscale = GfxManager.m_pixelScale;

		int w = m_flareMaterial.mainTexture.width;
		int h = m_flareMaterial.mainTexture.height;
		float scaled_w = w*pixelscale;
		float scaled_h = h*pixelscale;
		
		Sprite atlassprite = Sprite.Create("FlareSprite", new Vector3(0,0,0));
		atlassprite.Setup(scaled_w, scaled_h, new Vector2(0, h), new Vector2(w, h), m_flareMaterial);
		
		atlassprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		atlassprite.autoResize = true;
		
		atlassprite.transform.parent = this.transform;
		atlassprite.transform.localPosition = new Vector3(0,0,0);
		
		// Uses the ratio from Init, so the flare starts at zero size.
		transform.localScale = new Vector3(m_ratio, m_ratio, 1);
	}
	
	public void Init(int flags)
	{
		m_flareFlags = flags;
		m_flareState = FlareState.FLARE_EXPLODING;
		m_explosionStart = Util.GetSystemTime();
		m_ratio = 0;
	}
	
	protected override void UpdateTimed( int delta )
	{
		base.UpdateTimed(delta);
		
		if (m_flareState != FlareState.FLARE_INACTIVE)
		{
			if (m_flareState == FlareState.FLARE_EXPLODING)
			{
				// For example, 50 units after start the ratio is 0.5.
				m_ratio = ((Util.GetSystemTime() - m_explosionStart) / s_explosionLength);
				
				if (m_ratio >= 1)
				{
					m_flareState = FlareState.FLARE_COLLAPSING;
				}
			}
			else if (m_flareState == FlareState.FLARE_COLLAPSING)
			{
				// Collapse ends at start plus twice the length. At 150 units elapsed, (200 - 150)
				// / 100 gives 0.5.
				long timer = m_explosionStart + 2 * (int) s_explosionLength;
				m_ratio = ((timer - Util.GetSystemTime()) / s_explosionLength);
				
				if (m_ratio <= 0)
				{
					m_flareState = FlareState.FLARE_INACTIVE;
					
					if ((m_flareFlags & FLAG_REMOVE_FROM_LAYER_AT_END) == FLAG_REMOVE_FROM_LAYER_AT_END)
					{
						Destroy(this.gameObject);
						return;
					}
				}
			}
		}
		// This also runs when inactive, keeping the last ratio of zero or below.
		transform.localScale = new Vector3(m_ratio, m_ratio, 1);
	}
	
	private enum FlareState
	{
		FLARE_EXPLODING,
		FLARE_COLLAPSING,
		FLARE_INACTIVE,
	}
}
