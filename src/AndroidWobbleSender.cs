/*
 * Passes an NGUI click on. If this object has no UISprite and is active, the object of a UISprite
 * in its children gets OnClick; an object with its own UISprite already has it.
 */
using UnityEngine;

public class AndroidWobbleSender : MonoBehaviour
{	
	void OnClick()
	{
		//If the GameObject this script is assigned too does not have a UISprite,  it looks for one in its children.
		if(gameObject.GetComponent<UISprite>()== null)
		{
			if(gameObject.activeSelf)
			{
				gameObject.GetComponentInChildren<UISprite>().gameObject.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
