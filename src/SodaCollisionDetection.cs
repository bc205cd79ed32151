/*
 * Keeps a static list of the LevelObjects currently inside this trigger, plus an array copy
 * rebuilt on every add or remove. Enter and Stay both add an object only once, and Exit removes
 * it. Each Update drops entries whose objects have been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
public class SodaCollisionDetection : MonoBehaviour {
	
	/// <summary>
	/// Static, so the list is shared by every instance of this component.
	/// </summary>
	public static List<LevelObject> TriggeringObjs = new List<LevelObject>();
	public static LevelObject[] TriggerObjArray = new LevelObject[0];
	
	// Update is called once per frame
	void Update () {
		CleanList();
	
	}
	
	void OnTriggerStay2D(Collider2D Other)
	{
		if(!TriggeringObjs.Contains(GetLevelObj(Other)))
		{
			TriggeringObjs.Add(GetLevelObj(Other));
			TriggerObjArray = TriggeringObjs.ToArray();
		}
		
	}
	
	void OnTriggerEnter2D(Collider2D Other)
	{	
		if(!TriggeringObjs.Contains(GetLevelObj(Other)))
		{
			TriggeringObjs.Add(GetLevelObj(Other));
			TriggerObjArray = TriggeringObjs.ToArray();
		}
		
	}
	
	void OnTriggerExit2D(Collider2D Other)
	{
		TriggeringObjs.Remove(GetLevelObj(Other));
		TriggerObjArray = TriggeringObjs.ToArray();		
	}
	
	LevelObject GetLevelObj(Collider2D Other)
	{
		// Uses the LevelObject on the collider itself, or failing that, the one on its parent.
		if(Other.GetComponent<LevelObject>())
			return Other.GetComponent<LevelObject>();
		else
			return Other.transform.parent.GetComponent<LevelObject>();
		
	}
	
	void CleanList ()
	{
		if(TriggeringObjs.Count > 0)
		{
			// Walking backwards keeps RemoveAt from skipping the next element.
			for(int i = TriggeringObjs.Count - 1; i >= 0; i--)
			{
				if(TriggeringObjs[i] == null)
					TriggeringObjs.RemoveAt(i);
			}
		}
			
	}
}
