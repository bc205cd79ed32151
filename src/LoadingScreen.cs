/*
 * Keeps one static instance, set in Awake, behind static Show and Hide that toggle its object and
 * MenuManager.LoadingScreenShown. Show also runs a timer that marks AnimationComplete after one
 * second and hides the screen after two.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
	private static LoadingScreen ms_instance;
	
	public static bool AnimationComplete;

	public GameObject DefaultLogo;
	public GameObject LORVOZALogo;	
	
	public static void Hide()
	{
		MenuManager.LoadingScreenShown = false;
		ms_instance.gameObject.SetActive(false);
	}
	
	public static void Show()
	{
		MenuManager.LoadingScreenShown = true;
		
		AnimationComplete = false;
		
		ms_instance.gameObject.SetActive(true);
		// Each Show stops any earlier timer and starts a new one.
		ms_instance.StopAllCoroutines();
		ms_instance.StartCoroutine(ms_instance.StartTimer());
	}
	
	public static LoadingScreen GetInstance
	{
		get{ return ms_instance;}
		set{ ms_instance = value;}
	}
	
	
	void Awake()
	{
		// Show and Hide work through this instance, so they need Awake to have run first.
		ms_instance = this;
	}
	
	// Use this for initialization
	void Start()
	{
		DefaultLogo.SetActive(true);
		LORVOZALogo.SetActive(false);
	}
	
	public IEnumerator StartTimer()
	{
		yield return new WaitForSeconds(1.0f);
		
		AnimationComplete = true;
		
		yield return new WaitForSeconds(1.0f);
		Hide();
	}
}
