/*
 * Base for touchable controls: it holds an id and a rectangular touch region, hit-tests positions
 * against that region, and turns raw touch events into begin, release, enter, exit and move
 * callbacks that report the id to the owning UIDialog. Update converts Unity's frame time to
 * milliseconds for subclasses' UpdateTimed.
 */
using UnityEngine;

public class UIObject : MonoBehaviour
{
    public int m_nTouchX;
    public int m_nTouchY;
    public int m_nTouchWidth;
    public int m_nTouchHeight;
    /// <summary>
    /// May be null, in which case every callback below does nothing.
    /// </summary>
    protected UIDialog m_oDialog;

    public int m_flags;
    public int m_id;
    public Vector2 m_eventPosition;

    protected void Init(UIDialog oDialog, int id, int flags)
    {
        m_oDialog = oDialog;
        m_flags = flags;
        m_id = id;
    }

    public bool IsInsideRegion(Vector2 position)
    {
        // m_nTouchY is in layout coordinates and is negated to match scene y; the right and bottom
        // edges are exclusive. For X 10, Y 20, W 30 and H 40, x must lie in [10, 40) and y in
        // [-20, 20).
        if(position.x >= m_nTouchX && position.y >= -m_nTouchY && position.x < m_nTouchX + m_nTouchWidth && position.y < -m_nTouchY + m_nTouchHeight)
        {
            return true;
        }
        return false;
    }

    public void Update()
    {
        // Seconds to whole milliseconds, truncated: 0.0167 s gives 16.
        int delta = (int)(Time.deltaTime * 1000.0f);
        UpdateTimed(delta);
    }

    protected virtual void UpdateTimed(int nDelta)
    {
    }

    /// <summary>
    /// Cancel always exits. Begin or release inside the region fires touch or release, and a
    /// release outside fires exit only if the previous position was inside. A move fires move when
    /// both positions are inside, enter when only the new one is, and exit when only the old one
    /// is.
    /// </summary>
    public virtual void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
    {
        m_eventPosition = position;
        switch(touchEvent)
        {
        case TouchEvent.TOUCH_EVENT_CANCEL:
            OnExit(); break;
        case TouchEvent.TOUCH_EVENT_BEGIN:
            if( IsInsideRegion(position) )
            {
                OnTouch();
            }
            break;
        case TouchEvent.TOUCH_EVENT_RELEASE:
            if( IsInsideRegion(position) )
            {
                OnRelease();
            break;
            }else
            {
                if( IsInsideRegion(lastPosition) )
                {
                    OnExit();
                }
            break;
            }
            
        case TouchEvent.TOUCH_EVENT_MOVE:
            if( IsInsideRegion(position) )
            {
                if(IsInsideRegion(lastPosition))
                {
                    OnMove(); 
                }else
                {
                    OnEnter();
                }
            }else
            {
                if(IsInsideRegion(lastPosition))
                {
                    OnExit();
                }

            }
            break;
        }
    }

    public virtual void OnTouch()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchBegin(m_id);
        }
    }

    public virtual void OnRelease()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchRelease(m_id);
        }
    }

    /// <summary>
    /// Not virtual, so subclasses can still report a plain release after overriding OnRelease.
    /// </summary>
    public void OnBaseRelease()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchRelease(m_id);
        }
    }

    public virtual void OnEnter()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchEnter(m_id);
        }
    }

    public virtual void OnExit()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchExit(m_id);
        }
    }

    public virtual void OnMove()
    {
        if(m_oDialog != null)
        {
            m_oDialog.OnTouchMove(m_id);
        }
    }

}
