/*
 * Drives the menu into the world map of each world and checks the map objects, the selected level
 * and the saved progress string. It then moves along unlocked paths with the arrow keys and leaves
 * the map with the fire key. EnterMap is the shared entry path: it sends the play and world
 * commands, waits, and requires the map state before any test reads map data.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class MapTests : GameTest
    {
        void EnterMap(string world)
        {
            Run("send Menu GoToPlay", "send Menu " + world, "wait 200");
            Assert.Equal(Game.GameState.GAME_STATE_MAP, TheGame.GetState());
        }

        [Fact]
        public void BothWorldsBuildTheirMapAndSaveTheProfile()
        {
            EnterMap("ChangeToNormal");
            Assert.NotNull(GameObject.Find("WorldMap"));
            Assert.Equal(9, Object.FindObjectsOfType(typeof(LevelGroup)).Length);
            Assert.Equal("1-1", WorldMap.ActualLevelId);
            Assert.Contains("1-1,1,", PlayerPrefs.GetString("LevelProgress"));

            Run("key JoystickButton15", "wait 120");
            Assert.Equal(MenuState.PLAY, Menu.CurrentState);
            EnterMap("ChangeToNewworld");
            Assert.True(TheGame.isOtherWorld);
            Assert.Equal("11-1", WorldMap.ActualLevelId);
        }

        [Fact]
        public void KeysFollowThePathsAndFireLeavesTheMap()
        {
            // Three levels are listed, so the cursor can walk from 1-1 up to 1-2 and right to 1-3;
            // the second right press finds no further path, and the id stays at 1-3.
            PlayerPrefs.SetString("LevelProgress", "1-1,2,1-2,2,1-3,1,");
            PlayerPrefs.SetString("gs_lastplayed", "1-1");
            StartAgain();
            EnterMap("ChangeToNormal");
            Run("key UpArrow", "wait 30");
            Assert.Equal("1-2", WorldMap.ActualLevelId);
            Run("key RightArrow", "wait 30");
            Assert.Equal("1-3", WorldMap.ActualLevelId);
            Run("key RightArrow", "wait 30");
            Assert.Equal("1-3", WorldMap.ActualLevelId);
            Assert.Equal("1-3", PlayerPrefs.GetString("gs_lastplayed"));

            Run("key LeftControl", "wait 120");
            Assert.Equal(MenuState.PLAY, Menu.CurrentState);
            Assert.Null(GameObject.Find("WorldMap"));
        }
    }
}
