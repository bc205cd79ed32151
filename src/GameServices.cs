/*
 * Connects the game to Google Play Game Services through the Prime31 plugin. The constructor
 * subscribes to the plugin's authentication and sign-out events and, unless the GameServicesWanted
 * preference is 0, initialises and authenticates at once. The handlers store the outcome in that
 * preference, switch the menu's achievements entry and copy the choice into the current profile,
 * so a failed sign-in or a sign-out stops automatic sign-in on the next launch. The remaining
 * methods show or submit to the leaderboard and achievements.
 */
using UnityEngine;
using Prime31;

public class GameServices
{

    public GameServices()
    {
        GPGManager.authenticationFailedEvent += OnAuthenticationFailed;
        GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
        GPGManager.userSignedOutEvent += OnUserLoggedOut;

        // The preference defaults to 1, so a first launch signs in.
        if (PlayerPrefs.GetInt("GameServicesWanted", 1) == 1)
        {
            Debug.Log("Starting game services");
            PlayGameServices.init("<CLIENT_ID>.apps.googleusercontent.com", false, false, false);
            PlayGameServices.authenticate();
        }
    }

	~GameServices()
	{
		GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
		GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
		GPGManager.userSignedOutEvent -= OnUserLoggedOut;
	}

    /// <summary>
    /// Initialises and authenticates regardless of the stored preference, so it is the way back
    /// after a failure set it to 0.
    /// </summary>
    public void TryAgain()
    {
        PlayGameServices.init("<CLIENT_ID>.apps.googleusercontent.com", false, false, false);
        PlayGameServices.authenticate();
    }

    public void ShowLeaderboard()
    {
        Debug.Log("Start to show Leaderboard");

        PlayGameServices.showLeaderboard("<LEADERBOARD_ID>");
        
        Debug.Log("Finished showing Leaderboard");
    }

    public void PostScore(int score)
    {       
        PlayGameServices.submitScore("<LEADERBOARD_ID>", (long)score, string.Empty);
    }
    
    public void ShowAchievements()
    {
        Debug.Log("Start to show Achievements");
        
        PlayGameServices.showAchievements();

        Debug.Log("Finished showing Achievements");
    }

    public void PostAchievement(string acmid)
    {
        PlayGameServices.unlockAchievement(acmid, true);
    }

    private void OnAuthenticationSucceeded(string message)
    {
		Debug.Log("authentication succeeded");
        Game.GetGame().GetMenu().SetAchievementsAvailable();
        PlayerPrefs.SetInt("GameServicesWanted", 1);

        if (Game.GetGame().GetCurrentProfile() != null)
        {
            Game.GetGame().GetCurrentProfile().PlayerWantsGameServices = true;
        }
    }

    private void OnAuthenticationFailed(string message)
    {
		Debug.Log("authentication failed " + message);
        Game.GetGame().GetMenu().SetAchievementsUnavailable();
        PlayerPrefs.SetInt("GameServicesWanted", 0);

        if (Game.GetGame().GetCurrentProfile() != null)
        {
            Game.GetGame().GetCurrentProfile().PlayerWantsGameServices = false;
        }
    }

    private void OnUserLoggedOut()
    {
		Debug.Log("user logged out");
        Game.GetGame().GetMenu().SetAchievementsUnavailable();
        PlayerPrefs.SetInt("GameServicesWanted", 0);

        if (Game.GetGame().GetCurrentProfile() != null)
        {
            Game.GetGame().GetCurrentProfile().PlayerWantsGameServices = false;
        }
    }
}
