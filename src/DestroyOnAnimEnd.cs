/*
 * Destroys its own GameObject when either of its two public methods is called.
 */
using UnityEngine;

public class DestroyOnAnimEnd : MonoBehaviour
{
	public void AnimationEnd()
	{
		Destroy(gameObject);
	}
	
	public void DestroyIt()
	{
		Destroy (gameObject);
	}
}
