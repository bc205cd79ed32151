/*
 * Destroys its GameObject once DestroyTimer seconds of game time have passed. The timer may be
 * set right after AddComponent, since counting starts with the first Update.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
	public float DestroyTimer;

	private void Update()
	{
		DestroyTimer -= Time.deltaTime;
		if (DestroyTimer <= 0.0f)
		{
			Destroy(gameObject);
		}
	}
}
