/*
 * Switches the parent's Animator and LevelObject on while this object's renderer is visible to
 * some camera, and off while it is not.
 */
using UnityEngine;

public class VisibleTurnOn : MonoBehaviour {

	void OnBecameInvisible()
	{
		transform.parent.GetComponent<Animator>().enabled = false;
		transform.parent.GetComponent<LevelObject>().enabled = false;
		
	}
	
	void OnBecameVisible()
	{
		transform.parent.GetComponent<Animator>().enabled = true;
		transform.parent.GetComponent<LevelObject>().enabled = true;
		
	}

}
