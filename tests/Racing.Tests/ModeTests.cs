/*
 * Drives the game from the mode menu with virtual pad presses and stepped frames, then checks
 * which windows are open and what race parameters CRaceWindow holds. The first test walks
 * practice, the trial-locked seasons and the category picker. The second covers the split-screen
 * join, the second player's setup, the two-camera layout, driving, restart and quitting. Each
 * press depends on where the previous one left the menu cursor, so the counts passed to Press are
 * positions relative to the last move.
 */
using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Input;
using Framework.Logic;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RacingTests
{
    public class ModeTests
    {
        [Fact]
        public void TheModesOpenTheirSetupAndTheTrialLocksTheSeasons()
        {
            using var t = new CRacingRunner();
            t.ToGameModeMenu();

            // Practice: the race setup without a lap count.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));
            Assert.Equal(CRace.EType.PRACTICE, CRaceWindow.GetRaceParams(false).mType);
            // Practice hides the lap count, while the single race below shows it.
            Assert.True(CWindowManager.GetChildWindow("RacePreviewMenu", "NumLaps").IsHidden());
            t.Press(Buttons.B);
            Assert.True(t.WaitFor("GameModeMenu"));

            // Championship and rally ask for the full game.
            foreach (int entry in new[] { 3, 4 })
            {
                // Press with a count repeats the button, so from Practice this lands on entry 3
                // and then entry 4.
                t.Press(Buttons.DPadDown, entry);
                // The FullVersion notice is shown while the cursor rests on a locked entry.
                Assert.False(CWindowManager.GetChildWindow("GameModeMenu", "FullVersion").IsHidden());
                t.Press(Buttons.A);
                Assert.True(t.WaitFor("FeatureNotAvailableDialog"));
                t.Press(Buttons.B);
                Assert.False(CRacingRunner.IsOpen("ChampionshipWindow"));
                // Moving back up by the same count returns the cursor to Practice, so the next
                // iteration counts from the top again.
                t.Press(Buttons.DPadUp, entry);
            }

            // The category picks the field: the advanced drivers race the single race.
            t.Press(Buttons.DPadDown, 5);
            // One press right is expected to leave category 1 selected.
            t.Press(Buttons.DPadRight);
            Assert.Equal(1, CGameModeMenu.GetCurrentCategory());
            // Up four from entry 5 lands on entry 1, the single race.
            t.Press(Buttons.DPadUp, 4);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));
            CRace.TParams race = CRaceWindow.GetRaceParams(false);
            Assert.Equal(CRace.EType.SINGLE, race.mType);
            // The field is the player plus the drivers of category 1; if the database held 3
            // there, mNumCars would be 4.
            Assert.Equal(1 + CDatabaseManager.GetDriverDB().GetDriverCount(1), race.mNumCars);
            Assert.False(CWindowManager.GetChildWindow("RacePreviewMenu", "NumLaps").IsHidden());
        }

        [Fact]
        public void SplitScreenWaitsForTheSecondPadThenRacesTwoPlayers()
        {
            using var t = new CRacingRunner();
            t.FrameMilliseconds = 200;
            t.ToGameModeMenu();
            t.Press(Buttons.DPadDown, 2);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("Player2StartWindow"));

            // Start on the first player's pad is not the second player joining; B goes back.
            t.Press(Buttons.Start);
            // Five frames give the window time to react, yet it stays open.
            t.Step(5);
            Assert.True(CRacingRunner.IsOpen("Player2StartWindow"));
            t.Press(Buttons.B);
            Assert.False(CRacingRunner.IsOpen("Player2StartWindow"));
            Assert.True(CRacingRunner.IsOpen("GameModeMenu"));
            // The cursor has not moved, so A reopens the same split-screen entry.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("Player2StartWindow"));

            // There is one pad here: the second player's Start and B are handed to the windows.
            t.R.Do(g =>
            {
                CWindowManager.CloseWindow("Player2StartWindow");
                CWindowManager.OpenWindow("Player2SetupMenu");
            });
            Assert.True(CRacingRunner.IsOpen("Player2SetupMenu"));
            // After one step right, the second player's colour is expected to match colour "2" of
            // the colour database, which is checked by its blue component.
            t.R.Do(g => ((CSpinner)CWindowManager.GetChildWindow("Player2SetupMenu", "ChangeColor").GetChild("ChangeColorSpinner")).OnSelectRight());
            t.R.Do(g => CWindowManager.GetWindow("Player2SetupMenu").OnCancel());
            Assert.True(t.WaitFor("RacePreviewMenu"));
            // Here GetRaceParams is read with true, and those parameters carry mSelectedColor2.
            CRace.TParams race = CRaceWindow.GetRaceParams(true);
            Assert.Equal(CRace.EType.SPLITSCREEN, race.mType);
            Assert.Equal(CDatabaseManager.GetColorDB().GetColor("2").GetBlue(), race.mSelectedColor2.GetBlue());

            // As in the single race, the fifth entry (laps) is turned down three steps, from 4 to
            // 1.
            t.SetSpinner(4, 3);
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            // The && short-circuits, so loading is only waited for, up to 1200 frames, once the
            // race window has opened.
            Assert.True(t.WaitFor("SplitScreenRaceWindow") && t.StepUntil(() => !CRacingRunner.IsOpen("LoadingWindow"), 1200));

            // Two players, each with a half of the screen; no intro.
            CRace split = CRacingRunner.Race("SplitScreenRaceWindow");
            // Unlike practice, which opens in INTRO, split screen goes straight to the countdown.
            Assert.Equal(CRace.EState.WAITING, split.GetState());
            Assert.Equal(2, split.GetResults().Size());
            CScene scene = CEngine.GetScene(1);
            Assert.Equal(0, scene.GetFirstCameraId());
            Assert.Equal(1, scene.GetSecondCameraId());
            // The second viewport starts 2 pixels below the halfway line; with a 720-pixel target
            // its Y is 362.
            Assert.Equal(scene.GetRenderTargetHeight() / 2 + 2, scene.GetSecondCamera().GetViewport().Y);
            Assert.NotNull(CWindowManager.GetChildWindow("SplitScreenRaceWindow", "Lap2"));
            Assert.NotNull(CRacingRunner.Field(CWindowManager.GetChildWindow("SplitScreenRaceWindow", "Minimap"), "mBackgroundSprite"));

            // The first player drives.
            Assert.True(t.StepUntil(() => split.GetState() == CRace.EState.RUNNING, 200));
            // The first argument is the left trigger and the second the right, so this is full
            // throttle on pad 0.
            t.R.Do(g => VirtualPad.SetTriggers(0, 1));
            t.Step(20);
            t.R.Do(g => VirtualPad.SetTriggers(0, 0));
            // The results order need not match player order, so the driver whose car reads the
            // first input reader is taken.
            CDriver first = split.GetResults().Get(0).GetCar().GetParams().mInputReader == CReader.First() ? split.GetResults().Get(0) : split.GetResults().Get(1);
            Assert.True(first.GetCar().GetLinearVelocity() > 5);

            // Restart makes the second player's cameras anew and releases the old ones.
            CChaseCamera second = (CChaseCamera)CWorld.GetEntity(2);
            // Start pauses, two downs reach Restart, and A confirms it.
            t.Press(Buttons.Start);
            t.Press(Buttons.DPadDown, 2);
            t.Press(Buttons.A);
            Assert.Equal(CRace.EState.WAITING, split.GetState());
            Assert.NotSame(second, CWorld.GetEntity(2));
            Assert.Null(second.GetCamera());

            // Up from the first pause entry goes to Quit; the first A opens the confirmation and
            // the second accepts it.
            t.Press(Buttons.Start);
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("GameModeMenu"));
        }
    }
}
