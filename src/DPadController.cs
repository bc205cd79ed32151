/*
 * Base component for a directional-pad input source: it holds a listener and an on/off flag for
 * each of twelve key slots, indexed by the DPadKey value. Subclasses override IncomingEvent to
 * turn touches into key state, and this base version ignores them.
 */
using UnityEngine;

public class DPadController : MonoBehaviour
{
    protected DPadListener m_listener;
    protected bool[] m_activeKeys = new bool[12];

    protected virtual void Start()
    {
        Reset();
    }

    protected virtual void Update()
    {

    }

    public void Reset()
    {
        for (int i = 0; i < 12; i++)
        {
            m_activeKeys[i] = false;
        }
    }
    public bool IsKeyActive(DPadKey key)
    {
        // The DPadKey value must be 0 to 11, or the array access throws.
        return m_activeKeys[(int)key];
    }

    public void SetActiveKey(DPadKey key, bool IsUsed)
    {
        m_activeKeys[(int)key] = IsUsed;
    }

    public void SetListener(DPadListener listener)
    {
        m_listener = listener;
    }

    public DPadListener GetListener()
    {
        return m_listener;
    }

    public virtual void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex, Vector2 realposition)
    {
    }
}
