/*
 * Holds shared static graphics values, such as a pixel scale, per-axis visual scale factors and z
 * depths for the HUD and dead-hero layers. It also exposes the last awakened instance through a
 * static field.
 */
using UnityEngine;

public class GfxManager : MonoBehaviour
{
    public static GfxManager instance;

    public static float m_pixelScale = 0.0019531f;

    public static float VISUAL_SCALE_MODIFIER_X = 2.1333334f;
    public static float VISUAL_SCALE_MODIFIER_Y = 2.4f;

    public static float ZPOS_HUD = -1.4f;
    public static float ZPOS_HERO_DEAD = -0.35f;

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	protected virtual void Start () {
	}
	
	// Update is called once per frame
    protected virtual void Update()
    {
	}
	
}
