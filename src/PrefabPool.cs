/*
 * Reuses instantiated objects, grouped by GianaPrefabType, each paired with a flag that is true
 * while handed out. GetPrefab returns the first free instance of the type, or instantiates one
 * from the given path and marks it in use; ReturnPrefab resets an instance, deactivates it and
 * marks it free; UnloadPrefabs destroys everything. m_prefabs is null until Start runs, so these
 * calls need Start to have happened first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabPool : MonoBehaviour
{
	private Dictionary<GianaPrefabType, Dictionary<GameObject, bool>> m_prefabs;

	void Start()
	{
		m_prefabs = new Dictionary<GianaPrefabType, Dictionary<GameObject, bool>>();
		PreloadAlwaysUsedPrefabs();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void PreloadAlwaysUsedPrefabs()
	{

	}

	/// <summary>
	/// Adds count new instances as free; the type's pool must already exist or the indexer throws.
	/// </summary>
	IEnumerator LoadPrefab(int count, string path, string filename, GianaPrefabType type)
	{
		for(int i=0; i<count; i++)
		{
			GameObject go = (GameObject) Instantiate(Resources.Load(path + "/" + filename), Vector3.zero, Quaternion.identity);
			m_prefabs[type].Add(go, false);
		}
		yield return 0;
	}

	public GameObject GetPrefab(GianaPrefabType type, string prefabpath)
	{
		Dictionary<GameObject, bool> pool;
		// Pools are keyed by type only, so a reused instance is returned whatever prefabpath is
		// passed.
		if(!m_prefabs.TryGetValue(type, out pool))
		{
			pool = new Dictionary<GameObject, bool>();
			m_prefabs.Add(type, pool);
		}
		foreach(KeyValuePair<GameObject, bool> pair in pool)
		{
			if(!pair.Value)
			{
				// The enumerator is abandoned by the return right after, so it is never advanced
				// after this change. A reused instance stays inactive as ReturnPrefab left it.
				m_prefabs[type][pair.Key] = true;
				return pair.Key;
			}
		}

		GameObject go = (GameObject) Instantiate(Resources.Load(prefabpath), Vector3.zero, Quaternion.identity);
		m_prefabs[type].Add(go, true);

		return go;
	}

	public void ReturnPrefab(GameObject go, GianaPrefabType type)
	{
		go.transform.parent = null;
		go.transform.position = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.SetActive(false);
		// The outer lookup throws for a type never requested through GetPrefab; the inner
		// assignment adds the object if it was not already pooled.
		m_prefabs[type][go] = false;
	}

	public void UnloadPrefabs()
	{
		foreach(KeyValuePair<GianaPrefabType, Dictionary<GameObject, bool>> pool in m_prefabs)
		{
			foreach(KeyValuePair<GameObject,bool> go in pool.Value)
			{
				Destroy(go.Key);
			}
			// Each pool is cleared only after its loop ends, since clearing during enumeration
			// would break the foreach.
			pool.Value.Clear();
		}
		m_prefabs.Clear();
	}
}
