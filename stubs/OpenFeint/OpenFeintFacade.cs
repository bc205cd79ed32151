// Stand-in for the OpenFeint plug-in's OpenFeintFacade: logs what it is asked; no user is ever logged in.
using UnityEngine;

public class OpenFeintFacade
{
    bool m_initialized;

    public bool isInitialized() { return m_initialized; }
    public bool isUserLoggedIn() { return false; }

    public void Init(string productName, string productKey, string productSecret, string clientApplicationId, int flags)
    {
        Debug.Log("OpenFeint.Init(" + productName + ", " + clientApplicationId + ")");
        m_initialized = true;
    }

    public void SubmitScore(string leaderboardId, long score) { Debug.Log("OpenFeint.SubmitScore(" + leaderboardId + ", " + score + ")"); }
    public void OpenDashboard() { Debug.Log("OpenFeint.OpenDashboard()"); }
    public void UnlockAchievement(int achievementId) { Debug.Log("OpenFeint.UnlockAchievement(" + achievementId + ")"); }
}
