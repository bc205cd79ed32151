/*
 * While the pointer is over this collider, reports the parent object to the game menu as the
 * hovered element.
 */
using UnityEngine;

public class RetroButtonMouseOver : MonoBehaviour
{
	private Color32 m_retrocolour = new Color(255f, 160f, 0f);
	
	public void OnMouseOver()
	{
		Game.GetGame().GetMenu().MouseEnteredMenuElement(transform.parent.gameObject);
	}
	
	public void OnMouseExit()
	{
	}
}
