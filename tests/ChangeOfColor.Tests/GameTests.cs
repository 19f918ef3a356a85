using System;
using System.IO;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ChangeOfColor.Tests
{
    /// <summary>The game's jobs, each from the start of the program, driven through the virtual pad.</summary>
    public class GameTests
    {
        static GameTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "ChangeOfColor.Tests." + Environment.ProcessId));
        }

        static BaseScene Scene(GameRunner<ChangeOfColor_Game> r) { return r.Game.SceneHandler.CurrentScene as BaseScene; }

        static bool Entered<T>(GameRunner<ChangeOfColor_Game> r, int frames = 3000) where T : BaseScene
        {
            return r.StepUntil(g => g.SceneHandler.CurrentScene is T && ((T)g.SceneHandler.CurrentScene).HasEntered, frames);
        }

        /// <summary>Splash, title, Start, and a new profile (Y) or the first saved one (A).</summary>
        static GameRunner<ChangeOfColor_Game> StartToGallery(bool newProfile)
        {
            var r = new GameRunner<ChangeOfColor_Game>(() => new ChangeOfColor_Game());
            // The profile is static: a game before this one in the process may have logged in.
            r.Do(g => Profile.LogOutProfile());
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is Splash, 100));
            Assert.True(Entered<Lobby>(r));
            r.Press(Buttons.Start);
            r.Step(100);
            r.Press(Buttons.Start);
            Assert.True(r.StepUntil(g => Scene(r).ModalNode.NrOfChildren > 0 && Scene(r).ModalNode.GetNodeObjectFromChildrenAtIndex(0) is ProfileLoginModal, 300));
            r.Step(100);
            r.Press(newProfile ? Buttons.Y : Buttons.A);
            Assert.True(Entered<WorldScene>(r));
            return r;
        }

        static void CloseDialogues(GameRunner<ChangeOfColor_Game> r)
        {
            r.Step(50);
            for (int i = 0; i < 20 && Scene(r).ModalNode.NrOfChildren > 0; i++)
            {
                r.Press(Buttons.A);
                r.Step(80);
            }
            Assert.Equal(0, Scene(r).ModalNode.NrOfChildren);
        }

        /// <summary>Gallery: the first painting, its first part.</summary>
        static LevelScene EnterFirstLevel(GameRunner<ChangeOfColor_Game> r)
        {
            CloseDialogues(r);
            r.Step(100);
            r.Press(Buttons.A);
            r.Step(60);
            r.Press(Buttons.A);
            Assert.True(Entered<LevelScene>(r));
            LevelScene level = (LevelScene)Scene(r);
            Assert.True(r.StepUntil(g => level.Alex != null && level.Alex.Body.Enabled, 600));
            r.Step(100);
            return level;
        }

        static void WalkTo(GameRunner<ChangeOfColor_Game> r, LevelScene level, float x)
        {
            float direction = Math.Sign(x - level.Alex.Body.Position.X);
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(direction, 0), Vector2.Zero));
            Assert.True(r.StepUntil(g => (x - level.Alex.Body.Position.X) * direction <= 0, 1000));
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Step(20);
        }

        /// <summary>Picks a colour and flicks a full-power ball along the right stick's aim.</summary>
        static void Flick(GameRunner<ChangeOfColor_Game> r, Buttons colour, Vector2 aim)
        {
            r.Press(colour);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, aim));
            r.Step(5);
            r.Press(Buttons.RightShoulder);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Step(90);
        }

        static void HitFromBelow(GameRunner<ChangeOfColor_Game> r, LevelScene level, float x, Buttons colour, int progress)
        {
            WalkTo(r, level, x);
            for (int i = 0; i < 3 && level.ProgressionCounter < progress; i++)
                Flick(r, colour, new Vector2(0, 1));
            Assert.Equal(progress, level.ProgressionCounter);
        }

        [Fact]
        public void SplashTitleAndNewProfileReachTheGalleryWithTheMentorsWelcome()
        {
            using var r = StartToGallery(true);
            Assert.True(Profile.LoggedIn);
            Assert.Equal("New profile", Profile.Data.Name);
            Assert.True(r.StepUntil(g => Scene(r).ModalNode.NrOfChildren > 0, 300));
            Assert.IsType<TutorialMessageBox>(Scene(r).ModalNode.GetNodeObjectFromChildrenAtIndex(0));
        }

        [Fact]
        public void ALevelIsClearedWithItsBeaconsAndGoalAndTheScoreIsSavedToTheProfile()
        {
            var r = StartToGallery(true);
            LevelScene level = EnterFirstLevel(r);
            float y = level.Alex.Body.Position.Y;
            WalkTo(r, level, 250);
            Assert.InRange(level.Alex.Body.Position.Y, y - 2, y + 2);
            r.Press(Buttons.LeftShoulder);
            Assert.True(r.StepUntil(g => level.Alex.Body.Position.Y < y - 10, 60));
            Assert.True(r.StepUntil(g => level.Alex.Body.Position.Y >= y - 1, 200));

            // A flick straight up from under each beacon, with its colour (a second one if the
            // first glances off), then black on the goal.
            HitFromBelow(r, level, 250, Buttons.B, 1);
            HitFromBelow(r, level, 400, Buttons.X, 2);
            HitFromBelow(r, level, 550, Buttons.A, 3);
            Assert.NotNull(level.Goal.Body);
            WalkTo(r, level, 700);
            for (int i = 0; i < 3 && !level.IsExiting && level.ModalNode.NrOfChildren == 0; i++)
                Flick(r, Buttons.DPadUp, new Vector2(0, 1));
            Assert.True(r.StepUntil(g => level.ModalNode.NrOfChildren > 0, 600));
            Assert.Equal("LevelClearedModal", level.ModalNode.GetNodeObjectFromChildrenAtIndex(0).GetType().Name);

            // The cleared stats close to the gallery; the part's score is in the saved profile.
            r.Step(100);
            r.Press(Buttons.A);
            Assert.True(Entered<WorldScene>(r));
            int completion = Profile.Data.Paintings[0].PartData[0].Completion;
            Assert.True(completion > 0);
            r.Dispose();

            r = StartToGallery(false);
            Assert.Equal("New profile", Profile.Data.Name);
            Assert.Equal(completion, Profile.Data.Paintings[0].PartData[0].Completion);
            r.Dispose();
        }

        [Fact]
        public void ThePauseMenuSavesTheMusicVolumeAndOpensTheCreditsAndTheTrialKeepsTheSecondPaintingShut()
        {
            using var r = StartToGallery(true);
            CloseDialogues(r);
            float volume = Profile.Data.MusicVolume;
            r.Press(Buttons.Start);
            Assert.True(r.StepUntil(g => Scene(r).ModalNode.NrOfChildren > 0, 100));
            r.Step(30);
            for (int i = 0; i < 4; i++)
                r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadLeft);
            r.Press(Buttons.B);
            Assert.True(Profile.Data.MusicVolume < volume);
            Assert.True(r.StepUntil(g => Scene(r).ModalNode.NrOfChildren == 0, 300));

            // The second painting is not in the trial: the mentor says so.
            r.Step(50);
            r.Press(Buttons.DPadRight);
            r.Step(30);
            r.Press(Buttons.A);
            Assert.True(r.StepUntil(g => Scene(r).ModalNode.NrOfChildren > 0, 100));
            Assert.IsType<TutorialMessageBox>(Scene(r).ModalNode.GetNodeObjectFromChildrenAtIndex(0));
            Assert.IsType<WorldScene>(Scene(r));
            CloseDialogues(r);

            r.Press(Buttons.Start);
            r.Step(30);
            for (int i = 0; i < 7; i++)
                r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.True(Entered<Credits>(r));
        }

        /// <summary>A ball of a colour let go just above an object, as the hand lets one go.</summary>
        static void Drop(GameRunner<ChangeOfColor_Game> r, LevelScene level, Color colour, BaseObject target)
        {
            int thrown = level.BallNode.NrOfChildren;
            r.Do(g =>
            {
                ColorBall ball = new ColorBall();
                ball.SetColor(colour);
                level.AddToBallNode(ball);
                ball.InitAsCustomShape(level.Physics);
                ball.Body.Position = target.Body.Position - new Vector2(0, target.Sprite.Height);
                ball.Thrown = true;
            });
            Assert.True(r.StepUntil(g => level.BallNode.NrOfChildren == thrown, 200));
        }

        [Fact]
        public void RedLightensBlueWeighsGreenPushesYellowPullsAndBlackBindsTwoObjects()
        {
            using var r = StartToGallery(true);
            LevelScene level = EnterFirstLevel(r);
            r.Do(g => { level.CreateObject("RECTANGLE"); level.CreateObject("RECTANGLE"); });
            BaseObject box = (BaseObject)level.LevelItemNode.GetNodeObjectFromChildrenAtIndex(level.LevelItemNode.NrOfChildren - 2);
            BaseObject other = (BaseObject)level.LevelItemNode.GetNodeObjectFromChildrenAtIndex(level.LevelItemNode.NrOfChildren - 1);
            r.Do(g => { box.Body.Position = new Vector2(300, 500); other.Body.Position = new Vector2(420, 500); });
            r.Step(150);

            Drop(r, level, Color.Red, box);
            Assert.Equal(-level.Physics.Gravity * 0.5f, box.ColorForce);
            Drop(r, level, Color.Blue, box);
            Drop(r, level, Color.Blue, box);
            Assert.Equal(level.Physics.Gravity * 0.5f, box.ColorForce);

            // Green pushes the other box away from the hit, yellow pulls it back.
            r.Step(100);
            float x = other.Body.Position.X;
            Drop(r, level, Color.Green, box);
            r.Step(20);
            Assert.True(other.Body.Position.X > x + 1);
            r.Step(100);
            x = other.Body.Position.X;
            Drop(r, level, Color.Yellow, box);
            r.Step(20);
            Assert.True(other.Body.Position.X < x - 1);

            // Black binds the next two objects it hits; D-pad down releases every bind.
            Drop(r, level, Color.Black, box);
            Assert.Empty(level.MentalBinders);
            Drop(r, level, Color.Black, other);
            Assert.Single(level.MentalBinders);
            r.Press(Buttons.DPadDown);
            Assert.Empty(level.MentalBinders);
        }

        [Fact]
        public void BackRestartsTheLevelAndFallingOutOfItReloadsIt()
        {
            using var r = StartToGallery(true);
            LevelScene level = EnterFirstLevel(r);
            r.Press(Buttons.Back);
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is LevelScene l && l != level && l.HasEntered, 3000));
            level = (LevelScene)Scene(r);
            Assert.True(r.StepUntil(g => level.Alex != null && level.Alex.Body.Enabled, 600));
            r.Do(g => level.Alex.Body.Position = new Vector2(400, level.LowerBounds + 50));
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is LevelScene l && l != level && l.HasEntered, 3000));
        }
    }
}
