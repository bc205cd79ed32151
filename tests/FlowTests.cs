/*
 * Follows the game across its screens and levels: from the menu to the world map, into levels,
 * through exits, bosses, the level summary, game over, pause, the retro level select and the
 * intro. Along the way it checks game and menu state, level names and ids, lives and the saved
 * PlayerPrefs values. PlayFromMap goes through the menu and the map's jump, while PlayLevel9
 * starts a level by name under id 1-9 directly. Level, State and Progress are read from the game
 * at each use, so they follow level changes.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class FlowTests : GameTest
    {
        static GianaLevel Level => TheGame.GetCurrentLevel();
        static Game.GameState State => TheGame.GetState();
        static GameProgress Progress => TheGame.GetGameProgress();
        /// <summary>
        /// GameObject.Find gives null for a missing name and the call on it then throws, so a test
        /// fails here rather than on a later assert.
        /// </summary>
        static Vector2 PositionOf(string name) => GameObject.Find(name).GetComponent<LevelObject>().GetPosition();

        // Enters the map and starts the level under the marker (1-1 on a fresh profile) with JUMP.
        void PlayFromMap()
        {
            Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200", "key Return", "wait 400");
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
        }

        // A level started as map level 1-9 by name and id, as the map's JUMP does.
        void PlayLevel9(string name = "grass09")
        {
            Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200");
            // Any level name can be started under id 1-9, so boss09 is reached without going
            // through its parent level.
            TheGame.StartLevel(name, "1-9");
            Wait(340);
            Assert.Equal(name, TheGame.GetCurrentLevelName());
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
        }

        // Runs left and jumps onto the dragon walking towards the hero's start.
        static void StompTheDragon() => Run("keydown LeftArrow", "keydown Return", "wait 30", "keyup Return", "wait 40", "keyup LeftArrow");

        [Fact]
        public void LosingTheLastLifeShowsGameOverAndJumpGoesToTheMap()
        {
            PlayFromMap();
            Progress.SetLives(0);
            // With no lives left, setting her at (200, 800) must end on the game-over screen
            // within 180 frames, where lives already read 5 again; the 5 is saved as NumLives once
            // the map is reached.
            Level.m_giana.SetPosition(new Vector2(200, 800));
            Wait(180);
            Assert.Equal(Game.GameState.GAME_STATE_GAME_OVER_SCREEN, State);
            Assert.True(Menu.m_gameover.activeSelf);
            Assert.Equal(5, Progress.GetLives());
            Run("key Return", "wait 200");
            Assert.Equal(Game.GameState.GAME_STATE_MAP, State);
            Assert.Equal(5, PlayerPrefs.GetInt("NumLives"));
        }

        [Fact]
        public void ExitToTheMapShowsTheSummaryThenContinuesToTheNextLevel()
        {
            PlayFromMap();
            Level.m_giana.SetPosition(((Exit)Object.FindObjectsOfType(typeof(Exit))[0]).GetPosition());
            Wait(60);
            Assert.Equal(Game.GameState.GAME_STATE_LEVEL_SUMMARY, State);
            Assert.Equal(MenuState.LEVEL_COMPLETE, Menu.CurrentState);
            // The score after 200 frames must be five times the time left read here, since nothing
            // else was collected: 120 gives 600.
            int timeLeft = (int)Progress.GetTimeLeft();
            Assert.True(timeLeft > 0);
            Wait(200);
            Assert.Equal(timeLeft * 5, Progress.GetScore());
            Assert.Equal(GameProgress.LevelStatus.LEVEL_COMPLETED, Progress.CheckLevelStatus("1-1"));

            Menu.ContinueToNextLevel();
            Wait(300);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            Assert.Equal("grass02", TheGame.GetCurrentLevelName());
            Assert.Equal("1-2", TheGame.GetCurrentLevelId());
            // Saved progress holds pairs of id and status; here 1-1 with 2 and 1-2 with 1.
            Assert.Contains("1-1,2,1-2,1,", PlayerPrefs.GetString("LevelProgress"));
        }

        [Fact]
        public void LocalExitTeleportsAndTheBossSubLevelFinishesItsParent()
        {
            PlayLevel9();
            Level.m_giana.SetPosition(PositionOf("local"));
            Wait(90);
            // The local exit moves her to checkpoint cp1 within the same level.
            Assert.Equal(PositionOf("cp1"), Level.m_giana.GetPosition());

            Level.m_giana.SetPosition(PositionOf("toboss"));
            Wait(131);
            Assert.Equal("boss09", TheGame.GetCurrentLevelName());
            // The boss level runs as a sub-level and keeps its parent's id 1-9, so finishing it
            // marks 1-9 and opens 2-1 in the saved progress.
            Assert.True(Level.IsSubLevel());
            Assert.Equal("1-9", TheGame.GetCurrentLevelId());
            StompTheDragon();
            Wait(100);
            Assert.Equal(Game.GameState.GAME_STATE_LEVEL_SUMMARY, State);
            Wait(150);
            // Closes the summary, which here leads to the map.
            Menu.AndroidFakeCloseCompleteAndGameOver();
            Wait(200);
            Assert.Equal(Game.GameState.GAME_STATE_MAP, State);
            Assert.Contains("1-9,3,", PlayerPrefs.GetString("LevelProgress"));
            Assert.Contains("2-1,1,", PlayerPrefs.GetString("LevelProgress"));
        }

        [Fact]
        public void TheDragonsSwoopComesDownToTheGroundAndHitsTheHero()
        {
            PlayLevel9("boss09");
            Dragon dragon = (Dragon)Object.FindObjectsOfType(typeof(Dragon))[0];
            // High over the right end, out of reach, until the dragon's flight opens with a swoop.
            for (int i = 0; i < 2000 && dragon.m_dragonState != Dragon.DragonState.DS_SWOOP_ATTACK; i++)
            {
                // She is held at (1250, 100) every frame, for up to 2000 frames, until the dragon
                // enters its swoop.
                Level.m_giana.SetPosition(new Vector2(1250, 100));
                Wait(1);
            }
            Assert.Equal(Dragon.DragonState.DS_SWOOP_ATTACK, dragon.m_dragonState);
            // She is put 180 units ahead of the dragon at y 1056: a left-facing dragon at x 600
            // puts her at 420.
            float ahead = dragon.GetDirection() == Character.CharacterDirection.DIR_LEFT ? -180 : 180;
            Level.m_giana.SetPosition(new Vector2(dragon.GetPosition().x + ahead, 1056));
            Wait(60);
            Assert.False(Level.m_giana.IsAlive());
        }

        [Fact]
        public void ElevatorLeadsToTheFinalBossWhoseDiamondExitEndsInTheMainMenu()
        {
            PlayLevel9();
            Run("keydown LeftArrow", "wait 40", "keyup LeftArrow", "wait 166");
            Assert.Equal("bossfinal", TheGame.GetCurrentLevelName());
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            StompTheDragon();
            Wait(20);
            // Stomping the final boss makes the diamond exit appear within 20 frames.
            Assert.NotNull(GameObject.Find("diamondexit"));
            Level.m_giana.SetPosition(PositionOf("diamondexit"));
            Wait(300);
            // Timing: no outro after 300 frames, the outro by 400, the credits 150 later, and the
            // main menu on the credits screen after 1850 more.
            Assert.False(Menu.Outro.activeSelf);
            Wait(100);
            Assert.True(Menu.Outro.activeSelf);
            Assert.Equal(GameProgress.LevelStatus.LEVEL_PERFECT, Progress.CheckLevelStatus("1-9"));
            Wait(150);
            Assert.True(Menu.m_creditsscreen.activeSelf);
            Wait(1850);
            Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
            Assert.Equal(UserInterface.eScreens.SCREEN_CREDITS, UserInterface.GetGui().GetCurrentScreenId());
            Run("touch 50 78", "wait 70");   // the credits screen's back button
            Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, UserInterface.GetGui().GetCurrentScreenId());
        }

        [Fact]
        public void PauseKeyPausesResumeKeepsTheLevelAndQuitReleasesIt()
        {
            PlayFromMap();
            Run("keydown RightArrow", "wait 20", "keyup RightArrow", "wait 60", "key Escape", "wait 60");
            Assert.Equal(Game.GameState.GAME_STATE_PAUSE_MENU, State);
            // Escape pauses; sending ChangeToPause again resumes, keeping the same level object
            // and hero position.
            Assert.Equal(MenuState.GAME_PAUSE, Menu.CurrentState);
            GianaLevel level = Level;
            Vector2 position = level.m_giana.GetPosition();
            Wait(60);
            Run("send Menu ChangeToPause", "wait 150");
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            Assert.Same(level, Level);
            Assert.Equal(position, Level.m_giana.GetPosition());
            Run("keydown RightArrow", "wait 20", "keyup RightArrow");
            Assert.True(Level.m_giana.GetPosition().x > position.x);

            // Leaving for the map releases the level; a level started again from the map is also
            // released when quitting to the main menu.
            Run("key Escape", "wait 60", "send Menu GoFromPauseToWorldmap", "wait 200");
            Assert.Equal(Game.GameState.GAME_STATE_MAP, State);
            Assert.Null(GameObject.Find("LevelProject"));
            Run("key Return", "wait 300", "key Escape", "wait 60", "send Menu GoFromPauseToMainMenu", "wait 100");
            Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
            Assert.Equal(MenuState.PLAY, Menu.CurrentState);
            Assert.Null(GameObject.Find("LevelProject"));
        }

        [Fact]
        public void RetroButtonsStartClassicLevelsAndTheirGameOverReturnsToTheRetroSelect()
        {
            Run("send Menu GoToPlay", "send Menu ChangeToRetro", "wait 40");
            Assert.Equal(MenuState.RETRO, Menu.CurrentState);
            // Button labels carry two spaces and a two-digit number; index 1 is level 01 and index
            // 32 is level 32.
            Assert.Equal("Level  01", Menu.m_retrobuttons[1].GetComponentInChildren<UILabel>().text);
            Assert.Equal("Level  32", Menu.m_retrobuttons[32].GetComponentInChildren<UILabel>().text);
            Menu.m_retrobuttons[1].SendMessage("OnClick");
            Wait(400);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            Assert.Equal("classicmode01", TheGame.GetCurrentLevelName());
            Assert.True(Level.IsClassicModeLevel());

            // With no lives, running left leads to game over within 210 frames, and Return goes
            // back to the retro select in the main menu, not to the map.
            Progress.SetLives(0);
            Run("keydown LeftArrow", "wait 60", "keyup LeftArrow", "wait 150");
            Assert.Equal(Game.GameState.GAME_STATE_GAME_OVER_SCREEN, State);
            Run("key Return", "wait 100");
            Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
            Assert.Equal(MenuState.RETRO, Menu.CurrentState);

            Menu.m_retrobuttons[32].SendMessage("OnClick");
            Wait(400);
            Assert.Equal("classicmode32", TheGame.GetCurrentLevelName());
            Level.m_giana.SetPosition(PositionOf("exit"));   // its exit leads to the classic boss
            Wait(70);
            Assert.Equal("classicmode_boss", TheGame.GetCurrentLevelName());
        }

        [Fact]
        public void IntroPlaysTheStartLevelWhoseExitLeadsToTheFirstLevel()
        {
            Run("send Menu GoToPlay", "send Menu StartIntro", "wait 60");
            // The intro shows first and, by frame 160, has handed over to the start level
            // giana_start.
            Assert.True(Menu.Intro.activeSelf);
            Wait(100);
            Assert.False(Menu.Intro.activeSelf);
            Assert.Equal("giana_start", TheGame.GetCurrentLevelName());
            Wait(100);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            // Running right for 80 frames reaches its exit, which opens 1-1, and FirstStart is
            // saved as 1.
            Run("keydown RightArrow", "wait 80", "keyup RightArrow", "wait 150");
            Assert.Equal("grass01", TheGame.GetCurrentLevelName());
            Assert.Equal("1-1", TheGame.GetCurrentLevelId());
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
            Assert.Equal(1, PlayerPrefs.GetInt("FirstStart"));
        }
    }
}
