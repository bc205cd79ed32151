/*
 * Fills five UILabels with the current level's time and red diamonds and the overall progress's
 * score, blue diamonds and lives, all read from the Game singleton each time. Start fills them
 * once, and the public methods refresh one label each or, through UpdateHud, all five.
 */
using UnityEngine;

public class Hud : MonoBehaviour {
	
	public UILabel m_time;
	
	public UILabel m_bluediamonds;
	
	public UILabel m_reddiamonds;
	
	public UILabel m_lives;
	
	public UILabel m_score;

	public UILabel m_heart;
	
	public GameObject m_pausebutton;
	
	// Use this for initialization
	void Start()
	{
		UpdateHud();
	}
	
	// Update is called once per frame
	void Update()
	{	
		
	}
	
	public void SimulatePauseClick()
	{
		if(Game.GetGame().GetMenu().IsLevelStartScreenShowing)
			return;
		// DontRequireReceiver keeps the send from logging an error when nothing on the button
		// handles OnClick.
		m_pausebutton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
	
	public void UpdateHud()
	{
		UpdateTime();
		UpdateBluediamonds();
		UpdateLifes();
		UpdateRedDiamonds();
		UpdateScore();
	}
	
	void OnDataReceived(string data)
	{
		m_heart.text = data;
	}

	public void UpdateTime()
	{
		m_time.text = Game.GetGame().GetCurrentLevel().m_time.ToString();
	}
	
	public void UpdateScore()
	{
		m_score.text = Game.GetGame().GetGameProgress().GetScore().ToString();
	}
	
	public void UpdateRedDiamonds()
	{
		// Shows collected over total, so 3 of 10 reads "3/10".
		m_reddiamonds.text = Game.GetGame().GetCurrentLevel().m_redDiamonds.ToString()+"/"+Game.GetGame().GetCurrentLevel().m_redDiamondCount.ToString();
	}
	
	public void UpdateBluediamonds()
	{
		m_bluediamonds.text = Game.GetGame().GetGameProgress().GetBlueDiamondsCount().ToString();
	}
	
	public void UpdateLifes()
	{
		// Lives get an "x " prefix, so 3 lives reads "x 3".
		m_lives.text = "x " + Game.GetGame().GetGameProgress().GetLives().ToString();
	}
}
