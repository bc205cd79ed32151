/*
 * Destroys this component as soon as it awakens, so none of its code runs after Awake.
 */
using UnityEngine;

public class AppleTVRemote : MonoBehaviour
{
  public float deadzone = 0.5f;
  public float bubbleAfterSeconds = 0.35f;
  public float sodaThreshold = 10f;
  void Awake() { Destroy(this); }
}
