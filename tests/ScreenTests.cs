/*
 * Opens the older UserInterface screens directly, checks that each builds its dialog and shows
 * language-file text, and presses their buttons through touches converted from top-based layout
 * points. Shown joins the text of every active string object. The class also runs the startup
 * splash through to the main menu and checks that a loading screen shown a second time is timed
 * from that second Show.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static UserInterface.eScreens;

namespace GameTests
{
    public class ScreenTests : GameTest
    {
        static UserInterface Gui => UserInterface.GetGui();
        static string Shown => string.Join(" ", Object.FindObjectsOfType(typeof(GlFontString)).Cast<GlFontString>()
            .Where(s => s.gameObject.activeInHierarchy).Select(s => s.m_text));

        static void Open(UserInterface.eScreens screen, string dialog)
        {
            Gui.SetScreen(screen);
            Wait(70);
            Assert.Equal(screen, Gui.GetCurrentScreenId());
            Assert.NotNull(GameObject.Find(dialog));
        }

        // A mouse click on a layout point (y from the top), then the button's 500 ms release delay.
        static void Tap(int x, int y)
        {
            // The layout y counts from the top, so it is flipped against a height of 768; Tap(50,
            // 690) touches at y 78.
            Run($"touch {x} {768 - y}");
            Wait(70);
        }

        [Fact]
        public void OldScreensOpenWithTheirDialogsAndTheirButtonsWork()
        {
            // The in-app screen expects an empty text, which StartsWith always accepts, so for
            // that screen only the dialog and the back button are really checked.
            foreach (var (screen, dialog, text) in new[] { (SCREEN_HELP, "HelpDialog", "Walk with left"), (SCREEN_CREDITS, "CreditsDialog", "This port runs"), (SCREEN_INAPP, "InappDialog", "") })
            {
                Open(screen, dialog);
                Assert.StartsWith(text, Shown);   // the language file's text, not the raw id
                Tap(50, 690);   // back
                Assert.Equal(SCREEN_MAINMENU, Gui.GetCurrentScreenId());
            }

            TheGame.GetGameProgress().SetScore(500);
            TheGame.SaveProfileData();
            Open(SCREEN_PROFILE, "ProfileDialog");
            Assert.Equal("500", GameObject.Find("ProfileDialog_score").GetComponentInChildren<GlFontString>().m_text);
            // After the delete, the pref reads 0 rather than the -1 fallback, which shows the
            // reset profile was written out.
            Tap(470, 510);      // delete: the profile is reset and saved, the screen opens again
            Assert.Equal(0, PlayerPrefs.GetInt("Score", -1));
            Assert.Equal(SCREEN_PROFILE, Gui.GetCurrentScreenId());
            Assert.Equal("0", GameObject.Find("ProfileDialog_score").GetComponentInChildren<GlFontString>().m_text);

            TheGame.SetState(Game.GameState.GAME_STATE_LOADING_SEQUENCE);
            Wait(35);
            Assert.Equal(SCREEN_STARTUP, Gui.GetCurrentScreenId());
            Assert.NotNull(GameObject.Find("SplashScreenDialog"));
            Wait(260);          // the logo fades in, stays 2 s, fades out
            Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, TheGame.GetState());
            Assert.Equal(SCREEN_MAINMENU, Gui.GetCurrentScreenId());
        }

        [Fact]
        public void ALoadingScreenShownAgainKeepsItsOwnTimer()
        {
            LoadingScreen.Show();
            Wait(90);
            LoadingScreen.Show();
            Wait(40);                              // past the first showing's 2 s
            Assert.True(MenuManager.LoadingScreenShown);
            // The screen must still be animating once the first showing's time has passed, and it
            // finishes only after the further wait.
            Assert.False(LoadingScreen.AnimationComplete);
            Wait(30);
            Assert.True(LoadingScreen.AnimationComplete);
        }
    }
}
