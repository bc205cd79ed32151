/*
 * Animates a button's scale. While hovered it oscillates around its starting scale, and after a
 * click it plays a decaying bounce for half a second, then resets. The starting scale is captured
 * in Awake.
 */
using UnityEngine;

public class WobblingButton : MonoBehaviour 
{
	public float m_wobblingfactor = 7f;
	public float m_maxwobble = 10f;
	
	float m_startingx;
	float m_startingy;
	
	float m_effecttime = 0.5f;
	float m_startingtime = 1.0f;
	
	const float m_startingtimevalue = 1.0f;
	const float m_effecttimevalue = 0.5f;
	
	public bool m_wobbling = false;
	bool m_pressed = false;

	public bool ColliderOnChild = false;
	void Awake()
	{
		m_startingx = transform.localScale.x;
		m_startingy = transform.localScale.y;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// Reports this object to the menu when the collider is on a child or is a BoxCollider here;
	/// otherwise the parent is reported.
	/// </summary>
	void OnMouseOver()
	{
		if(!enabled) return;
		if(ColliderOnChild)
		{
			Game.GetGame().GetMenu().MouseEnteredMenuElement(gameObject);
		}
		else if(GetComponent<BoxCollider>())
		{
			Game.GetGame().GetMenu().MouseEnteredMenuElement(gameObject);
		}
		else
		{
			Game.GetGame().GetMenu().MouseEnteredMenuElement(transform.parent.gameObject);
		}
	}
		
	/// <summary>
	/// Resets the click timers and restores the starting scale, so every hover change starts from
	/// rest.
	/// </summary>
	public void Hover(bool hovering)
	{
		m_wobbling = hovering;
		
		m_effecttime = m_effecttimevalue;
		m_startingtime = m_startingtimevalue;
		transform.localScale = new Vector3(m_startingx, m_startingy, 1.0f);
	}
	
	public void OnClick()
	{
		m_wobbling = false;
		m_pressed = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if(m_wobbling)
		{
			float scalex = m_startingx + m_maxwobble *  Mathf.Sin(Time.timeSinceLevelLoad * m_wobblingfactor);
			float scaley = m_startingy + m_maxwobble *  Mathf.Sin(Time.timeSinceLevelLoad * m_wobblingfactor);
			transform.localScale = new Vector3(scalex, scaley, 1.0f);
		}
		
		if(m_pressed)
		{
			// After 0.5 s of accumulated deltaTime the bounce stops and Hover(false) restores the
			// starting scale.
			if(m_effecttime <= 0)
			{
				m_effecttime = 0;
				m_pressed = false;
				Hover(false);
			}
			else
			{
				float sc = 42;
				// The amplitude decays as e^(-5t) while oscillating at 30 rad/s, with t starting
				// at 1. On the first frame the factor is 42·e^-5·sin(30) ≈ -0.28, giving about
				// 0.72 of the starting scale.
				float scalex = m_startingx + m_startingx * (sc * Mathf.Exp(-m_startingtime*5) * Mathf.Sin(m_startingtime * 30));
				float scaley = m_startingy + m_startingy * (sc * Mathf.Exp(-m_startingtime*5) * Mathf.Sin(m_startingtime * 30));
				transform.localScale = new Vector3(scalex, scaley, 1.0f);
				m_startingtime += Time.deltaTime;
				m_effecttime -= Time.deltaTime;
			}
		}
	}
}
