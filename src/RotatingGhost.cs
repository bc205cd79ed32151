/*
 * Moves a ghost around a circle centred on its position at Start. Parse reads radius, period and
 * direction from the XML node, and Start records the centre and start time and sets the first
 * facing. While the ghost is not inactive, UpdateTimed places it from elapsed system time rather
 * than from delta, and flips its facing whenever its horizontal motion changes sign.
 */
using UnityEngine;

public class RotatingGhost : Ghost
{
    private float m_rotationRadius;
    private float m_rotationTime;
    private long m_circleStartTime;
    private RotationDirection m_rotationDirection;
    private Vector2 m_circleCenter;

    protected override void Start()
    {
        base.Start();
        m_circleCenter = m_position;
        m_circleStartTime = Util.GetSystemTime();

        m_direction = m_rotationDirection == RotationDirection.CLOCKWISE ? CharacterDirection.DIR_RIGHT : CharacterDirection.DIR_LEFT;
        StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);

        string radius = ParseXmlProperty(node, "radius");
        string time = ParseXmlProperty(node, "roationtime");
        string direction = ParseXmlProperty(node, "direction");

        if (direction == "clockwise")
            m_rotationDirection = RotationDirection.CLOCKWISE;
        else
            m_rotationDirection = RotationDirection.COUNTER_CLOCKWISE;

        // The period is the XML value times 1000, in Util.GetSystemTime units; "2" gives 2000.
        m_rotationTime   = time.ToFloat() * 1000;
        m_rotationRadius = 4 * radius.ToFloat();
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
        {
             //NOP
        }
        else
        {
            long systemTime = Util.GetSystemTime();
            float runningTime = systemTime-m_circleStartTime;
            // Reduces elapsed time into (0, period]: with a period of 2000, an elapsed 4500
            // becomes 500.
            while (runningTime > m_rotationTime) 
            	runningTime -= m_rotationTime;

            if (m_rotationDirection == RotationDirection.CLOCKWISE)
            	runningTime = m_rotationTime-runningTime;

            float offset = runningTime / m_rotationTime; //[0;1]

			// Offset 0 gives (centre.x, centre.y + radius) and 0.25 gives (centre.x + radius,
			// centre.y); Floor snaps each coordinate down to a whole value.
			m_position.x = m_circleCenter.x + Mathf.Floor(m_rotationRadius*Mathf.Sin(2*Mathf.PI*offset));
			m_position.y = m_circleCenter.y + Mathf.Floor(m_rotationRadius*Mathf.Cos(2*Mathf.PI*offset));

			// Between a quarter and three quarters of a turn the sine falls, so x shrinks as the
			// phase grows. Counter-clockwise therefore faces left there, and clockwise, whose
			// phase runs backwards, faces right.
			bool orientationBoundaries = offset > 0.25f && offset < 0.75f;

			if (orientationBoundaries)
			{
				if (m_rotationDirection == RotationDirection.CLOCKWISE)
				{
					if (m_direction != CharacterDirection.DIR_RIGHT)
						ChangeDirection();
				}
				else if (m_direction != CharacterDirection.DIR_LEFT)
				{
					ChangeDirection();
				}
			}
			else
			{
				if (m_rotationDirection == RotationDirection.CLOCKWISE)
				{
					if (m_direction != CharacterDirection.DIR_LEFT)
						ChangeDirection();
				}
				else if (m_direction != CharacterDirection.DIR_RIGHT)
				{
					ChangeDirection();
				}
			}
         
        }
    }

    private enum RotationDirection
    {
        CLOCKWISE,
        COUNTER_CLOCKWISE,
    }
}
