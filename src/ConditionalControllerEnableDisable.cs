/*
 * Shows the controls screen that fits the connected controller. Each frame the label reads "Moga"
 * when the MOGA plugin reports version 100 or 163, and "Joypad" otherwise. On click, m_disable is
 * hidden first. Version 163 then shows the pro objects and version 100 the mini objects, and both
 * hide the generic controller objects; any other version shows the generic ones.
 */
using UnityEngine;

public class ConditionalControllerEnableDisable : MonoBehaviour
{
	public GameObject[] m_mogaproenable;
	public GameObject[] m_mogaminienable;
	public GameObject[] m_controllerenable;
	public GameObject[] m_remoteenable;
	public GameObject[] m_remotedisable;
	public GameObject[] m_disable;
	public UILabel m_joypadtext;
	
	// Use this for initialization
	void Awake ()
	{
		// If no label is assigned, the first UILabel found under this object is used.
		if(m_joypadtext == null)
		{
			m_joypadtext = GetComponentInChildren<UILabel>();
		}
	}
	
	void Start ()
	{
	}
	
	void Update()
	{
		if(MogaInput.GetControllerSupportedVersion() == MogaInput.ReleaseVersion.Version_100 ||
		   MogaInput.GetControllerSupportedVersion() == MogaInput.ReleaseVersion.Version_163)
		{
			m_joypadtext.text = ("Moga");
		}
		else
		{
			m_joypadtext.text = ("Joypad");
		}
	}
	
	void OnClick()
	{
		foreach(GameObject go in m_disable)
		{
			go.SetActive(false);
		}
		if(MogaInput.GetControllerSupportedVersion() == MogaInput.ReleaseVersion.Version_163)
		{
			foreach (GameObject go in m_mogaproenable)
			{
				go.SetActive(true);
			}
			foreach (GameObject go in m_controllerenable)
			{
				go.SetActive(false);
			}
		}
		else if(MogaInput.GetControllerSupportedVersion() == MogaInput.ReleaseVersion.Version_100)
		{
			foreach (GameObject go in m_mogaminienable)
			{
				go.SetActive(true);
			}
			foreach (GameObject go in m_controllerenable)
			{
				go.SetActive(false);
			}
		}
		else
		{
			foreach(GameObject go in m_controllerenable)
			{
				go.SetActive(true);
			}
		}
	}
}
