/*
 * Builds the level's tile objects from block data. SetUpObject spawns the prefab at
 * ObjectPrefabs[Type] at the grid cell times 32, then adjusts it by type: a background tile with a
 * nonzero param is swapped for prefab 11, wall sprites are hidden, and gum objects are removed at
 * once. Every spawned object is kept in SpawnedObjects, which DeleteObject and SetAnimBool search
 * by LevelObject position to find what sits at a cell. The static instance is set in Awake, so
 * callers must run after it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockDataObjects : MonoBehaviour
{
	// Class to spawn block-data objects at the square block size
	public static BlockDataObjects instance;	// get ref
	public List<GameObject> ObjectPrefabs;		// list of levelObject prefabs (in prefabs folder)
	/// <summary>
	/// Every entry must carry a LevelObject, because the position searches call
	/// GetComponent&lt;LevelObject&gt; on each one.
	/// </summary>
	public List<GameObject> SpawnedObjects;		// List of the objects that ahve already been spawned
	
	/// <summary>
	/// Read only by TintAll.
	/// </summary>
	public List<SpriteRenderer> RendererToTint;
	
	// Class to create objects in the scene based off of the blocksData
	void Awake()
	{
		instance = this;
	}
	
	// Method that nests the spawning of the 
	public void SetUpObject(int Type, int Param, int Xpos, int Ypos, Color LevelColor, TiledLevel TempLvl)
	{
		// remap the pos to relative square scale
		GameObject TempObj = SpawnObject(Type,Param,Xpos,Ypos);
		
		// switch for each type of blockdata (0-6) [description in BlockDataType.cs]
		switch(Type)
		{
		case 0:
			// Data type of BackgroundTile
			if(Param!=0)
			{
				// The first prefab is destroyed and prefab 11 takes its place; the param then
				// appears only in the new object's name.
				DeleteObject(TempObj);
				TempObj = SpawnObject(11,Param,Xpos,Ypos);
			}
			break;
		case 1:
			// Data type of BlankTile
			//Do Nothing
			break;
		case 2:
			// Data type of Cookie
			//Do Nothing
			break;
		case 3:
			// Data type of Wallblock
			SpriteRenderer NestedSprite = TempObj.transform.GetChild(0).GetComponent<SpriteRenderer>();
			NestedSprite.enabled = false;
			
			
			// Looks up this cell's block in m_blocksLibrary through m_blocksMap. When its
			// BlockParam is 3, every spawned object at the same pixel position, including this
			// wall, gets the Animator bool "Invisible" set to true. For example, cell (2,5) is
			// matched at (64,160), and each object there must have an Animator.
			if(TempLvl.m_blocksLibrary[TempLvl.m_blocksMap[Xpos,Ypos]].BlockParam==3)
			{
				TempObj.GetComponent<Animator>().SetBool("Invisible",true);
				int TempPosX = Xpos*32;
				int TempPosY = Ypos*32;
				for (int i = SpawnedObjects.Count-1; i>=0; i--)
				{
					if(SpawnedObjects[i].GetComponent<LevelObject>().m_position.x == TempPosX && SpawnedObjects[i].GetComponent<LevelObject>().m_position.y == TempPosY)
					{
						GameObject DeleteObject = SpawnedObjects[i];
						DeleteObject.GetComponent<Animator>().SetBool("Invisible",true);
					}
				}
			}
			
			
			// Only param 4 does any work, disabling the same child sprite; any value outside 0 to
			// 4 only logs an error.
			switch(Param)
			{
			case 0:
				//Default Object Type
				break;
			case 1:
				//Default Deadly Object
				break;
			case 2:
				//No Channel Switching
				break;
			case 3:
				//No Channel switching and Deadly
				break;
			case 4:
				NestedSprite = TempObj.transform.GetChild(0).GetComponent<SpriteRenderer>();
				NestedSprite.enabled = false;
				Debug.Log("WARPBLOCK");
				break;
			default:
				Debug.Log("Wallblock Parameter Error");
				break;
			}
			
			
			
			break;
		case 4:
			// Data type of Clear Gum
			DeleteObject(TempObj);
			break;
		case 5:
			// Data type of Red Gum
			DeleteObject(TempObj);
			break;
		case 6:
			// Data type of SODA
			//Do Nothing
			break;
		default:
			Debug.Log("BlockType Error");
			break;
		}
	}
	
	
	// Object Data Spawner
	public GameObject SpawnObject(int index, int param, int x, int y)
	{
		// finds prefab in list and instantiates
		GameObject TempObj = Instantiate(ObjectPrefabs[index]) as GameObject;
		TempObj.transform.parent = transform;
		TempObj.GetComponent<LevelObject>().SetPosition(x*32,y*32);
		
		
		// edits the name of the tile to ID
		TempObj.name = TempObj.name + " Type " + index + " Param " + param; 
		
		// adds it to the list of created objects
		SpawnedObjects.Add(TempObj);
		
		// returns the gameObject
		return TempObj;
	}
	
	// Delete Object for type of specific location and destroy
	public void DeleteObject(int x, int y)
	{
		// remap the x & y to square-tile-size scale
		x *= 32;
		y *= 32;
		
		// Checks through all the spawned objects and deletes them
		for(int i = SpawnedObjects.Count-1 ; i>=0 ; i--)
		{
			//check the posible destined object in the list
			if(SpawnedObjects[i].GetComponent<LevelObject>().m_position.x == x && SpawnedObjects[i].GetComponent<LevelObject>().m_position.y == y)
			{
				//Create a link to the gameobject before it is removed from the list
				GameObject DeleteObject = SpawnedObjects[i];
				
				//remove object from list
				SpawnedObjects.RemoveAt(i);
				
				//Destroy the object in the scene
				Destroy(DeleteObject);
			}
		}
	}
	
	/// <summary>
	/// Unlike DeleteObject(int,int), this takes pixel positions without scaling them, so cell (2,5)
	/// must be passed as (64,160). The named bool is always set to false.
	/// </summary>
	public void SetAnimBool(int x, int y, string AnimName)
	{
		// Checks through all the spawned objects and clears the animator bool on them
		for(int i = SpawnedObjects.Count-1 ; i>=0 ; i--)
		{
			//check the posible destined object in the list
			if(SpawnedObjects[i].GetComponent<LevelObject>().m_position.x == x && SpawnedObjects[i].GetComponent<LevelObject>().m_position.y == y)
			{
				//Create a link to the gameobject
				GameObject DeleteObject = SpawnedObjects[i];
				
				//set the animator bool to false
				DeleteObject.GetComponent<Animator>().SetBool(AnimName,false);
			}
		}
	}
	
	public void TintAll(Color ColorToTint)
	{
		foreach(SpriteRenderer TintObject in RendererToTint)
		{
			TintObject.color = ColorToTint;
		}
	}
	
	// Delete Object for a gameObject Argument and destroy
	public void DeleteObject(GameObject DeleteObj)
	{
		// Checks through all the spawned objects and deletes them
		for(int i = SpawnedObjects.Count-1 ; i>=0 ; i--)
		{
			//check the posible destined object in the list
			if(SpawnedObjects[i] ==  DeleteObj)
			{
				//Create a link to the gameobject before it is removed from the list
				GameObject DeleteObject = SpawnedObjects[i];
				
				//remove object from list
				SpawnedObjects.RemoveAt(i);
				
				//Destroy the object in the scene
				Destroy(DeleteObject);
			}
		}
	}
}
