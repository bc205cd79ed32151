/*
 * Wraps OpenFeint behind static calls: one persistent instance creates the facade in Start and
 * initialises it, and the static methods then forward scores, achievements and dashboard requests,
 * doing nothing in the Unity editor.
 */
using UnityEngine;

public class OpenFeintController : MonoBehaviour 
{
	private const string appName = "Giana Sisters";
	private const string key = "YOUR_OPENFEINT_PRODUCT_KEY";
	private const string secret = "YOUR_OPENFEINT_PRODUCT_SECRET";
	private const string id = "YOUR_OPENFEINT_APP_ID";
	private const string leaderBoardId = "54683";
	
	private static OpenFeintFacade openFeint		= null;
	private static OpenFeintController instance 	= null;
	
	private void Awake() 
	{ 
    	// The first instance survives scene loads; any later copy destroys its own GameObject.
    	if(instance == null) 
    	{
        	instance = this;
        	DontDestroyOnLoad(this); 
    	} 
    	else 
    	{
       		Destroy(gameObject);  
    	}
	}
	
	private void Start() 
	{
		openFeint = new OpenFeintFacade();
		Init();
    }
	
    public static void Init() 
    {
		// Skipped when a user is already logged in or the facade is already initialised, so
		// repeated calls don't initialise it again.
		if(!Application.isEditor && (!openFeint.isUserLoggedIn() && !openFeint.isInitialized()))
		{
			Debug.Log("---- INIT OpenFeint ----" );

			openFeint.Init(appName, key, secret, id, 1);
		}
    }
	
	public static void SubmitHighscore(int score)
	{
		// Scores are sent only for a logged-in user, unlike achievements and the dashboard below.
		if(!Application.isEditor && openFeint.isUserLoggedIn())
			openFeint.SubmitScore(leaderBoardId, score);
	}
	
	public static void ViewDashboard()
	{
		if(!Application.isEditor) 
			openFeint.OpenDashboard();
	}
	
	public static void UnlockAchievement(int nAchievementId)
	{
		if(!Application.isEditor)
			openFeint.UnlockAchievement(nAchievementId);
	}
}
