using Framework;
using Framework.Gfx;
using Framework.Gui;
using Games.Tests;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RacingTests
{
    public class SetupTests
    {
        [Fact]
        public void RaceSetupChoosesCarColourTrackLapsAndGearboxAndLoadsTheRace()
        {
            using var t = new CRacingRunner();
            t.FrameMilliseconds = 100;
            t.ToGameModeMenu();
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));

            // The car turns in its preview once shown.
            var preview = (CCarPreviewWindow)CWindowManager.GetChildWindow("RacePreviewMenu", "CarPreviewWindow");
            Assert.True(t.StepUntil(() => CRacingRunner.Field(preview, "mCarModel") != null, 10));
            t.Step(60);
            var model = (CModel)CRacingRunner.Field(preview, "mCarModel");
            float yaw = model.GetRotation().mYaw.ToDegrees(true);
            t.Step(10);
            Assert.Equal(yaw + 10, model.GetRotation().mYaw.ToDegrees(true), 1);  // half a degree an update, two updates a frame

            // In the trial the second car is locked.
            t.Press(Buttons.DPadRight);
            Assert.Equal("02", preview.GetCar());
            Assert.False(CWindowManager.GetChildWindow("RacePreviewMenu", "FullVersion").IsHidden());
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("FeatureNotAvailableDialog"));
            t.Press(Buttons.B);
            t.Press(Buttons.DPadDown);

            // The full game: the menu opens again, unlocked, still on car 2.
            t.R.Do(g => Guide.SetTrialMode(false));
            t.Step(2);
            Assert.True(CWindowManager.GetChildWindow("RacePreviewMenu", "FullVersion").IsHidden());
            Assert.Equal("02", preview.GetCar());
            t.SetSpinner(1, 4);                         // colour: left round from red to blue
            t.Press(Buttons.DPadDown, 2);
            t.Press(Buttons.DPadRight);                 // track 2
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadRight);                 // reverse
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadLeft, 2);               // 2 laps
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.DPadRight);                 // manual gearbox
            t.Press(Buttons.DPadUp, 5);

            // Start: the loading bar fills while the track is built.
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("LoadingWindow"));
            var bar = CWindowManager.GetChildWindow("LoadingWindow", "ProgressBar");
            Assert.True(t.StepUntil(() => (float)CRacingRunner.Field(bar, "mPercent") > 0.1f, 300));
            Assert.True(t.StepUntil(() => !CRacingRunner.IsOpen("LoadingWindow"), 600));

            CRace.TParams race = CRaceWindow.GetRaceParams(false);
            Assert.Equal("02", race.mSelectedCar);
            Assert.Equal(CDatabaseManager.GetColorDB().GetColor("1").GetBlue(), race.mSelectedColor.GetBlue());
            Assert.Equal("tracks/12/preview", race.mTrackData.mPreviewImage);
            Assert.True(race.mReverseTrack);
            Assert.Equal(2, race.mLaps);
            Assert.False(race.mAutomaticGearbox);
            CCar car = CRacingRunner.Human(CRacingRunner.Race()).GetCar();
            Assert.Equal("models/car02", car.GetParams().mData.mModelName);
            Assert.False(car.GetGearBox().IsAutomatic());

            // The manual box: B shifts up, A down.
            t.FrameMilliseconds = 300;
            t.Press(Buttons.A);
            Assert.True(t.StepUntil(() => CRacingRunner.Race().GetState() == CRace.EState.RUNNING, 100));
            t.Press(Buttons.B);
            t.Press(Buttons.B);
            Assert.Equal(3, car.GetGearBox().GetCurrentGear());
            t.Press(Buttons.A);
            Assert.Equal(2, car.GetGearBox().GetCurrentGear());
        }
    }
}
