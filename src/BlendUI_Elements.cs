/*
 * Fades a list of NGUI panels out one after another. Each panel is held at full alpha for
 * HoldDuration seconds, then fades linearly to zero over BlendDuration, and CurrentIndex moves to
 * the next panel. When the last panel has faded or any key is pressed, FinishMessage is sent to
 * the receiver, this object is deactivated and every panel is set back to alpha 1, so enabling it
 * again starts from the first panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlendUI_Elements : MonoBehaviour
{
	
	public float HoldDuration = 1;
	public float BlendDuration = 1;
	public List<UIPanel> UI_Elements;
	
	public int CurrentIndex = 0;
	public float HoldTimer = 0;
	public float BlendTimer = 0;
	public float AlphaValue = 0;
	
	public GameObject FinishedSendMessageReceiver;
	public string FinishMessage;
	
	// Use this for initialization
	void OnEnable () 
	{
		//Init the UI
		CurrentIndex = 0;
		HoldTimer = 0;
		BlendTimer = 0;
		foreach(UIPanel IteratedUI in UI_Elements)
		{
			IteratedUI.alpha = 1;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.anyKeyDown)
		{
			BlendingFinished();	
			return;
		}
		
		HoldTimer+=Time.deltaTime;
		if(HoldTimer>=HoldDuration)
		{
			BlendTimer+=Time.deltaTime;
			
			//Modify Alpha
			AlphaValue = 1-(BlendTimer/BlendDuration);
			UI_Elements[CurrentIndex].alpha = AlphaValue;
			
			if(BlendTimer>BlendDuration)
			{
				HoldTimer=0;
				
				CurrentIndex++;
				if(CurrentIndex>=UI_Elements.Count)
				{
					BlendingFinished();
				}
				
				BlendTimer=0;
			}
			
		}
	}
	
	void BlendingFinished()
	{
		FinishedSendMessageReceiver.SendMessage(FinishMessage, SendMessageOptions.DontRequireReceiver);
		gameObject.SetActive(false);
		foreach(UIPanel IteratedUI in UI_Elements)
		{
			IteratedUI.alpha = 1;
		}
	}
}
