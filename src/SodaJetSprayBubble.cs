/*
 * Spray bubble sprite that stores how far along the stream it sits; SodaJet reads and writes this
 * distance to place and wrap it.
 */
using UnityEngine;

public class SodaJetSprayBubble : SodaJetElement {
    private float m_distance;

    protected override void Start() {
        base.Start();
    }

    public void SetDistance(float distance) {
        m_distance = distance;
    }

    public float GetDistance() {
        return m_distance;
    }
}
