/*
 * Exercises how the player's state survives restarts: lives, score, diamonds, unlocked levels,
 * checkpoints, volumes, touch layout, control mode, remapped keys and the language taken from the
 * environment. Most tests enter level 1-1 through PlayGrass01, change state, save or quit, call
 * StartAgain and read the same values back. Each check therefore depends on the save path running
 * before the restart.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class ProgressTests : GameTest
    {
        /// <summary>
        /// Goes from the play menu to the normal world map and presses Return, with waits long
        /// enough for the map to build and the first level to load.
        /// </summary>
        void PlayGrass01() => Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200", "key Return", "wait 400");

        [Fact]
        public void ProgressComesBackAfterARestart()
        {
            PlayGrass01();
            var p = TheGame.GetGameProgress();
            p.SetLives(3); p.SetScore(1234); p.SetBlueDiamondsCount(42); p.SetPunk(true);
            p.UnlockSuccessiveLevel("1-1");      // as finishing 1-1 does: 1-2 unlocked and last played
            TheGame.SetLevelEntryId(2);           // what a checkpoint does before it saves
            // Saving after the checkpoint id is set is what puts entry id 2 into the profile that
            // the restart reads back.
            TheGame.SaveProfileData();
            StartAgain();
            p = TheGame.GetGameProgress();
            Assert.Equal((3, 1234, 42u, true), (p.GetLives(), p.GetScore(), p.GetBlueDiamondsCount(), p.IsPunk()));
            Assert.Equal(GameProgress.LevelStatus.LEVEL_UNLOCKED, p.CheckLevelStatus("1-2"));
            Assert.Equal(("grass01", "1-1", 2, true), (p.GetCurrentLevelName(), p.GetCurrentLevelId(), p.GetRespawnEntryId(), p.IsCheckpointActivated(2)));
            Run("send Menu GoToPlay", "send Menu ChangeToNormal", "wait 200");
            Assert.Equal("1-2", WorldMap.ActualLevelId);
        }

        [Fact]
        public void LeavingTheProgramSavesTheProgress()
        {
            PlayGrass01();
            TheGame.GetGameProgress().SetScore(1234);   // not saved while the level runs
            // The score changes with no explicit save, so it can only come back after the restart
            // if quitting writes the profile.
            Run("quit");
            StartAgain();
            Assert.Equal(1234, TheGame.GetGameProgress().GetScore());
        }

        [Fact]
        public void SystemLanguagePicksTheTextsThatATutorialSignShows()
        {
            string system = Environment.GetEnvironmentVariable("LANGUAGE");
            Environment.SetEnvironmentVariable("LANGUAGE", "fr");
            // The restore sits in finally so that a failing restart does not leave LANGUAGE set
            // for later tests; the game must read the variable during StartAgain, which the next
            // assertion checks.
            try { StartAgain(); } finally { Environment.SetEnvironmentVariable("LANGUAGE", system); }
            Assert.Equal("fr", Localization.instance.currentLanguage);
            PlayGrass01();
            Run("keydown RightArrow", "wait 25", "keyup RightArrow", "wait 30");   // to the sign at x 300
            var balloon = (TutorialSignBalloon)UnityEngine.Object.FindObjectsOfType(typeof(TutorialSignBalloon))[0];
            // Only strings parented to the balloon are gathered; more than one line shows that the
            // sign text was split over lines, and joining them with spaces rebuilds the full
            // sentence.
            var lines = UnityEngine.Object.FindObjectsOfType(typeof(GlFontString)).Cast<GlFontString>()
                .Where(s => s.transform.parent == balloon.transform).Select(s => s.m_text).ToList();
            Assert.True(lines.Count > 1);
            Assert.Equal("Astuce 4 : lis le panneau et continue.", string.Join(" ", lines));   // sign 5 shows text 4, GS_48
        }

        [Fact]
        public void OptionsChangeSaveAndApplyTheVolumes()
        {
            // With a pad name present, the arrow keys drive the focused option button; after two
            // left presses on music, the saved pref, the playing track and the drag bar must all
            // read 0.8.
            Input.SetJoystickNames(new[] { "Gamepad" });   // the menu's pad navigation needs a pad
            var track = Managers.Audio.PlayTrack(new AudioClip { name = "music_menu" }, 1f, true);
            Run("send Menu ChangeToOptions", "send Menu MouseEnteredMenuElement m_Music_VolumeOptionButton", "key LeftArrow", "key LeftArrow");
            foreach (float v in new[] { PlayerPrefs.GetFloat("MusicVolume"), track.volume, Managers.AudioPlayer.Music_VolumeDragButton.scrollValue })
                Assert.Equal(0.8f, v, 3);
            Run("send Menu MouseEnteredMenuElement m_SFX_VolumeOptionButton", "key RightArrow", "key LeftArrow");
            Assert.Equal(0.9f, PlayerPrefs.GetFloat("SFXVolume"), 3);
            Managers.AudioPlayer.SFX_VolumeDragButton.scrollValue = 0.25f;   // the effects bar dragged
            // Assigning scrollValue alone must update both the saved pref and the player's effects
            // volume.
            Assert.Equal((0.25f, 0.25f), (PlayerPrefs.GetFloat("SFXVolume"), Managers.AudioPlayer.SFXVolume));
            Run("send Menu ChangeToCredits");
            Assert.Equal(MenuState.OPTIONS_CREDIT, Menu.CurrentState);
            Run("key Escape");                    // the credits' back button
            Assert.Equal(MenuState.OPTIONS, Menu.CurrentState);
            Run("quit");                          // leaving pauses, which mutes
            StartAgain();
            // After the restart the volumes come from the prefs and are the chosen values, not the
            // muted ones from quitting.
            Assert.Equal(0.8f, Managers.AudioPlayer.MusicVolume, 3);
            Assert.Equal(0.25f, Managers.AudioPlayer.SFXVolume);
            Run("send Menu ChangeToNormal", "wait 10");   // a screen's fade-out lowers the chosen volume over 500 ms
            var playing = UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().First(a => a.name == "Track: music_menu");
            // The wide range allows for frame timing while still showing the volume sits below the
            // chosen 0.8 and above silence.
            Assert.InRange(playing.volume, 0.3f, 0.6f);
        }

        [Fact]
        public void TouchLayoutControlModeAndRemappedKeysAreSaved()
        {
            Controls.m_instance.m_jumpsprite[0].transform.localPosition = new Vector3(300, 0, -4);   // the jump button dragged
            Run("send Menu ChangeToTap", "send Controls Save");
            // Tap mode stores 0 for classiccontrols, and the dragged jump button is written under
            // ctrl_JUMP as a formatted pair.
            Assert.Contains("ctrl_JUMP\t(0.750000, 0.500000)", SavedFile);
            Assert.Equal(0, PlayerPrefs.GetInt("classiccontrols"));
            Run("send Controls ResetControls");
            Assert.Equal(369.96f, Controls.m_instance.m_jumpsprite[0].transform.localPosition.x, 2);

            Run("send JumpKeyButton OnClick", "key Space", "wait 2");
            Assert.Equal((KeyCode.Space, MenuState.MAIN), (ControlsLayout.GetKey(DPadKey.KEY_JUMP), Menu.CurrentState));
            Run("send ControlsLayout Save");
            // KeyCode.Space has the value 32, and the layout save writes that value to the pref.
            Assert.Equal(32, PlayerPrefs.GetInt("KEY_JUMP"));
            float jumpAt = Controls.m_instance.m_jumpsprite[0].transform.localPosition.x;
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a decimal comma
            // Restarting under a culture with a decimal comma checks that the saved position is
            // read back the same; finally restores the culture even if the restart throws.
            try { StartAgain(); } finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Equal(jumpAt, Controls.m_instance.m_jumpsprite[0].transform.localPosition.x, 2);
            Assert.Equal(KeyCode.Space, TheGame.GetCurrentProfile().GetControllerButtons()[DPadKey.KEY_JUMP]);
            PlayGrass01();
            float y = TheGame.GetCurrentLevel().m_giana.GetPosition().y;
            Run("keydown Space", "wait 10", "keyup Space");
            // The test expects a jump to lower y by more than 10 units within ten frames of
            // holding the key.
            Assert.True(TheGame.GetCurrentLevel().m_giana.GetPosition().y < y - 10);   // the new key jumps
            Run("send ControlsLayout Reset");
            Assert.Equal(KeyCode.JoystickButton14, ControlsLayout.GetKey(DPadKey.KEY_JUMP));
        }

        [Fact]
        public void PickingTheKeyOfAnotherButtonSwapsTheTwo()
        {
            // JoystickButton15 is taken from fire, so giving it to jump moves jump's old
            // JoystickButton14 over to fire instead of leaving two buttons with one key.
            Run("send JumpKeyButton OnClick", "key JoystickButton15", "wait 2");
            Assert.Equal((KeyCode.JoystickButton15, KeyCode.JoystickButton14), (ControlsLayout.GetKey(DPadKey.KEY_JUMP), ControlsLayout.GetKey(DPadKey.KEY_FIRE)));
        }
    }
}
