using UnityEngine;

/// <summary>
/// Test helper that logs the characters typed in each frame in which any key or button was pressed.
/// </summary>
public class InputChecker : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.anyKeyDown) {
			Debug.Log(Input.inputString);	
		}
	}
}
