/*
 * Plays level 1-1 from the map and checks walking, jumping, walls, diamonds, the extra life, punk
 * and shots, the checkpoint, a warp block and the level timer. StartFirstLevel goes through the
 * menu and map into play; WalkRightTo holds the right key until a given x or 900 frames; Jump
 * holds Return for a number of frames. Hero is a position copy read anew at each use.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests
{
    // Level 1-1 (grass01): diamonds at x 256-480, an item block with a diamond at 576-672, walls at
    // 832 and 1344, the ball's item block at 1056-1152, a saving checkpoint at 1632, then a pit.
    public class LevelTests : GameTest
    {
        static GianaLevel Level => Game.GetGame().GetCurrentLevel();
        static Vector2 Hero => Level.m_giana.GetPosition();
        static GameProgress Progress => Game.GetGame().GetGameProgress();

        static void StartFirstLevel()
        {
            Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200", "key Return", "wait 400");
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, Game.GetGame().GetState());
        }

        static void WalkRightTo(float x)
        {
            Run("keydown RightArrow");
            // No assert here: if x is never reached the key is still released and the caller's
            // asserts fail.
            for (int i = 0; i < 900 && Hero.x < x; i++) Wait(1);
            Run("keyup RightArrow");
        }

        static void Jump(int frames = 25) { Run("keydown Return"); Wait(frames); Run("keyup Return"); }

        [Fact]
        public void StartingALevelShowsItsStartScreenThenPlays()
        {
            // Only 160 frames are waited, so the start screen with its level id and five lives is
            // still shown.
            Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200", "key Return", "wait 160");
            Assert.Equal(Game.GameState.GAME_STATE_LEVEL_START, TheGame.GetState());
            Assert.Equal("Level 1-1", Menu.m_levelstart_levelid.text);
            Assert.Equal("x 5", Menu.m_levelstart_lifecount.text);
            Wait(200);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, TheGame.GetState());
            Assert.NotNull(GameObject.Find("LevelProject"));
            Assert.Equal("grass01", PlayerPrefs.GetString("CurrentLevel"));
        }

        [Fact]
        public void HeroWalksOnTheGroundJumpsAndIsStoppedByAWall()
        {
            StartFirstLevel();
            Run("keydown RightArrow", "wait 30");
            Assert.True(Hero.x > 150);
            // She stands at y 672 and smaller y is higher, so after 8 frames of jump y is under
            // 660.
            Assert.Equal(672, Hero.y);
            Run("keydown Return", "wait 8");
            Assert.True(Hero.y < 660);
            Run("keyup Return", "wait 60");
            Assert.Equal(672, Hero.y);
            Wait(150);
            float stopped = Hero.x;
            Wait(30);
            Assert.Equal(stopped, Hero.x);
            // Still at the same x over 30 frames and short of 832, so the wall stopped her.
            Assert.True(stopped < 832);
        }

        [Fact]
        public void DiamondsRaiseTheCountersAndTheItemBlockPopsItsDiamond()
        {
            StartFirstLevel();
            WalkRightTo(560);
            Assert.Equal(3u, Progress.GetBlueDiamondsCount());
            // Three diamonds at 50 points each make 150; the block's diamond adds one more diamond
            // and 50 points.
            Assert.Equal(150, Progress.GetScore());
            Jump();
            Wait(60);
            Assert.Equal(4u, Progress.GetBlueDiamondsCount());
            Assert.Equal(200, Progress.GetScore());
        }

        [Fact]
        public void TheHundredthBlueDiamondGivesALife()
        {
            StartFirstLevel();
            Progress.SetBlueDiamondsCount(99);
            WalkRightTo(300);
            // From 99, the first diamond makes 100, which turns into a life: lives go from 5 to 6
            // and the count goes back to 0.
            Assert.Equal(6, Progress.GetLives());
            Assert.Equal(0u, Progress.GetBlueDiamondsCount());
        }

        [Fact]
        public void TheBallMakesHerPunkAndFireShoots()
        {
            StartFirstLevel();
            WalkRightTo(790);
            Run("keydown RightArrow");
            // Holding right while jumping for 30 frames clears the wall at 832; the block at
            // 1056-1152 is then hit by the jump at 1080.
            Jump(30);
            WalkRightTo(1080);
            Jump();
            for (int i = 0; i < 300 && !Progress.IsPunk(); i++) Wait(1);
            Assert.True(Progress.IsPunk());
            Wait(60);
            Run("key LeftControl");
            Assert.NotEmpty(Object.FindObjectsOfType(typeof(GianaShot)));
        }

        [Fact]
        public void TheCheckpointSavesAndADeathRestartsThereWithOneLifeFewer()
        {
            StartFirstLevel();
            WalkRightTo(790);
            Run("keydown RightArrow");
            Jump(30);
            WalkRightTo(1300);
            Run("keydown RightArrow");
            Jump(30);
            WalkRightTo(1640);
            // Passing the checkpoint at 1632 saves entry 2; after falling into the pit she
            // restarts at (1632, 672) with 4 lives.
            Assert.Equal(2, PlayerPrefs.GetInt("RespawnEntryId"));
            WalkRightTo(1800);
            Wait(600);
            Assert.Equal(4, Progress.GetLives());
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, TheGame.GetState());
            Assert.Equal(new Vector2(1632, 672), Hero);
        }

        [Fact]
        public void TheWarpBlockIn4_3LeadsToTheSecretLevel10_1OnTheMap()
        {
            PlayerPrefs.SetString("LevelProgress", "1-1,2,4-3,1,");
            PlayerPrefs.SetString("gs_lastplayed", "4-3");
            StartAgain();
            StartFirstLevel();   // the map's marker is on 4-3 (grass02, its warp block at 2240-2336)
            Assert.Equal("4-3", TheGame.GetCurrentLevelId());
            // 2288 is the middle of the warp block at 2240-2336, so jumping there hits it.
            Level.m_giana.SetPosition(new Vector2(2288, 672));
            Jump();
            Wait(300);
            Assert.Equal(Game.GameState.GAME_STATE_MAP, TheGame.GetState());
            Assert.Equal(("10-1", "intro_day"), (WorldMap.ActualLevelId, WorldMap.ActualLevelName));
        }

        [Fact]
        public void RunningOutOfTimeRestartsTheLevel()
        {
            StartFirstLevel();
            // The private timer is set by reflection; a rename makes GetField return null and
            // SetValue then throws.
            typeof(GianaLevel).GetField("m_levelTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Level, 300000L);
            Wait(600);
            Assert.Equal(4, Progress.GetLives());
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, TheGame.GetState());
        }
    }
}
