using Framework;
using Framework.Gfx;
using Framework.Gui;
using Framework.Logic;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RacingTests
{
    public class RaceTests
    {
        [Fact]
        public void PracticeIsDrivenWithThePadAndPausedFromStart()
        {
            using var t = new CRacingRunner();
            t.FrameMilliseconds = 200;
            t.ToGameModeMenu();
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));
            t.StartRace();

            // The intro orbits the car until A skips it; then the grid lights count down.
            CRace race = CRacingRunner.Race();
            Assert.Equal(CRace.EState.INTRO, race.GetState());
            Assert.Equal(7, CEngine.GetScene(1).GetFirstCameraId());
            t.Press(Buttons.A);
            Assert.Equal(CRace.EState.WAITING, race.GetState());
            Assert.Equal(0, CEngine.GetScene(1).GetFirstCameraId());
            Assert.NotNull(CRacingRunner.Field(CRacingRunner.Field(race, "mGridLights"), "mLight1"));
            Assert.True(t.StepUntil(() => race.GetState() == CRace.EState.RUNNING, 200));

            // Right trigger: the automatic box goes up the gears.
            CCar car = CRacingRunner.Human(race).GetCar();
            t.R.Do(g => VirtualPad.SetTriggers(0, 1));
            t.Step(40);
            float speed = car.GetLinearVelocity();
            Assert.True(speed > 10, "speed " + speed);
            Assert.True(car.GetGearBox().GetCurrentGear() > 1);
            Assert.Equal(car.GetGearBox().GetCurrentGear().ToString(), CRacingRunner.Label("RaceWindow", "Gear"));
            Assert.NotEqual("000", CRacingRunner.Label("RaceWindow", "Speed"));

            // The stick steers the car round.
            float yaw = car.GetRotation().mYaw.ToDegrees(true);
            t.R.Do(g => VirtualPad.SetThumbSticks(new Vector2(-1, 0), Vector2.Zero));
            t.Step(5);
            t.R.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            Assert.True(System.Math.Abs(TAngle.GetShortestDistance(new TAngle(yaw, true), car.GetRotation().mYaw).ToDegrees(false)) > 5);

            // X changes the camera, Y held looks back.
            t.Press(Buttons.X);
            Assert.Equal(2, CEngine.GetScene(1).GetFirstCameraId());
            t.R.Do(g => VirtualPad.SetButtons(Buttons.Y, true));
            t.Step(2);
            var chase = (CChaseCamera)CWorld.GetEntity(3);
            TVector3 toCamera = chase.GetCamera().GetPosition() - car.GetPosition();
            Assert.True(toCamera.Dot(car.GetRotation().mYaw.GetDirectionXZ()) > 0, "the camera looks back from ahead of the car");
            t.R.Do(g => VirtualPad.SetButtons(Buttons.Y, false));

            // Left trigger brakes.
            t.R.Do(g => VirtualPad.SetTriggers(1, 0));
            t.Step(10);
            Assert.True(car.GetLinearVelocity() < speed - 3);

            // Full throttle without steering: the walls keep the car by the road (the oval's
            // outer walls stand 18 m out from its centre line), and its mark stays on the minimap,
            // whose panel shows from the first race on.
            t.R.Do(g => VirtualPad.SetTriggers(0, 1));
            for (int i = 0; i < 12; i++)
            {
                t.Step(5);
                TVector3 p = car.GetPosition();
                Assert.InRange(p.mX, 1307f, 1693f);
                Assert.InRange(p.mZ, 1432f, 1568f);
            }
            t.R.Do(g => VirtualPad.SetTriggers(0, 0));
            CWindow minimap = CWindowManager.GetChildWindow("RaceWindow", "Minimap");
            TVector3 mark = ((CSprite)CRacingRunner.Field(CRacingRunner.Human(race), "mMinimapIcon")).GetPosition();
            Assert.InRange(mark.mX, minimap.GetX(), minimap.GetX() + minimap.GetWidth());
            Assert.InRange(mark.mY, minimap.GetY(), minimap.GetY() + minimap.GetHeight());
            Assert.NotNull(CRacingRunner.Field(minimap, "mBackgroundSprite"));

            // Start pauses: the race stands still until Continue.
            t.Press(Buttons.Start);
            Assert.True(CRacingRunner.IsOpen("PauseDialog"));
            TTime lap = CRacingRunner.Human(race).GetCurrentLapTime();
            t.Step(10);
            Assert.Equal(lap.ToMilliseconds(), CRacingRunner.Human(race).GetCurrentLapTime().ToMilliseconds());
            t.Press(Buttons.A);
            Assert.False(CRacingRunner.IsOpen("PauseDialog"));
            t.Step(3);
            Assert.True(CRacingRunner.Human(race).GetCurrentLapTime() > lap);

            // Restart puts the cars back on the grid for a new countdown.
            t.Press(Buttons.Start);
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("OptionsMenu"));
            t.Press(Buttons.B);
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.False(CRacingRunner.IsOpen("PauseDialog"));
            Assert.Equal(CRace.EState.WAITING, race.GetState());
            Assert.Equal(0f, CRacingRunner.Human(race).GetCar().GetLinearVelocity());

            // Quit asks first, then goes back to the modes.
            t.Press(Buttons.Start);
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("QuitRaceDialog"));
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("GameModeMenu"));
            Assert.False(CRacingRunner.IsOpen("RaceWindow"));
            Assert.False(CRacingRunner.IsOpen("PauseDialog"));
        }
    
        [Fact]
        public void SingleRaceEndsWhenTheBotsHaveDoneTheirLapsAndShowsTheResults()
        {
            using var t = new CRacingRunner();
            t.FrameMilliseconds = 400;
            t.ToGameModeMenu();
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("RacePreviewMenu"));
            // Laps (the fifth entry) from 4 down to 1.
            t.SetSpinner(4, 3);
            t.StartRace();
            CRace race = CRacingRunner.Race();
            Assert.Equal(CRace.EType.SINGLE, CRaceWindow.GetRaceParams(false).mType);
            Assert.Equal(1, CRaceWindow.GetRaceParams(false).mLaps);
            // The player and the three bots of the beginners.
            Assert.Equal(4, race.GetResults().Size());
            Assert.Equal(" LAP  1/1", CRacingRunner.Label("RaceWindow", "Lap"));
            t.Press(Buttons.A);

            // A bot that overtakes heads for the other lane at once.
            CDriver bot = race.GetResults().Get(1);
            CBotGuide guide = (CBotGuide)CRacingRunner.Field(bot, "mGuide");
            TVector3 before = guide.GetPosition();
            t.R.Do(g =>
            {
                guide.ChangeLane();
                guide.Advance(new TTime(500), 0, 0);
            });
            Assert.True((guide.GetPosition() - before).Length() > 1);

            // A bot goes round the checkpoints in order; the lap counts when it is back at the line.
            int checkpoints = CRacingRunner.Field(race, "mTrack") is CTrack track ? track.GetCheckPointList().GetListSize() : 0;
            int last = bot.GetNextCheckPointIndex();
            Assert.True(t.StepUntil(() =>
            {
                int next = bot.GetNextCheckPointIndex();
                Assert.True(next >= last, "checkpoints in order");
                last = next;
                return next == checkpoints;
            }, 600));
            Assert.Equal(0, bot.GetLapCount());
            Assert.True(t.StepUntil(() => bot.GetLapCount() == 1, 100));
            Assert.Equal(CDriver.EState.FINISHED, bot.GetState());

            // The race ends once every bot is through, the player too, with a projected time.
            Assert.True(t.WaitFor("RaceResultsWindow", 600));
            CArray<CDriver> results = race.GetResults();
            for (int i = 1; i < results.Size(); i++)
                Assert.True(results.Get(i - 1).GetTotalRaceTime() <= results.Get(i).GetTotalRaceTime());
            Assert.True(CRacingRunner.Human(race) == results.Get(3));
            Assert.StartsWith("1   " + results.Get(0).GetName(), CRacingRunner.Label("RaceResultsWindow", "Slot01"));
            Assert.StartsWith("4   Player1", CRacingRunner.Label("RaceResultsWindow", "Slot04"));
            CRaceWindow.TResults res = ((CRaceWindow)CWindowManager.GetWindow("RaceWindow")).GetRaceResults();
            Assert.True(res.mRaceCompleted);
            Assert.Equal(new[] { 10, 8, 7, 5 }, res.mDriverPoints);

            t.Press(Buttons.A);
            Assert.True(t.WaitFor("GameModeMenu"));
            Assert.False(CRacingRunner.IsOpen("RaceWindow"));
        }
    }
}
