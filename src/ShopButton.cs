/*
 * Swaps a shop entry's lock object for its unlocked object once the current profile owns the
 * purchase. LEVEL_PACK entries check the configured pack, and every other type checks the full
 * version. HARD_VERSION entries are deactivated at start.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour
{
	public ShopType m_type;
	public int m_levelpackid;
	
	public GameObject m_unlock;
	public GameObject m_lock;
	
	private bool m_unlocked = false;

	
	void Start () 
	{
		if(m_type == ShopType.HARD_VERSION) gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_type == ShopType.LEVEL_PACK)
		{
			// m_unlocked makes the swap happen once, after which the profile is no longer queried.
			if(!m_unlocked && Game.GetGame().GetCurrentProfile() != null && Game.GetGame().GetCurrentProfile().IsLevelPackUnlocked(m_levelpackid))
			{
				Unlock();
			}
		}
		else
		{
			if(!m_unlocked && Game.GetGame().GetCurrentProfile() != null && Game.GetGame().GetCurrentProfile().FullVersion())
			{
				Unlock();
			}
		}
	}
	
	void Unlock()
	{
		m_unlocked = true;
		
		m_lock.SetActive(false);
		m_unlock.SetActive(true);
	}
}
