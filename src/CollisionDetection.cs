/*
 * Keeps a list of the LevelObjects whose colliders overlap this trigger. Objects are added on
 * enter and stay and removed on exit, and TriggerObjArray is rebuilt from the list after each
 * change. GetLevelObj takes the LevelObject from the collider itself, or else from its parent.
 * Update removes entries whose objects have been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionDetection : MonoBehaviour
{
	public List<LevelObject> TriggeringObjs = new List<LevelObject>();
	public LevelObject[] TriggerObjArray = new LevelObject[0];
	
	void Update()
	{
		CleanList();
	}
		
	void OnTriggerStay2D(Collider2D Other)
	{
		// Stay adds back an object that is still overlapping but has left the list, for example
		// after RemoveLevelObject.
		if(!TriggeringObjs.Contains(GetLevelObj(Other)))
		{
			TriggeringObjs.Add(GetLevelObj(Other));
			TriggerObjArray = TriggeringObjs.ToArray();
		}
	}

	void OnTriggerEnter2D(Collider2D Other)
	{
		// Enter adds without checking, so an object can be listed twice; each exit or Remove takes
		// out one copy.
		TriggeringObjs.Add(GetLevelObj(Other));
		TriggerObjArray = TriggeringObjs.ToArray();
	}
	
	void OnTriggerExit2D(Collider2D Other)
	{
		TriggeringObjs.Remove(GetLevelObj(Other));
		
		TriggerObjArray = TriggeringObjs.ToArray();
	}
	
	LevelObject GetLevelObj(Collider2D Other)
	{
		//If the Other's component does not return a levelObject, child's return as levelObject
		if(Other.GetComponent<LevelObject>() != null)
		{
			return Other.GetComponent<LevelObject>();
		}
		else
		{
			return Other.transform.parent.GetComponent<LevelObject>();
		}
	}
	
	public void RemoveLevelObject(LevelObject Removal)
	{
		TriggeringObjs.Remove(Removal);
		TriggerObjArray = TriggeringObjs.ToArray();
	}
	
	void CleanList()
	{
		if(TriggeringObjs.Count>0)
		{
			for (int i = TriggeringObjs.Count-1; i>=0; i--)
			{
				if(TriggeringObjs[i]==null)
				{
					// TriggerObjArray is not rebuilt here, so it keeps destroyed entries until the
					// next trigger change.
					TriggeringObjs.RemoveAt(i);
				}
			}
		}
	}
}
