/*
 * Logs the same message whenever this object is disabled or destroyed.
 */
using UnityEngine;

public class DestroyCamera : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnDestroy()
	{
		Debug.Log("Main Camera destroyed");
	}
	void OnDisable()
	{
		Debug.Log("Main Camera destroyed");
	}
}
