/*
 * Stream sprite that refreshes its position through the base class on each timed update and resets
 * its own local rotation, so only the parent jet's rotation applies.
 */
using UnityEngine;

public class SodaJetElement : LevelObject {
    private Vector2 m_scaling;

    protected override void Start() {
        base.Start();
    }

    protected override void UpdateTimed(int delta) {
        _UpdatePosition();

        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public void InitPosition() {
        _UpdatePosition();
    }

    public void SetRotationPivot(Vector2 pivot) {

    }

    public void SetAngle(float angle) {
    }
}
