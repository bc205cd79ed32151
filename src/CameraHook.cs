/*
 * Computes a camera position that follows a Hero. Update turns frame time into whole milliseconds.
 * UpdateFocusPosition then moves a float focus point: horizontally it leads the hero by a
 * look-ahead based on velocity, and vertically it eases inside a dead zone. ApplyFocusPosition
 * floors the focus into m_position, which GetPosition returns. SetFocus and CenterFocus snap the
 * focus at once and reset the look-ahead. With no hero, the focus does not move.
 */
using UnityEngine;


public class CameraHook :  MonoBehaviour {
	
	const int SCREEN_WIDTH = 1024;
	const int SCREEN_HEIGHT = 768;

	
	
	private Hero		m_hero;
	public GianaLevel		m_level;

	
	private Vector2		m_focusPosition;
	private float		m_currentLookAhead;
	public Vector2 m_position;


	
	void Start () {
		m_level = Game.GetGame().GetCurrentLevel();	
	}
	
	// Update is called once per frame
	void Update () {
		// Truncates to whole milliseconds, so a 16.7 ms frame counts as 16.
		int delta = (int) ( Time.deltaTime * 1000);
		DoGameplayStep_Game(delta);
	}

	public void SetFocus( Hero hero )
	{
		m_hero = hero;
		if (m_hero != null)
		{
			CenterFocus();			
		}
	}
	
	public void CenterFocus()
	{		
		if(m_hero != null)
		{
			// The same 25-unit y offset is used as heroY in UpdateFocusPosition, so snapping and
			// tracking agree.
			m_focusPosition = m_hero.m_position + new Vector2( 0, 25 );
			m_currentLookAhead = 0;
			ApplyFocusPosition();
		}
		else
		{
			m_focusPosition = m_position;
			m_currentLookAhead = 0;
			ApplyFocusPosition();
		}
	}
	
	/// <summary>
	/// Steps toward target by at most maxChange. For example, current 10, target 3 and maxChange 4
	/// give 6 on the first call and exactly 3 on the next.
	/// </summary>
	private static float Converge(float current, float target, float maxChange)
  {
    if(Mathf.Abs(current - target) <= maxChange)
      return target; 
    else
    {
      if(current < target)
        return current + maxChange;
      else
        return current - maxChange;
    }
  }
	
	private void UpdateFocusPosition( int delta )
	{
		if(m_hero != null)
		{
			// Velocity is signed by facing direction, so the look-ahead points the way the hero
			// faces.
			float velocity = (int)m_hero.GetDirection() == (int)Character.CharacterDirection.DIR_LEFT ? -m_hero.GetHorizontalVelocity() : m_hero.GetHorizontalVelocity();
			// Scales velocity so that a speed of 172 maps to the 170.67 cap.
			float newLookahead = velocity * 170.66667f / 172f;
      		
			// The look-ahead changes only when it reverses sign or must grow. When the hero slows,
			// it keeps its current size, so the camera does not drift back. Both cases move it at
			// 0.2 units per millisecond.
			if(m_currentLookAhead < 0 && newLookahead > 0 || m_currentLookAhead > 0 && newLookahead < 0)
				m_currentLookAhead = Converge(m_currentLookAhead, newLookahead, 0.2f * delta);
			else if(Mathf.Abs(m_currentLookAhead) < Mathf.Abs(newLookahead))
				m_currentLookAhead = Converge(m_currentLookAhead, newLookahead, 0.2f * delta);

			if(m_currentLookAhead > 170.66667f)
				m_currentLookAhead = 170.66667f;
			if(m_currentLookAhead < -170.66667f)
				m_currentLookAhead = -170.66667f;
	
			m_focusPosition.x = m_hero.m_position.x + m_currentLookAhead;	

			int heroY = (int) (m_hero.m_position.y + 25);
			// Truncated to an int: delta 16 gives 3, and any delta below 5 gives 0, which means no
			// vertical easing that frame.
			int focusSpeed = (int)(0.2f * delta);
		
			int lookOffset = m_hero.GetLookOffset();	
			if (lookOffset != 0)
			{
				// Integer maths: focusSpeed 3 with lookOffset 10 moves 3 units, but lookOffset 3
				// gives 9/10 = 0.
				m_focusPosition.y += (int)((focusSpeed * lookOffset) / 10);			
			}
			else
			{
				// The focus stays still while heroY sits between focus-up and focus+down. Jumping
				// or falling widens the upper margin to 160.
				int heroBoundsUpOffset = 0;
				int heroBoundsDownOffset = 53;

				if (m_hero.IsJumping() || m_hero.IsFalling())
				{
					heroBoundsUpOffset = 160;
				}

				if (heroY < (m_focusPosition.y - heroBoundsUpOffset))
				{
					m_focusPosition.y = Converge(m_focusPosition.y, heroY + heroBoundsUpOffset, focusSpeed);
				}
			
				if (heroY > (m_focusPosition.y + heroBoundsDownOffset))
				{
					m_focusPosition.y = Converge(m_focusPosition.y, heroY - heroBoundsDownOffset, focusSpeed);
				}
			}
				
			// After easing, a hard limit snaps the focus so it is never more than 96 units from
			// heroY.
			int camerabounds = 96;
			int cameraboundsdown = 96;
				
			if (heroY < (m_focusPosition.y - camerabounds))
			{
				m_focusPosition.y = heroY + camerabounds;
			}
				
			if (heroY > (m_focusPosition.y + cameraboundsdown))
			{
				m_focusPosition.y = heroY - cameraboundsdown;
			}
			
		}
	}
	
	private void ApplyFocusPosition()
	{
		m_position = m_focusPosition;
		// Flooring keeps the camera on whole units.
		m_position.x = Mathf.Floor(m_position.x);
		m_position.y = Mathf.Floor(m_position.y);
	}
	
	private void DoGameplayStep_Game( int delta )
	{
		// Uses Unity's object truth test, so a destroyed hero also skips the update.
		if(m_hero)
		{
			UpdateFocusPosition(delta);
			ApplyFocusPosition();
		}
	
	}
	
	public void SetPosition(Vector2 position) {
    	m_position = position;
	}

  	public Vector2 GetPosition() {
    	return m_position;
  	}
	
	public Vector2 GetFocusPoint() {
		return m_focusPosition;
	}

}
