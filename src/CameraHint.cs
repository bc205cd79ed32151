/*
 * Turns a rectangular area, a direction and a hardness into a rectangle that limits where a camera
 * focus point may go. CalcConstraint starts from a very wide rectangle (0 to 262144 on both axes)
 * and tightens only the one side named by the direction. It does so only once the focus has
 * reached the area along that axis. A HARD hint moves the bound straight to the area edge. A SOFT
 * hint lets the bound close in no faster than 0.05 units per millisecond of delta, measured from
 * the last focus position.
 */
using UnityEngine;

public class CameraHint  
{
	public enum CameraHintDirection
	{
		LEFT,
		RIGHT,
		UP,
		DOWN,
	}
		
	public enum CameraHintType
	{
		SOFT,
		HARD,
	}
	
	
	private CameraHintDirection m_direction;
	private CameraHintType m_type;
	private AARect m_area;
	
	public CameraHint(AARect rect, CameraHintDirection dir, CameraHintType type )
	{
		m_area = rect;
		m_type = type;
		m_direction = dir;
	}
	
	public AARect CalcConstraint( Vector2 focusPosition, Vector2 lastFocusPosition, int delta )
	{
		// Allowed travel for this call; for example, delta 20 gives 1.0 unit.
		float focusMaxSpeed = 0.05f * delta;
		
		AARect constraint = new AARect();
		constraint.m_vMin.x = 0;
		constraint.m_vMin.y = 0;
		constraint.m_vMax.x = 262144;
		constraint.m_vMax.y = 262144;

		switch (m_direction)
		{
			case CameraHintDirection.LEFT:
				if (GetArea().m_vMax.x >= focusPosition.x)
				{
					// LEFT keeps the focus 240 units short of the area's left edge. With area min
					// x 1000, the HARD bound is 760. In SOFT mode with last focus x 900 and delta
					// 20, the bound is Max(760, (int)899) = 899, so it tightens by about one unit
					// per call.
					constraint.m_vMax.x = GetArea().m_vMin.x - 240;
					
					if (m_type == CameraHintType.SOFT)
					{
						constraint.m_vMax.x = Mathf.Max(constraint.m_vMax.x, (int)(lastFocusPosition.x - focusMaxSpeed));
					}
				}
			break;
			
			case CameraHintDirection.RIGHT:
				if (GetArea().m_vMin.x <= focusPosition.x)
				{
					constraint.m_vMin.x = GetArea().m_vMax.x + 240;
	
					if (m_type == CameraHintType.SOFT)
					{								
						constraint.m_vMin.x = Mathf.Min(constraint.m_vMin.x, (int)(lastFocusPosition.x + focusMaxSpeed));						
					}
				}
			break;
			
			case CameraHintDirection.UP:
				if (GetArea().m_vMax.y >= focusPosition.y)
				{
					// UP and DOWN bound the focus at the area edge itself, with no 240 margin.
					constraint.m_vMax.y = GetArea().m_vMin.y;
	
					if (m_type == CameraHintType.SOFT)
					{
						constraint.m_vMax.y = Mathf.Max(constraint.m_vMax.y, (int)(lastFocusPosition.y - focusMaxSpeed));
					}
				}
			break;
			
			case CameraHintDirection.DOWN:
				Debug.Log("Hint: DOWN " + GetArea().m_vMin.y + " focusy " + focusPosition.y);
				if (GetArea().m_vMin.y <= focusPosition.y)
				{
					constraint.m_vMin.y = GetArea().m_vMax.y;

					if (m_type == CameraHintType.SOFT)
					{
						constraint.m_vMin.y = Mathf.Min(constraint.m_vMin.y, (int)(lastFocusPosition.y + focusMaxSpeed));
					}
					Debug.Log("constraint miny " + constraint.m_vMin.y);
				}
				break;
		}
		
		return constraint;				
	}
	
	public AARect GetArea()
	{
		return m_area;
	}
}
