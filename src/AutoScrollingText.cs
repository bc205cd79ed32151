/*
 * Moves its transform up by half a unit per second once StartScroll is called. StopScroll pauses
 * the movement, and ResetScroll also puts it back at the local position saved in Awake.
 */
using UnityEngine;

public class AutoScrollingText : MonoBehaviour
{
	private Vector3 m_start;
	private bool m_shouldscroll;
	
	void Awake ()
	{
		m_start = transform.localPosition;
	}

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_shouldscroll)
		{
			transform.Translate(Vector3.up * Time.deltaTime * 0.5f);
		}
	}
	
	public void StartScroll()
	{
		m_shouldscroll = true;
	}
	
	public void StopScroll()
	{
		m_shouldscroll = false;
	}
	
	public void ResetScroll()
	{
		m_shouldscroll = false;
		transform.localPosition = m_start;
	}
}
