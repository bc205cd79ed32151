/*
 * Keeps a button hidden and unclickable until level pack 1 is unlocked. The unlock is found either
 * by checking the current profile each frame or through the Profile.OnLevelBuy event.
 */
using UnityEngine;

public class NewWorldButton : MonoBehaviour
{
	public UISprite m_sprite;
	public UILabel m_label;
	
	void Start () 
	{
		m_sprite.enabled = false;
		m_label.enabled = false;
		
		GetComponent<Collider>().enabled = false;
		
		Profile.OnLevelBuy += OnLevelpackBuy;
	}
	
	void OnDisable()
	{
		Profile.OnLevelBuy -= OnLevelpackBuy;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Game.GetGame().GetCurrentProfile() != null && Game.GetGame().GetCurrentProfile().IsLevelPackUnlocked(1))
		{
			Unlock();
		}
	}
	
	void OnLevelpackBuy()
	{
		Unlock();
	}
	
	void Unlock()
	{
		m_sprite.enabled = true;
		m_label.enabled = true;
		
		GetComponent<Collider>().enabled = true;
	}
}
