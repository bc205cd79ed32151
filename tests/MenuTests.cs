/*
 * Checks the main menu right after startup, including the profile written on first run, then the
 * move to the play screen and back, and the escape path from the quit popup to a quit request on
 * the engine.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void StartReachesTheMainMenuAndWritesTheProfile()
        {
            Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, TheGame.GetState());
            Assert.Equal(MenuState.MAIN, Menu.CurrentState);
            Assert.False(MenuManager.LoadingScreenShown);
            Assert.Equal(1, PlayerPrefs.GetInt("Init", 0));
            Assert.Contains("LevelProgress", SavedFile);
        }

        [Fact]
        public void PlayScreenAndBack()
        {
            Run("send Menu GoToPlay");
            Assert.Equal(MenuState.PLAY, Menu.CurrentState);
            Assert.True(Menu.m_playscreen.activeSelf);
            Run("send Menu ChangeToMain");
            Assert.Equal(MenuState.MAIN, Menu.CurrentState);
        }

        [Fact]
        public void EscapeOpensTheQuitPopupWhoseButtonEndsTheProgram()
        {
            Run("key Escape");
            Assert.True(Menu.m_quitpopup.activeSelf);
            Assert.Equal(MenuState.QUIT, Menu.CurrentState);
            // The first popup button is clicked through its OnClick message directly rather than
            // through key input.
            Menu.m_quitpopupbuttons[0].SendMessage("OnClick");
            Assert.True(Engine.QuitRequested);
        }
    }
}
