/*
 * Checks audio and level dressing: menu music and the jump sound are found as playing AudioSource
 * objects by name, a tile's mesh UVs change over time, the horizon and a foreground leaf move
 * while the hero runs right, and leaving through pause to the world map removes them. Play starts
 * a level and requires play state after 180 frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class DressingTests : GameTest
    {
        static bool Playing(string sourceName) =>
            Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Any(s => s.name == sourceName && s.isPlaying);

        void Play(string level, string id)
        {
            TheGame.StartLevel(level, id, 0, false);
            Wait(180);
            Assert.Equal(Game.GameState.GAME_STATE_PLAY, TheGame.GetState());
        }

        [Fact]
        public void MenuPlaysItsTrackAndAJumpPlaysItsSound()
        {
            Assert.Equal("music_menu", Managers.AudioPlayer.GetStreamedName());
            Assert.True(Playing("Track: music_menu"));
            Play("grass01", "1-1");
            // Before the Return key the jump sound's source must not be playing, so the later true
            // comes from the jump itself.
            Assert.False(Playing("Audio: giana_jump"));
            Run("keydown Return");
            Assert.True(Playing("Audio: giana_jump"));
        }

        [Fact]
        public void AnimatedTileChangesAndTheHorizonFollowsTheCamera()
        {
            Play("grass_dressing", "1-3");
            var horizon = GameObject.Find("hills(Clone)").GetComponent<HorizonManager>();
            var tiles = GameObject.Find("BG_Ebene").transform.GetChild(0).GetComponent<MeshFilter>();
            Vector2 frame = tiles.mesh.uv[0];
            Wait(13);
            Assert.NotEqual(frame, tiles.mesh.uv[0]);

            Transform leaf = GameObject.Find("ForegroundLayer").transform.GetChild(0);
            Vector3 leafAt = leaf.localPosition;
            Run("keydown RightArrow");
            Wait(120);
            Assert.True(horizon.m_oOffset.x > 0);
            // Layer 0 sits at half the horizon offset, compared to 4 decimals: an offset x of 40
            // puts it at 20.
            Assert.Equal(horizon.m_oOffset.x * 0.5f, horizon.m_aLayers[0].transform.localPosition.x, 4);
            Assert.NotEqual(leafAt, leaf.localPosition);

            Run("keyup RightArrow", "send Menu ChangeToPause", "wait 60", "send Menu GoFromPauseToWorldmap", "wait 60");
            Assert.Null(GameObject.Find("hills(Clone)"));
            Assert.Null(GameObject.Find("ForegroundLayer"));
        }
    }
}
