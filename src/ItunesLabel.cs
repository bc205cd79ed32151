/*
 * Toggles a status label against three button objects: Show puts up a waiting message and hides
 * the buttons, and Hide does the reverse.
 */
using UnityEngine;

public class ItunesLabel : MonoBehaviour {
	
public Animation m_backbutton;

public Animation m_restorebutton;

public Animation m_levelpackbutton;

public string m_backanimation;
public string m_restoreanimation;
public string m_levelanimation;
	UILabel m_label;
	
	// Use this for initialization
	void Start()
	{
		// The label is looked up here, so SetText, Show and Hide rely on Start having run first.
		m_label = GetComponent<UILabel>();		
	}
	
	// Update is called once per frame
	void Update()
	{	
		
	}
	
	public void SetText(string text)
	{
		m_label.text = text;
	}
	
	public void Show()
	{
		SetText("Waiting for itunes...");
		
		m_label.enabled = true;
		
		m_backbutton.gameObject.SetActive(false);
		m_restorebutton.gameObject.SetActive(false);
		m_levelpackbutton.gameObject.SetActive(false);
	}
	
	public void Hide()
	{		
		// The text is left as it was; only its visibility changes.
		m_label.enabled = false;
		
		
		m_backbutton.gameObject.SetActive(true);
		m_restorebutton.gameObject.SetActive(true);
		m_levelpackbutton.gameObject.SetActive(true);
	}
}
