using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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

        static object TopModal(GameRunner<ChangeOfColor_Game> r)
        {
            MiveFen.GameObjects.MiveFen_Node modals = Scene(r).ModalNode;
            return modals.NrOfChildren == 0 ? null : modals.GetNodeObjectFromChildrenAtIndex(modals.NrOfChildren - 1);
        }

        /// <summary>The share of the screen's pixels, drawn once, that are not dark.</summary>
        static double LitShare(GameRunner<ChangeOfColor_Game> r)
        {
            double share = 0;
            r.Do(g =>
            {
                typeof(Game).GetMethod("Draw", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(g, new object[] { new GameTime() });
                Color[] pixels = new Color[g.GraphicsDevice.PresentationParameters.BackBufferWidth * g.GraphicsDevice.PresentationParameters.BackBufferHeight];
                g.GraphicsDevice.GetBackBufferData(pixels);
                share = pixels.Count(p => p.R + p.G + p.B > 300) / (double)pixels.Length;
            });
            return share;
        }

        static bool Entered<T>(GameRunner<ChangeOfColor_Game> r, int frames = 3000) where T : BaseScene
        {
            return r.StepUntil(g => g.SceneHandler.CurrentScene is T && ((T)g.SceneHandler.CurrentScene).HasEntered, frames);
        }

        /// <summary>The menus run on game time: outside the levels the tests step it 50 ms a
        /// frame (the game's own step is 10 ms), so splashes, fades and slides take fewer frames.</summary>
        static void Speed(GameRunner<ChangeOfColor_Game> r, int milliseconds)
        {
            r.Do(g => g.TargetElapsedTime = TimeSpan.FromMilliseconds(milliseconds));
        }

        /// <summary>Start on "PRESS START" twice: the login panel slides in and lists the artists.</summary>
        static void OpenLogin(GameRunner<ChangeOfColor_Game> r)
        {
            Assert.True(Entered<Lobby>(r));
            r.Press(Buttons.Start);
            r.Step(20);
            r.Press(Buttons.Start);
            Assert.True(r.StepUntil(g => TopModal(r) is ProfileLoginModal, 100));
            r.Step(30);
        }

        /// <summary>Splash, title, Start, and a new profile (Y) in the gallery.</summary>
        static GameRunner<ChangeOfColor_Game> StartToGallery()
        {
            var r = new GameRunner<ChangeOfColor_Game>(() => new ChangeOfColor_Game());
            // The profile is static: a game before this one in the process may have logged in
            // and left the gallery at another painting.
            r.Do(g => { Profile.LogOutProfile(); Profile.CurrentLevelIndex = 0; });
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is Splash, 100));
            Speed(r, 50);
            OpenLogin(r);
            r.Press(Buttons.Y);
            Assert.True(Entered<WorldScene>(r));
            return r;
        }

        static void CloseDialogues(GameRunner<ChangeOfColor_Game> r, int wait = 100)
        {
            Assert.True(r.StepUntil(g => TopModal(r) != null, wait));
            for (int i = 0; i < 200 && TopModal(r) != null; i++)
            {
                r.Press(Buttons.A);
                r.Step(8);
            }
            Assert.Null(TopModal(r));
        }

        /// <summary>Gallery: the first painting, its first part.</summary>
        static LevelScene EnterFirstLevel(GameRunner<ChangeOfColor_Game> r)
        {
            r.Press(Buttons.A);
            r.Step(5);
            r.Press(Buttons.A);
            return EnterLevel<LevelScene>(r);
        }

        /// <summary>Once the level has entered it runs on the game's own step.</summary>
        static T EnterLevel<T>(GameRunner<ChangeOfColor_Game> r, LevelScene previous = null) where T : LevelScene
        {
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is T l && l != previous && l.HasEntered, 3000));
            Speed(r, 10);
            T level = (T)Scene(r);
            Assert.True(r.StepUntil(g => level.Alex != null && level.Alex.Body.Enabled, 600));
            r.Step(60);
            return level;
        }

        static void Pause(GameRunner<ChangeOfColor_Game> r, int entry)
        {
            r.Press(Buttons.Start);
            Assert.True(r.StepUntil(g => TopModal(r) is SettingsModal, 100));
            for (int i = 0; i < entry; i++)
                r.Press(Buttons.DPadDown);
        }

        static void WalkTo(GameRunner<ChangeOfColor_Game> r, LevelScene level, float x)
        {
            float direction = Math.Sign(x - level.Alex.Body.Position.X);
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(direction, 0), Vector2.Zero));
            Assert.True(r.StepUntil(g => (x - level.Alex.Body.Position.X) * direction <= 0, 1000));
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Step(20);
        }

        /// <summary>Picks a colour and flicks a full-power ball along the right stick's aim, once
        /// the hand is free (a dialogue may have held a throw), and waits until it is free again.</summary>
        static void Flick(GameRunner<ChangeOfColor_Game> r, LevelScene level, Buttons colour, Vector2 aim)
        {
            Assert.True(r.StepUntil(g => !level.Alex.IsThrowing, 100));
            int thrown = level.NrOfThrownBalls;
            r.Press(colour);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, aim));
            r.Step(5);
            r.Press(Buttons.RightShoulder);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            Assert.True(r.StepUntil(g => level.NrOfThrownBalls > thrown, 100));
            r.StepUntil(g => !level.Alex.IsThrowing || TopModal(r) != null || level.IsExiting, 100);
        }

        /// <summary>Flicks straight up, up to three times (one may glance off), until hit.</summary>
        static void FlickUpUntil(GameRunner<ChangeOfColor_Game> r, LevelScene level, Buttons colour, Func<bool> hit)
        {
            for (int i = 0; i < 3 && !hit(); i++)
            {
                Flick(r, level, colour, new Vector2(0, 1));
                r.StepUntil(g => hit(), 100);
            }
            Assert.True(hit());
        }

        static void HitFromBelow(GameRunner<ChangeOfColor_Game> r, LevelScene level, float x, Buttons colour, int progress)
        {
            WalkTo(r, level, x);
            FlickUpUntil(r, level, colour, () => level.ProgressionCounter >= progress);
            Assert.Equal(progress, level.ProgressionCounter);
        }

        /// <summary>Sets Alex down under a point (the painted boxes on the floor block the way
        /// there) and flicks straight up at it until it is hit.</summary>
        static void HitFromUnder(GameRunner<ChangeOfColor_Game> r, LevelScene level, Vector2 target, Buttons colour, Func<bool> hit)
        {
            r.Do(g => level.Alex.Body.Position = new Vector2(target.X, level.Alex.Body.Position.Y - 60));
            r.Step(60);
            FlickUpUntil(r, level, colour, hit);
        }

        /// <summary>Reads the profile back from its save file.</summary>
        static void Reload(GameRunner<ChangeOfColor_Game> r)
        {
            string name = Profile.Data.Name;
            Assert.True(r.Get(g => Profile.LoadProfile(name)));
        }

        [Fact]
        public void SplashTitleAndLoginCreateAProfileThenListCycleAndLoadTheSavedOnes()
        {
            using var r = StartToGallery();
            Assert.True(Profile.LoggedIn);
            Assert.Equal("New profile", Profile.Data.Name);
            // The mentor welcomes a new profile.
            Assert.True(r.StepUntil(g => TopModal(r) != null, 300));
            Assert.IsType<TutorialMessageBox>(TopModal(r));
            CloseDialogues(r);

            // A second saved artist; the pause menu logs out to the title.
            r.Do(g => Profile.CreateNewProfile("Second artist"));
            Pause(r, 2);
            r.Press(Buttons.A);
            Assert.False(Profile.LoggedIn);
            OpenLogin(r);
            List<string> names = r.Get(g => { List<string> l = new List<string>(); Assert.True(Profile.GetSavedProfileNames(ref l)); return l; });
            Assert.Equal(new[] { "New profile", "Second artist" }, names.OrderBy(n => n));

            // Right, right (wraps to the first), left (wraps to the last): the second is loaded.
            r.Press(Buttons.DPadRight);
            r.Press(Buttons.DPadRight);
            r.Press(Buttons.DPadLeft);
            r.Press(Buttons.A);
            Assert.True(Profile.LoggedIn);
            Assert.Equal(names[1], Profile.Data.Name);
            Assert.True(Entered<WorldScene>(r));
        }

        [Fact]
        public void TheGalleryOpensAPaintingsPartAndKeepsLaterPaintingsShutInTheTrialAndUntilThePreviousIsCleared()
        {
            using var r = StartToGallery();
            CloseDialogues(r);
            // The second painting is not in the trial: the mentor says so.
            r.Press(Buttons.DPadRight);
            r.Step(10);
            r.Press(Buttons.A);
            CloseDialogues(r);
            Assert.IsType<WorldScene>(Scene(r));
            try
            {
                // Out of the trial it still waits for the first painting to be cleared.
                r.Do(g => Guide.SetTrialMode(false));
                r.Press(Buttons.A);
                CloseDialogues(r);
                Assert.IsType<WorldScene>(Scene(r));

                // The first painting's second part; its parts all cleared, back in the gallery
                // the second painting opens.
                r.Press(Buttons.DPadLeft);
                r.Step(10);
                r.Press(Buttons.A);
                r.Press(Buttons.DPadRight);
                r.Press(Buttons.A);
                EnterLevel<LevelScene>(r);
                Assert.Equal(0, Profile.CurrentLevelIndex);
                Assert.Equal(1, Profile.CurrentLevelPartIndex);
                r.Do(g =>
                {
                    List<PaintingPartData> parts = Profile.GetPaintingData(0).PartData;
                    for (int i = 0; i < parts.Count; i++)
                    {
                        PaintingPartData part = parts[i];
                        part.Completion = 3;
                        parts[i] = part;
                    }
                });
                Pause(r, 1);
                r.Press(Buttons.A);
                Speed(r, 50);
                Assert.True(Entered<WorldScene>(r));
                r.Press(Buttons.DPadRight);
                r.Step(10);
                r.Press(Buttons.A);
                r.Step(5);
                r.Press(Buttons.A);
                EnterLevel<LevelScene>(r);
                Assert.Equal(1, Profile.CurrentLevelIndex);
            }
            finally
            {
                Guide.SetTrialMode(true);
            }
        }

        [Fact]
        public void TheTutorialBenchLeadsThroughEveryLessonToTheGoalAndMarksTheTutorialFinished()
        {
            using var r = StartToGallery();
            CloseDialogues(r);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            TutorialScene tutorial = EnterLevel<TutorialScene>(r);
            CloseDialogues(r);

            // Move left, right and jump.
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(-1, 0), Vector2.Zero));
            r.Step(30);
            r.Do(g => VirtualPad.SetThumbSticks(new Vector2(1, 0), Vector2.Zero));
            r.Step(30);
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Press(Buttons.LeftShoulder);
            CloseDialogues(r);

            // Ten flicks, then five of each colour.
            for (int i = 0; i < 10; i++)
                Flick(r, tutorial, Buttons.B, new Vector2(0, 1));
            CloseDialogues(r);
            foreach (Buttons colour in new[] { Buttons.B, Buttons.X, Buttons.Y, Buttons.A })
                for (int i = 0; i < 5; i++)
                    Flick(r, tutorial, colour, new Vector2(i - 2, 1));
            CloseDialogues(r);

            // Three binds at once: the left and the right wall in turn (a bind wants two objects).
            for (int i = 0; i < 12 && tutorial.MentalBinders.Count < 3; i++)
            {
                Flick(r, tutorial, Buttons.DPadUp, new Vector2(i % 2 == 0 ? -1 : 1, 1));
                r.StepUntil(g => tutorial.BallNode.NrOfChildren == 0, 100);
            }
            CloseDialogues(r);

            // The three beacons with their colours, then black on the goal.
            r.Do(g => tutorial.RemoveMentalBinders());
            HitFromUnder(r, tutorial, new Vector2(100, 400), Buttons.B, () => tutorial.ProgressionCounter == 1);
            HitFromUnder(r, tutorial, new Vector2(400, 300), Buttons.X, () => tutorial.ProgressionCounter == 2);
            HitFromUnder(r, tutorial, new Vector2(700, 400), Buttons.A, () => tutorial.ProgressionCounter == 3);
            CloseDialogues(r, 400);
            HitFromUnder(r, tutorial, tutorial.Goal.Body.Position, Buttons.DPadUp, () => !tutorial.Physics.Enabled);
            CloseDialogues(r, 400);
            // The cleared stats, then the gallery.
            Assert.True(r.StepUntil(g => TopModal(r) != null, 400));
            Assert.Equal("LevelClearedModal", TopModal(r).GetType().Name);
            Speed(r, 50);
            CloseDialogues(r);
            Assert.True(Entered<WorldScene>(r));
            Assert.True(Profile.Data.TutorialFinished);
            Reload(r);
            Assert.True(Profile.Data.TutorialFinished);
        }

        [Fact]
        public void ALevelRestartsReloadsAfterAFallAndIsClearedWithItsBeaconsAndGoalAndTheScoreIsSaved()
        {
            using var r = StartToGallery();
            CloseDialogues(r);
            LevelScene level = EnterFirstLevel(r);

            // Back restarts the level; falling out of it reloads it.
            r.Press(Buttons.Back);
            level = EnterLevel<LevelScene>(r, level);
            r.Do(g => level.Alex.Body.Position = new Vector2(400, level.LowerBounds + 50));
            level = EnterLevel<LevelScene>(r, level);

            // Walk and jump.
            float y = level.Alex.Body.Position.Y;
            WalkTo(r, level, 250);
            Assert.InRange(level.Alex.Body.Position.Y, y - 2, y + 2);
            r.Press(Buttons.LeftShoulder);
            Assert.True(r.StepUntil(g => level.Alex.Body.Position.Y < y - 10, 60));
            Assert.True(r.StepUntil(g => level.Alex.Body.Position.Y >= y - 1, 200));

            // A flick straight up from under each beacon, with its colour (a second one if the
            // first glances off): each raises the music a layer. Then black on the goal.
            HitFromBelow(r, level, 250, Buttons.B, 1);
            Assert.Equal(1, r.Game.DesiredMusicStage);
            HitFromBelow(r, level, 400, Buttons.X, 2);
            HitFromBelow(r, level, 550, Buttons.A, 3);
            Assert.Equal(3, r.Game.DesiredMusicStage);
            Assert.NotNull(level.Goal.Body);
            // The beacons' and the goal's shaders redraw the room without darkening it.
            Assert.InRange(LitShare(r), 0.2, 1);
            WalkTo(r, level, 700);
            for (int i = 0; i < 3 && !level.IsExiting && TopModal(r) == null; i++)
                Flick(r, level, Buttons.DPadUp, new Vector2(0, 1));
            Assert.True(r.StepUntil(g => TopModal(r) != null, 600));
            Assert.Equal("LevelClearedModal", TopModal(r).GetType().Name);

            // The cleared stats close to the gallery; the part's score is in the saved profile.
            Speed(r, 50);
            r.Step(20);
            r.Press(Buttons.A);
            Assert.True(Entered<WorldScene>(r));
            int completion = Profile.Data.Paintings[0].PartData[0].Completion;
            Assert.True(completion > 0);
            Reload(r);
            Assert.Equal(completion, Profile.Data.Paintings[0].PartData[0].Completion);
        }

        [Fact]
        public void ATriggerLetGoSlowlyThrowsOneBallAndTheBindButtonsDoNothingWhileTheGalleryComesBack()
        {
            using var r = StartToGallery();
            CloseDialogues(r);
            LevelScene level = EnterFirstLevel(r);
            int thrown = level.NrOfThrownBalls;
            r.Do(g => { VirtualPad.SetThumbSticks(Vector2.Zero, new Vector2(0, 1)); VirtualPad.SetTriggers(0, 1); });
            r.Step(20);
            for (int i = 59; i >= 0; i--)
            {
                r.Do(g => VirtualPad.SetTriggers(0, i / 60f));
                r.Step();
            }
            r.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            r.Step(100);
            Assert.Equal(thrown + 1, level.NrOfThrownBalls);

            // Until the gallery has entered, the level's buttons are still read.
            Pause(r, 1);
            r.Press(Buttons.A);
            Assert.True(r.StepUntil(g => g.SceneHandler.CurrentScene is WorldScene, 600));
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadLeft);
            Assert.True(Entered<WorldScene>(r));
        }

        [Fact]
        public void ThePauseMenuSavesTheVolumesAndScreenScaleShowsTheControlsOpensTheCreditsAndExits()
        {
            using var r = StartToGallery();
            CloseDialogues(r);
            SaveData before = Profile.Data;
            // Music, sound and screen scale down a step each; B closes and saves.
            Pause(r, 4);
            r.Press(Buttons.DPadLeft);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadLeft);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadLeft);
            Assert.Equal(before.ScreenScale - 0.01f, r.Game.ScreenPostProcess.Scale, 3);
            r.Press(Buttons.B);
            Assert.True(r.StepUntil(g => TopModal(r) == null, 300));
            Reload(r);
            Assert.Equal(before.MusicVolume - 0.05f, Profile.Data.MusicVolume, 3);
            Assert.Equal(before.SoundVolume - 0.05f, Profile.Data.SoundVolume, 3);
            Assert.Equal(before.ScreenScale - 0.01f, Profile.Data.ScreenScale, 3);

            // The controls picture opens over the menu; Return to Game closes the menu.
            Pause(r, 8);
            r.Press(Buttons.A);
            Assert.IsType<ControlsModal>(TopModal(r));
            r.Step(10);
            r.Press(Buttons.A);
            Assert.True(r.StepUntil(g => TopModal(r) is SettingsModal, 100));
            for (int i = 0; i < 8; i++)
                r.Press(Buttons.DPadUp);
            r.Press(Buttons.A);
            Assert.True(r.StepUntil(g => TopModal(r) == null, 300));

            // Credits, then Exit game from their pause menu.
            Pause(r, 7);
            r.Press(Buttons.A);
            Assert.True(Entered<Credits>(r));
            Pause(r, 3);
            r.Press(Buttons.A);
            Assert.True(r.StepUntil(g => r.Exited, 10));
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
            using var r = StartToGallery();
            CloseDialogues(r);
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
            // Each splash paints over the box's last picture, which stays drawn.
            Assert.InRange(r.Get(g =>
            {
                Microsoft.Xna.Framework.Graphics.Texture2D sheet = box.Sprite.CurrentAnimation.SpriteSheet;
                Color[] pixels = new Color[sheet.Width * sheet.Height];
                sheet.GetData(pixels);
                return pixels.Count(p => p.A > 0) / (double)pixels.Length;
            }), 0.9, 1);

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
    }
}
