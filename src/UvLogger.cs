using UnityEngine;

public class UvLogger : MonoBehaviour {

	public bool postuv = false;
	
	public MeshFilter mesh;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(postuv)
		{
			// Logs only U coordinates above 1; the flag clears itself so one request logs once.
			foreach(Vector2 vec in mesh.mesh.uv)
			{
				if(vec.x > 1)
				{
					Debug.Log(vec.ToString("F4"));
				}
			}
			
			postuv = false;
		}
	}
}
