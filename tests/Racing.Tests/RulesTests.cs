/*
 * Checks the profile's bookkeeping rules by running code inside the game through R.Do rather than
 * by pressing buttons. Trophy positions keep the best result, scores are weighted by category and
 * posted to the hi-score table, and a saved championship either resumes or starts over. The second
 * runner in the first test is built with keepSaves, so it reads the table the first runner left on
 * disk.
 */
using Framework;
using Games.Tests;
using Highscores;
using Xunit;

namespace RacingTests
{
    public class RulesTests
    {
        [Fact]
        public void ProfileKeepsTheBestTrophiesAndWeightsTheScoresOfTheHiScoreTable()
        {
            // This buffer has 50 slots; GetHighscores fills it and returns how many entries it
            // wrote.
            Highscore[] table = new Highscore[50];
            using (var t = new CRacingRunner())
            {
                t.ToMainMenu();
                t.R.Do(g =>
                {
                    CPlayerProfile profile = CProfileManager.Global().GetProfile();
                    // Lower is better, and 0 is no result yet.
                    profile.UpdateChampionshipTrophies(0, 3);
                    // A fifth place is worse than the third already stored, so it is ignored.
                    profile.UpdateChampionshipTrophies(0, 5);
                    Assert.Equal(3, profile.GetTrophies().mBeginnerChampPos);
                    profile.UpdateChampionshipTrophies(0, 1);
                    // In both calls the first argument is the category: 0 is read back as beginner
                    // and 2 as pro.
                    profile.UpdateRallyTrophies(2, 2);
                    Assert.Equal(1, profile.GetTrophies().mBeginnerChampPos);
                    Assert.Equal(2, profile.GetTrophies().mProRallyPos);
                    // The advanced rally was never updated, so it stays 0.
                    Assert.Equal(0, profile.GetTrophies().mAdvancedRallyPos);

                    // Points are kept per season (not added), then weighted 10, 20 and 40 by category.
                    profile.UpdateChampionshipScores(1, 4);
                    // The 7 replaces the 4 for the category 1 season instead of adding to it.
                    profile.UpdateChampionshipScores(1, 7);
                    profile.UpdateRallyScores(2, 3);
                    // The 7 points of category 1 are weighted by 20, giving 140, and the 3 points
                    // of category 2 are weighted by 40, giving 120, for 260 in all.
                    Assert.Equal(7 * 20 + 3 * 40, profile.GetCurrentScore());
                    // The same score again is not entered twice.
                    profile.UpdateRallyScores(2, 3);
                });

                // The start posted 0; then 80, 140 and 260: best first.
                Assert.Equal(4, HighscoreComponent.Global.GetHighscores(table));
                // Each change of score posts an entry: 4 × 20 gives 80, then 140, then 260. The
                // repeated rally score adds nothing, so the count is 4.
                Assert.Equal(new long[] { 260, 140, 80, 0 }, new[] { table[0].Score, table[1].Score, table[2].Score, table[3].Score });
                Assert.True(table[0].IsLocal);
                Assert.Equal("Player1", table[0].Gamer);
            }

            // The table is kept on the profile's device for the next start.
            using (var t = new CRacingRunner(keepSaves: true))
            {
                t.ToMainMenu();
                Assert.Equal(4, HighscoreComponent.Global.GetHighscores(table));
                Assert.Equal(260, table[0].Score);
            }
        }

        [Fact]
        public void SavedSeasonGoesOnWhileEventsRemainAndStartsAnewAfterTheLast()
        {
            // The seasons are locked in the trial, so this test runs the full game.
            using var t = new CRacingRunner(trial: false);
            t.ToMainMenu();
            t.R.Do(g =>
            {
                CChampionship champ = CChampionship.Create(CChampionship.EMode.POINTS, 1);
                // The player first, then the advanced drivers.
                Assert.Equal(4, champ.GetNumDrivers());
                Assert.True(champ.IsDriverHuman(0));
                // With false, index 0 reads DIEGO even though that slot is the human's.
                Assert.Equal("DIEGO", champ.GetDriverName(0, false));
                Assert.Equal(1, champ.GetHumanDriverPos());

                string[] names = { "FABIO", "Player1", "DIEGO", "ELENA" };
                TTime[] times = { new TTime(60000), new TTime(61000), new TTime(65000), new TTime(70000) };
                // The names are in finishing order, with each driver's points and time given at
                // the same index; the same event is entered twice.
                champ.UpdateDriverResults(names, new[] { 10, 8, 7, 5 }, times);
                champ.UpdateDriverResults(names, new[] { 10, 8, 7, 5 }, times);
                champ.SortByPoints();
                Assert.Equal("FABIO", champ.GetDriverName(0));
                Assert.Equal(20, champ.GetDriverPoints(0));
                // After the sort, FABIO has 10 + 10 = 20 and Player1 follows with 8 + 8 = 16.
                Assert.Equal(2, champ.GetHumanDriverPos());
                // Index 1 is now Player1, and two runs of 61000 ms add up to 122000.
                Assert.Equal(122000, champ.GetDriverTime(1).ToMilliseconds());
                // 16 points in category 1, weighted by 20, give a score of 320.
                Assert.Equal(16 * 20, CProfileManager.Global().GetProfile().GetCurrentScore());

                Assert.True(champ.MoveToNextEvent());
                // SaveProgress writes the save that the next Create for the same mode and category
                // reads back.
                Assert.True(champ.SaveProgress());
                CChampionship resumed = CChampionship.Create(CChampionship.EMode.POINTS, 1);
                Assert.Equal(1, resumed.GetCurrentEvent());
                Assert.Equal("FABIO", resumed.GetDriverName(0));
                Assert.Equal(20, resumed.GetDriverPoints(0));
                // Another category or the rally has no save of its own yet.
                Assert.Equal(0, CChampionship.Create(CChampionship.EMode.RALLY, 1).GetCurrentEvent());

                // The last event does not move on; a save past it starts the season again.
                Assert.False(resumed.MoveToNextEvent());
                CChampionship.TSaveGameData done = new CChampionship.TSaveGameData();
                done.mEventsCompleted = 2;
                done.mDrivers = new[] { new CChampionship.TDriverInfo("Player1", true) };
                // The file name is the one Create reads for category 1. A save showing 2 events
                // completed makes Create start a fresh season with 4 drivers on zero points,
                // despite the single driver stored here.
                CProfileManager.Global().GetProfile().SaveData("CampionshipCat1.sav", done);
                CChampionship fresh = CChampionship.Create(CChampionship.EMode.POINTS, 1);
                Assert.Equal(0, fresh.GetCurrentEvent());
                Assert.Equal(4, fresh.GetNumDrivers());
                Assert.Equal(0, fresh.GetDriverPoints(0));
            });
        }
    }
}
