/*
 * Drives the racing game's options, trophies, hi-scores and audio through the pad, as a player
 * reaches them from the main menu. Saves are written into the runner's save folder after it starts
 * and clears the folder. This has to happen before ToMainMenu, where the profile reads them.
 * Results are read back from the save files, the static option getters and the private fields of
 * windows and the sound engine, reached by reflection through CRacingRunner.Field.
 */
using System.IO;
using System.Xml.Serialization;
using Framework;
using Framework.Audio;
using Framework.Gui;
using Games.Tests;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace RacingTests
{
    public class OptionsTests
    {
        /// <summary>
        /// Reads a child window's private background texture name, which shows which trophy picture
        /// it was given.
        /// </summary>
        static string Background(string window, string child)
        {
            return (string)CRacingRunner.Field(CWindowManager.GetChildWindow(window, child), "mBackgroundTextureName");
        }

        [Fact]
        public void OptionsAreSavedOrDiscardedAndShowTheControls()
        {
            // A fresh runner deletes earlier saves, so the empty preferences file written next is
            // the only one there.
            using var t = new CRacingRunner();
            // A preferences file that cannot be read gives the defaults.
            File.WriteAllText(Path.Combine(CRacingRunner.SaveFolder, "Preferences.sav"), "");
            t.ToMainMenu();
            // Three Downs from Play pass Hi-scores and Trophies to reach Options.
            t.Press(Buttons.DPadDown, 3);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("OptionsMenu"));

            t.Press(Buttons.DPadLeft);                          // sound 10 -> 9
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadRight);                         // music 7 -> 8, heard at once
            // The music volume applies to the player at once, before anything is saved.
            Assert.Equal(0.4f, CMusicPlayer.Global().GetVolume(), 3);
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadRight);                         // kilometres per hour
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadRight);                         // vibration off
            t.Press(Buttons.DPadDown);
            // This entry opens the controls screen; B returns to the options menu.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("ControlsWindow"));
            t.Press(Buttons.B);
            Assert.True(CRacingRunner.IsOpen("OptionsMenu"));

            // Done asks to save them; yes writes the profile's preferences.
            t.Press(Buttons.DPadDown);
            // Done opens the save dialog, and A answers yes.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("SavePreferencesDialog"));
            t.Press(Buttons.A);
            Assert.False(CRacingRunner.IsOpen("OptionsMenu"));
            // The written file holds each change: sound 9, music 8, speed format 1 (kilometres per
            // hour) and vibration off. The static getter reflects vibration too.
            CPlayerProfile.TPreferences saved = CRacingRunner.Load<CPlayerProfile.TPreferences>("Preferences.sav");
            Assert.Equal(9, saved.mSoundVolume);
            Assert.Equal(8, saved.mMusicVolume);
            Assert.Equal(1, saved.mSpeedFormat);
            Assert.False(saved.mVibration);
            Assert.False(COptionsMenu.GetVibrationEnabled());

            // A change that is cancelled can be discarded.
            t.Press(Buttons.A);
            // Focus is still on Options in the main menu, so A reopens it.
            Assert.True(t.WaitFor("OptionsMenu"));
            // Two Downs reach the speed entry; Right switches it to MPH, seen at once through the
            // static getter.
            t.Press(Buttons.DPadDown, 2);
            t.Press(Buttons.DPadRight);
            Assert.True(COptionsMenu.GetSpeedIsMPH());
            // B with an unsaved change asks to discard; A discards, and the speed goes back to
            // KPH.
            t.Press(Buttons.B);
            Assert.True(t.WaitFor("DiscardChangesDialog"));
            t.Press(Buttons.A);
            Assert.False(CRacingRunner.IsOpen("OptionsMenu"));
            Assert.False(COptionsMenu.GetSpeedIsMPH());
        }

        [Fact]
        public void TrophiesAndHiScoresShowTheProfile()
        {
            CPlayerProfile.TTrophies trophies = new CPlayerProfile.TTrophies();
            // Places 1, 3 and 5 should show gold, bronze and black cups respectively.
            trophies.mBeginnerChampPos = 1;
            trophies.mProRallyPos = 3;
            trophies.mAdvancedChampPos = 5;
            CPlayerProfile.TScores scores = new CPlayerProfile.TScores();
            scores.mAdvancedChampPoints = 12;
            scores.mProRallyPoints = 2;

            using var t = new CRacingRunner();
            // Written after the runner cleared the folder and before ToMainMenu loads the profile.
            CRacingRunner.Save("Trophies.sav", trophies);
            CRacingRunner.Save("Scores.sav", scores);
            t.ToMainMenu();

            // Two Downs from Play reach Trophies.
            t.Press(Buttons.DPadDown, 2);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("TrophiesWindow"));
            Assert.Equal("gui\\textures\\GoldTrophy", Background("TrophiesWindow", "BeginnerChampCup"));
            Assert.Equal("gui\\textures\\BronzeTrophy", Background("TrophiesWindow", "ProRallyCup"));
            Assert.Equal("gui\\textures\\BlackTrophy", Background("TrophiesWindow", "AdvancedChampCup"));
            t.Press(Buttons.B);

            // The loaded points make the score: 12 x 20 + 2 x 40.
            t.Press(Buttons.DPadUp);
            // Up from Trophies is Hi-scores.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("HiScoresWindow"));
            // 12 x 20 is 240 and 2 x 40 is 80, so the score is 320.
            Assert.Equal("320", ((CLabel)CWindowManager.GetChildWindow("HiScoresWindow", "YourScoreNumber")).GetText());
            // Only the first slot is filled, by the profile's own score, and the second is empty.
            Assert.Equal(" 1     Player1                   320", ((CLabel)CWindowManager.GetChildWindow("HiScoresWindow", "Slot1")).GetText());
            Assert.Equal("", ((CLabel)CWindowManager.GetChildWindow("HiScoresWindow", "Slot2")).GetText());
        }

        /// <summary>
        /// Reads the music player's private queue. Checking Count first keeps an empty queue from
        /// failing on index 0, and only the first item's song id is compared with EMusic.RACE.
        /// </summary>
        static bool RaceSongQueued()
        {
            var queue = (System.Collections.IList)CRacingRunner.Field(CRacingRunner.Field(CMusicPlayer.Global(), "mQueue"), "mItems");
            return queue.Count > 0 && (int)CRacingRunner.Field(queue[0], "mSongId") == (int)EMusic.RACE;
        }

        [Fact]
        public void MenuAndRaceHaveTheirMusicAndTheSoundsAreLoaded()
        {
            using var t = new CRacingRunner();
            // Each step stands for 300 ms of game time, so the menu song starts and fades within
            // few frames.
            t.FrameMilliseconds = 300;
            t.ToGameModeMenu();
            t.Step(5);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal("menu", MediaPlayer.Queue.ActiveSong.Name);

            // Every sound of sounds.xml is there; the sound option sets the effects' group.
            object samples = typeof(CEngine).GetField("mSamples", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // GetSample is not public, so it is called by reflection for each name in the list.
            var getSample = samples.GetType().GetMethod("GetSample", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (string sound in new[] { "menu_select", "menu_enter", "ready", "go", "engine", "shift", "skid", "crash_wall", "crash_car" })
                Assert.NotNull(getSample.Invoke(samples, new object[] { sound }));
            object go = getSample.Invoke(samples, new object[] { "go" });
            var volume = go.GetType().GetMethod("GetVolume", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The sample's volume follows the "FX" group volume.
            t.R.Do(g => CEngine.SetGroupVolume("FX", 0.3f));
            Assert.Equal(0.3f, (float)volume.Invoke(go, null), 3);

            // The race song follows the loading; the cars' engines run.
            t.Press(Buttons.A);
            // A on the game mode menu opens the race setup that StartRace starts from.
            Assert.True(t.WaitFor("RacePreviewMenu"));
            // (The placeholder songs are a second long and loop: the race song may wait in the queue
            // behind the faded menu song.)
            t.StartRace();
            // Passes if the race song is playing or waits first in the queue within 50 frames.
            Assert.True(t.StepUntil(() => MediaPlayer.Queue.ActiveSong.Name == "race" || RaceSongQueued(), 50));
            t.Press(Buttons.A);
            CCar car = CRacingRunner.Human(CRacingRunner.Race()).GetCar();
            // The engine sound is the gearbox's current source, taken from the human driver's car
            // in the open race.
            CSource engine = (CSource)CRacingRunner.Field(car.GetGearBox(), "mCurrentSound");
            Assert.True(engine.IsPlaying());
        }
    }
}
