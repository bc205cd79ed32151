/*
 * Turns mouse input on desktop, and touches on Android and iOS, into touch events in a fixed 1024
 * by 768 space with y measured from the top, and forwards them to a listener every frame. It keeps
 * the current and last position per finger, so each event also carries the previous position.
 * SetListener must be called before the first Update, and Start must have created the arrays.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    /// <summary>
    /// The position arrays are indexed by fingerId, so each finger id must stay below this count.
    /// </summary>
    private const int c_nMaxFingers = 10;
    protected InputListener m_listener;

    private Vector2[] m_currentPosition;
    private Vector2[] m_lastPosition;

    protected virtual void Start()
    {
        m_currentPosition = new Vector2[c_nMaxFingers];
        m_lastPosition = new Vector2[c_nMaxFingers];
    }

    protected virtual void Update()
    {
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // Fake it with the mouse.
            m_currentPosition[0].x = (int)((Input.mousePosition.x / Screen.width) * 1024.0f);
            // Screen y grows upward, so it is flipped: the bottom edge gives 768 and the top gives
            // 0. The cast truncates to whole units, so x 640 of 1280 pixels gives 512.
            m_currentPosition[0].y = 768 - (int)((Input.mousePosition.y / Screen.height) * 768.0f);

            // Only one event is sent per frame: a press wins over release and move, and a held
            // button sends MOVE only when the scaled position changed.
            if (Input.GetMouseButtonDown(0))
            {
                m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_BEGIN, m_currentPosition[0], m_lastPosition[0], 0, Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_RELEASE, m_currentPosition[0], m_lastPosition[0], 0, Input.mousePosition);
            }
            else if (Input.GetMouseButton(0) && (m_currentPosition[0] != m_lastPosition[0]))
            {
                m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_MOVE, m_currentPosition[0], m_lastPosition[0], 0, Input.mousePosition);
            }
            // This updates every frame, even with the button up, so the first MOVE after a press
            // is measured from the press position.
            m_lastPosition[0] = m_currentPosition[0];
        }
        else
        {
            foreach (Touch t in Input.touches)
            {
                // Determine the last phase of the touch.
                TouchPhase phase = t.phase;
                TouchEvent touchEvent = TouchEvent.TOUCH_EVENT_BEGIN;
                switch (phase)
                {
                    case TouchPhase.Began:
                        touchEvent = TouchEvent.TOUCH_EVENT_BEGIN;
                        break;
                    case TouchPhase.Ended:
                        touchEvent = TouchEvent.TOUCH_EVENT_RELEASE;
                        break;
                    case TouchPhase.Moved:
                        touchEvent = TouchEvent.TOUCH_EVENT_MOVE;
                        break;
                    case TouchPhase.Canceled:
                        touchEvent = TouchEvent.TOUCH_EVENT_CANCEL;
                        break;
                    // Stationary is reported as MOVE, so unlike the mouse path a held finger sends
                    // an event every frame.
                    case TouchPhase.Stationary:
                        touchEvent = TouchEvent.TOUCH_EVENT_MOVE;
                        break;
                }

                Vector2 position = t.position;
                int fingerId = t.fingerId;

                m_currentPosition[fingerId].x = (int)((position.x / Screen.width) * 1024.0f);
                m_currentPosition[fingerId].y = 768 - (int)((position.y / Screen.height) * 768.0f);

                // The last argument is the raw screen position in pixels, not the scaled one.
                m_listener.IncomingTouchEvent(touchEvent, m_currentPosition[fingerId], m_lastPosition[fingerId], fingerId, position);

                m_lastPosition[fingerId] = m_currentPosition[fingerId];
            }
        }
    }


    public void SetListener(InputListener listener)
    {
        m_listener = listener;
    }
}
