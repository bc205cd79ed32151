// Stand-in for Prime31's Play Game Services plug-in (PlayGameServices, GPGManager): logs what it is asked and reports the user not signed in.
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0067 // events only a real store or sign-in would raise

namespace Prime31
{
    public class GPGManager : MonoBehaviour
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action userSignedOutEvent;

        static GPGManager s_instance;
        readonly List<string> m_failures = new List<string>();

        // The device answers on a later frame, as the plug-in's callbacks do.
        internal static void PostAuthenticationFailed(string reason)
        {
            if (s_instance == null) s_instance = new GameObject("GPGManager").AddComponent<GPGManager>();
            s_instance.m_failures.Add(reason);
        }

        void Update()
        {
            string[] pending = m_failures.ToArray();
            m_failures.Clear();
            foreach (string reason in pending)
                if (authenticationFailedEvent != null) authenticationFailedEvent(reason);
        }
    }

    public static class PlayGameServices
    {
        public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
        {
            // Only logs the client id and ignores the three flags, which the plug-in applies when
            // it starts.
            Debug.Log("PlayGameServices.init(" + clientId + ")");
        }

        public static void authenticate()
        {
            Debug.Log("PlayGameServices.authenticate: no Play Games account on this device");
            GPGManager.PostAuthenticationFailed("not signed in: Play Game Services are not available");
        }

        /// <summary>
        /// Only logs; the plug-in opens the leaderboard screen.
        /// </summary>
        public static void showLeaderboard(string leaderboardId) { Debug.Log("PlayGameServices.showLeaderboard(" + leaderboardId + ")"); }

        /// <summary>
        /// Only logs; the plug-in opens the achievements screen.
        /// </summary>
        public static void showAchievements() { Debug.Log("PlayGameServices.showAchievements()"); }

        public static void submitScore(string leaderboardId, long score, string tag)
        {
            Debug.Log("PlayGameServices.submitScore(" + leaderboardId + ", " + score + ")");
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            Debug.Log("PlayGameServices.unlockAchievement(" + achievementId + ")");
        }
    }
}
