/*
 * Plays whole seasons through the pad and checks the standings windows, the save dialogs, and the
 * files they write to the save folder. The championship test spans two runners: the second is
 * built with keepSaves, so it finds the first runner's progress and continues from it. The other
 * tests check that the season-end window closes without a save dialog when saving is off, and that
 * rally standings are ordered by time and that declining the save writes no rally file.
 * RaceToStandings is the common path from the race setup to the standings window.
 */
using System.IO;
using System.Xml.Serialization;
using Framework;
using Framework.Gui;
using Games.Tests;
using Highscores;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RacingTests
{
    public class SeasonTests
    {
        /// <summary>From the setup: the race, with the intro skipped, to the standings.</summary>
        static void RaceToStandings(CRacingRunner t, string standings)
        {
            t.StartRace();
            // The first A skips the intro; up to 1500 frames are allowed for the race to finish,
            // and the second A moves from the results to the standings.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RaceResultsWindow", 1500));
            t.Press(Buttons.A);
            Assert.True(t.WaitFor(standings));
        }

        [Fact]
        public void ChampionshipScoresPointsSavesProgressAndEndsWithTheTrophies()
        {
            using (var t = new CRacingRunner(trial: false))
            {
                t.FrameMilliseconds = 400;
                t.ToGameModeMenu();
                // Entry 3 of the mode menu is the championship.
                t.Press(Buttons.DPadDown, 3);
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("RacePreviewMenu"));
                Assert.Equal(CRace.EType.CHAMPIONSHIP, CRaceWindow.GetRaceParams(false).mType);
                // The track is fixed by the season, so the track picker cannot take focus.
                Assert.False(CWindowManager.GetChildWindow("RacePreviewMenu", "ChangeTrack").CanGetFocus());

                // The first event: the points of the race, standings by points.
                RaceToStandings(t, "ChampionshipResultsWindow");
                // The season has two events.
                Assert.Equal("RACE 1/2", CRacingRunner.Label("ChampionshipResultsWindow", "RaceNumber"));
                // The winner has 10 points and the player, who did not drive, finishes last with
                // 5.
                Assert.EndsWith(" 10", CRacingRunner.Label("ChampionshipResultsWindow", "Slot01"));
                Assert.StartsWith("4   Player1", CRacingRunner.Label("ChampionshipResultsWindow", "Slot04"));
                Assert.EndsWith("  5", CRacingRunner.Label("ChampionshipResultsWindow", "Slot04"));

                // Saved: the progress, the score (5 beginner points, 10 each) and the hi-score.
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("SaveProgressDialog"));
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("HiScoresWindow"));
                CChampionship.TSaveGameData saved = CRacingRunner.Load<CChampionship.TSaveGameData>("CampionshipCat0.sav");
                Assert.Equal(1, saved.mEventsCompleted);
                Assert.Equal(4, saved.mDrivers.Length);
                // The profile stores the raw 5 points, while the hi-score table shows them
                // weighted by 10, as 50.
                Assert.Equal(5, CRacingRunner.Load<CPlayerProfile.TScores>("Scores.sav").mBeginnerChampPoints);
                Assert.StartsWith(" 1     Player1", CRacingRunner.Label("HiScoresWindow", "Slot1"));
                Assert.EndsWith("50", CRacingRunner.Label("HiScoresWindow", "Slot1"));

                // The second event is set up; B leaves the season.
                t.Press(Buttons.B);
                Assert.True(CRacingRunner.IsOpen("RacePreviewMenu"));
                // The second event's track is checked by two characters of its preview image name.
                Assert.Equal("12", CRaceWindow.GetRaceParams(false).mTrackData.mPreviewImage.Substring(7, 2));
                t.Press(Buttons.B);
                // Leaving the season asks first, and A confirms.
                Assert.True(t.WaitFor("QuitChampionshipDialog"));
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("GameModeMenu"));
            }

            // Started again: the saved season is offered and goes on at the second event.
            using (var t = new CRacingRunner(keepSaves: true, trial: false))
            {
                t.FrameMilliseconds = 400;
                t.ToGameModeMenu();
                t.Press(Buttons.DPadDown, 3);
                t.Press(Buttons.A);
                // The offer appears because a save with one completed event exists for category 0.
                Assert.True(t.WaitFor("ContinueSavedGameDialog"));
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("ChampionshipResultsWindow"));
                Assert.EndsWith("  5", CRacingRunner.Label("ChampionshipResultsWindow", "Slot04"));
                t.Press(Buttons.A);
                Assert.True(CRacingRunner.IsOpen("RacePreviewMenu"));

                RaceToStandings(t, "ChampionshipResultsWindow");
                // Two fifth places give the player 5 + 5 = 10 points.
                Assert.EndsWith(" 10", CRacingRunner.Label("ChampionshipResultsWindow", "Slot04"));

                // Over: fourth is no trophy; the position is kept and the trophies saved.
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("ChampionshipOverWindow"));
                // Fourth place earns no trophy, so NoTrophy is shown and GotTrophy is hidden.
                Assert.False(CWindowManager.GetChildWindow("ChampionshipOverWindow", "NoTrophy").IsHidden());
                Assert.True(CWindowManager.GetChildWindow("ChampionshipOverWindow", "GotTrophy").IsHidden());
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("SaveTrophiesDialog"));
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("GameModeMenu"));
                // Once saving is done, the hi-score and trophy windows are open over the mode
                // menu.
                Assert.True(CRacingRunner.IsOpen("HiScoresWindow"));
                Assert.True(CRacingRunner.IsOpen("TrophiesWindow"));
                // The fourth place is stored even though it earned no trophy.
                Assert.Equal(4, CRacingRunner.Load<CPlayerProfile.TTrophies>("Trophies.sav").mBeginnerChampPos);
                Assert.Equal(10, CRacingRunner.Load<CPlayerProfile.TScores>("Scores.sav").mBeginnerChampPoints);
            }
        }

        [Fact]
        public void WithSavingOffAClosesTheSeasonsEndWindow()
        {
            using var t = new CRacingRunner(trial: false);
            t.ToGameModeMenu();
            t.R.Do(g =>
            {
                // Saving is turned off before the window opens, so A closes the window without
                // asking to save.
                CProfileManager.Global().GetProfile().EnableSaving(false);
                CWindowManager.OpenWindow("ChampionshipOverWindow");
            });
            Assert.True(t.WaitFor("ChampionshipOverWindow"));
            t.Press(Buttons.A);
            Assert.True(t.StepUntil(() => !CRacingRunner.IsOpen("ChampionshipOverWindow")));
            Assert.False(CRacingRunner.IsOpen("SaveTrophiesDialog"));
        }

        [Fact]
        public void RallyStandingsGoByTotalTime()
        {
            using var t = new CRacingRunner(trial: false);
            t.FrameMilliseconds = 400;
            t.ToGameModeMenu();
            // Entry 4 is the rally, which runs its track in reverse.
            t.Press(Buttons.DPadDown, 4);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));
            CRace.TParams race = CRaceWindow.GetRaceParams(false);
            Assert.Equal(CRace.EType.RALLY, race.mType);
            Assert.True(race.mReverseTrack);

            RaceToStandings(t, "RallyResultsWindow");
            Assert.Equal("RACE 1/2", CRacingRunner.Label("RallyResultsWindow", "RaceNumber"));
            // The leader's time, then the gaps behind it; the player, who did not drive, is last.
            Assert.Matches(@"^1   \w+ +  00\d:\d\d\.\d\d\d$", CRacingRunner.Label("RallyResultsWindow", "Slot01"));
            Assert.Matches(@"^2   \w+ +\+00\d:\d\d\.\d\d\d$", CRacingRunner.Label("RallyResultsWindow", "Slot02"));
            Assert.StartsWith("4   Player1", CRacingRunner.Label("RallyResultsWindow", "Slot04"));

            t.Press(Buttons.A);
            Assert.True(t.WaitFor("SaveProgressDialog"));
            // B declines the save: the hi-scores still open, but no rally save file is written.
            t.Press(Buttons.B);
            Assert.True(t.WaitFor("HiScoresWindow"));
            Assert.False(File.Exists(Path.Combine(CRacingRunner.SaveFolder, "RallyCat0.sav")));
        }
    }
}
