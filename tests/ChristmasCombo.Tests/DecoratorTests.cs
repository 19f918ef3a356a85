/*
 * Plays the Christmas tree decorator through the virtual pad and checks what each action does to
 * the decorator screen, its ornament box, the pause menu and its notices, the save files and the
 * music. Each test starts a GameRunner over Game1, steps frames until a screen or state appears,
 * and reads the decorator's private fields by reflection. The constructor points XDG_DATA_HOME at
 * a new temporary folder, so StorageDevice.TitleFolder and SavePath resolve inside it, and Dispose
 * deletes that folder. StartDecorating must run before the Ornaments, Tinsels, Held and Cursor
 * properties are read, because they all go through the m_tree it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ChristmasCombo;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Renderer;
using Screens;
using TreeDecorator;
using Xunit;

namespace ChristmasCombo.Tests
{
    /// <summary>
    /// Plays the real game through the virtual pad: the title, the decorator, its pause menu and
    /// dialogs. Each test saves under a data folder of its own.
    /// </summary>
    public class DecoratorTests : IDisposable
    {
        /// <summary>
        /// The test's own data folder. The GUID in its name keeps one test's save files out of
        /// another's.
        /// </summary>
        readonly string m_data;
        /// <summary>
        /// Stays null until Start runs, so Dispose uses ?. for a test that fails earlier. The save
        /// test disposes the first runner and puts a second one here, and Dispose then ends that
        /// second one.
        /// </summary>
        GameRunner<Game1> m_runner;
        TreeDecoratorScreen m_tree;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder. TitleFolder
        /// reads the variable on every access, so it has to be set before any runner is built.
        /// </summary>
        public DecoratorTests()
        {
            m_data = Path.Combine(Path.GetTempPath(), "ChristmasCombo.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_data);
        }

        /// <summary>
        /// The runner is stopped before its folder is deleted. Trial mode is turned back on and
        /// player one signed back in because some tests turn trial off or sign the player out
        /// through static calls.
        /// </summary>
        public void Dispose()
        {
            m_runner?.Dispose();
            Guide.SetTrialMode(true);
            SignedInGamer.SignIn(PlayerIndex.One);
            if (Directory.Exists(m_data))
                Directory.Delete(m_data, true);
        }

        /// <summary>
        /// GetField with NonPublic | Instance does not return private fields declared on a base
        /// class, and a wrong name returns null, so the cast fails with a NullReferenceException.
        /// Value-type fields such as m_iPageNum are unboxed by the cast.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// For slot 1 this is &lt;TitleFolder&gt;/ChristmasTreeStorage/treeDefinition1.sav, which
        /// lies under m_data.
        /// </summary>
        static string SavePath(int slot)
        {
            return Path.Combine(StorageDevice.TitleFolder, "ChristmasTreeStorage", "treeDefinition" + slot + ".sav");
        }

        /// <summary>
        /// These properties are read again on every access, so they always show the decorator's
        /// current lists and held items rather than a copy.
        /// </summary>
        List<Ornament> Ornaments => Field<List<Ornament>>(m_tree, "m_ornaments");
        List<Tinsel> Tinsels => Field<List<Tinsel>>(m_tree, "m_tinsels");
        Ornament HeldOrnament => Field<Ornament>(m_tree, "m_heldOrnament");
        Tinsel HeldTinsel => Field<Tinsel>(m_tree, "m_heldTinsel");
        Vector2 Cursor => Field<RenderSprite>(m_tree, "m_cursor").Position;

        void Start(Func<Game1> create = null)
        {
            // A null create builds a plain Game1. The 4:3 test passes a factory that changes the
            // back buffer before the game starts.
            m_runner = new GameRunner<Game1>(create ?? (() => new Game1()));
        }

        /// <summary>From the title to the decorator with its box open.</summary>
        void StartDecorating(Func<Game1> create = null)
        {
            Start(create);
            // On the title, A opens the decorator. The wait lasts until the box has finished
            // sliding in, since TakeFromBox reads slot positions from it.
            m_runner.Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Game1.PeekScreen() is TreeDecoratorScreen s && s.GetBox().IsFullyShown(), 600));
            m_tree = (TreeDecoratorScreen)Game1.PeekScreen();
        }

        /// <summary>
        /// settle is the number of frames stepped after the press. The limit tests pass 0 to press
        /// many times quickly.
        /// </summary>
        void Press(Buttons b, int settle = 2)
        {
            m_runner.Press(b);
            m_runner.Step(settle);
        }

        /// <summary>Runs exactly one update, however late the last frame came.</summary>
        void StepOnce()
        {
            // Clearing the accumulated time stops a slow step from running several catch-up
            // updates, which would move the cursor by more than one update's worth and could
            // overshoot the 9-unit window in MoveCursorTo.
            m_runner.Do(g => g.ResetElapsedTime());
            m_runner.Step();
        }

        /// <summary>Holds the left stick toward target until the cursor is there.</summary>
        void MoveCursorTo(Vector2 target)
        {
            // The loop is capped at 400 updates, so a cursor that cannot reach the target fails
            // the final range check instead of hanging the test.
            for (int i = 0; i < 400; i++)
            {
                Vector2 d = target - Cursor;
                if (Math.Abs(d.X) <= 9 && Math.Abs(d.Y) <= 9)
                    break;
                // Each axis is pushed at full stick while it is more than 9 units off. Y is
                // negated because stick up is positive while screen y grows downward. From cursor
                // (600,300) toward (500,200), d is (-100,-100) and the stick is (-1,1), which is
                // left and up.
                Vector2 stick = new Vector2(Math.Abs(d.X) > 9 ? Math.Sign(d.X) : 0, Math.Abs(d.Y) > 9 ? -Math.Sign(d.Y) : 0);
                m_runner.Do(g => VirtualPad.SetThumbSticks(stick, Vector2.Zero));
                StepOnce();
            }
            m_runner.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            // After the stick is released the cursor may drift for the two settle frames, so the
            // final check allows 20 units.
            m_runner.Step(2);
            Assert.InRange(Vector2.Distance(Cursor, target), 0, 20);
        }

        /// <summary>Moves to the box's slot for decoration i (turning to its page) and takes it.</summary>
        void TakeFromBox(int i)
        {
            OrnamentBox box = m_tree.GetBox();
            // The box holds 16 decorations per page, so i / 16 is the page: 113 is page 7, and 16
            // is the first slot of page 1. RightShoulder turns one page forward and wraps around,
            // as the box test shows. The loop waits for the box to be fully shown after each turn.
            while (Field<int>(box, "m_iPageNum") != i / 16)
            {
                Press(Buttons.RightShoulder);
                Assert.True(m_runner.StepUntil(g => box.IsFullyShown(), 300));
            }
            // m_decorations covers every page, so the full index i is used, not the slot within
            // the page.
            MoveCursorTo(Field<List<Decoration>>(box, "m_decorations")[i].GetPosition());
            Press(Buttons.A);
        }

        /// <summary>Pauses and picks row i of the pause menu.</summary>
        void PauseMenu(int row)
        {
            // The 30-frame settles after Start and after A let the screens change. In these tests
            // row 0 saves, row 1 loads (in the trial it asks for a purchase), row 2 clears, rows 3
            // to 6 are music, sound, box and continue, and row 7 quits.
            Press(Buttons.Start, 30);
            Assert.IsType<PauseScreen>(Game1.PeekScreen());
            for (int i = 0; i < row; i++)
                Press(Buttons.DPadDown);
            Press(Buttons.A, 30);
        }

        bool Top<T>() => Game1.PeekScreen() is T;

        [Fact]
        public void Title_FirstPressClaimsThePadAndOpensTheDecorator()
        {
            Start();
            Assert.IsType<StartScreenOrnaments>(Game1.PeekScreen());
            // With no input for 30 frames the title stays where it is.
            m_runner.Step(30);
            Assert.IsType<StartScreenOrnaments>(Game1.PeekScreen());

            m_runner.Press(Buttons.Start);
            // This is checked straight after the press, before the decorator has opened.
            Assert.Equal(0, ControlManager.ActiveMenuIndex);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 120));
        }

        [Fact]
        public void Decorator_OrnamentIsTakenPlacedSwitchedScaledAndRemoved()
        {
            StartDecorating();
            Vector2 start = Cursor;
            m_runner.Do(g => VirtualPad.SetThumbSticks(new Vector2(-1, 0), Vector2.Zero));
            m_runner.Step(10);
            m_runner.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            // Ten frames of full left stick move the cursor more than 100 units.
            Assert.True(Cursor.X < start.X - 100);

            // Box index 16 is an ornament, and its graphic id matches that index. Index 0 gives a
            // tinsel in the tinsel tests.
            TakeFromBox(16);
            Assert.NotNull(HeldOrnament);
            Assert.Equal(16, HeldOrnament.GetGraphicId());

            MoveCursorTo(new Vector2(500, 200));
            int count = Ornaments.Count;
            Vector2 at = Cursor;
            Press(Buttons.A);
            Assert.Equal(count + 1, Ornaments.Count);
            Ornament placed = Ornaments.Last();
            // The placed ornament hangs exactly where the cursor was, and it is added at the end
            // of the list.
            Assert.Equal(at, placed.GetHangingPosition());
            // On the tree's ornament layer (from depth 1 up), under the box's items and the cursor.
            Assert.InRange(placed.Sprite.GetRenderSprite().Depth, 1f, 2f);
            Assert.True(placed.DangleMode);
            Assert.True(m_tree.HasChangedSinceLastSave());

            // Y switches the held ornament out of dangle mode, while the ornament placed before
            // stays dangling.
            Press(Buttons.Y);
            Assert.False(HeldOrnament.DangleMode);
            float scale = HeldOrnament.Scale;
            // Full right trigger for 120 frames grows the held ornament until it stops at scale 1.
            m_runner.Do(g => VirtualPad.SetTriggers(0, 1));
            m_runner.Step(120);
            m_runner.Do(g => VirtualPad.SetTriggers(0, 0));
            Assert.True(HeldOrnament.Scale > scale);
            Assert.Equal(1f, HeldOrnament.Scale);

            // The first B drops the held ornament. The second B, over the placed one, removes it
            // from the tree.
            Press(Buttons.B);
            Assert.Null(HeldOrnament);
            MoveCursorTo(placed.Position);
            Press(Buttons.B);
            Assert.DoesNotContain(placed, Ornaments);
        }

        [Fact]
        public void Decorator_TinselIsAnchoredStretchedAndLocked()
        {
            StartDecorating();
            TakeFromBox(0);
            Assert.NotNull(HeldTinsel);
            // The press that takes the tinsel over the tree also anchors it there.
            Assert.Single(Tinsels);
            Tinsel t = Tinsels[0];
            Assert.False(t.Locked());
            Vector2 anchor = t.GetStartPosition();

            // Moving 300 units left of the anchor stretches the tinsel to at least 10 segments.
            // Its end follows the cursor while its start stays fixed.
            MoveCursorTo(anchor - new Vector2(300, 0));
            m_runner.Step(60);
            Assert.True(t.GetNumSegments() >= 10);
            Assert.InRange(Vector2.Distance(t.GetEndPosition(), Cursor), 0, 30);
            Assert.Equal(anchor, t.GetStartPosition());

            // Once locked, the tinsel's end no longer follows the cursor.
            Press(Buttons.A);
            Assert.True(t.Locked());
            Vector2 end = t.GetEndPosition();
            MoveCursorTo(anchor - new Vector2(300, 200));
            Assert.Equal(end, t.GetEndPosition());
        }

        [Fact]
        public void Decorator_BoxShowsHidesAndPagesWithOnlyTheFirstColumnInTheTrial()
        {
            StartDecorating();
            OrnamentBox box = m_tree.GetBox();
            // Right goes from page 0 to page 1, and left twice goes to page 0 and then wraps to
            // page 7.
            Press(Buttons.RightShoulder);
            Assert.True(m_runner.StepUntil(g => box.IsFullyShown(), 300));
            Assert.Equal(1, Field<int>(box, "m_iPageNum"));
            Press(Buttons.LeftShoulder);
            Assert.True(m_runner.StepUntil(g => box.IsFullyShown(), 300));
            Press(Buttons.LeftShoulder);
            Assert.True(m_runner.StepUntil(g => box.IsFullyShown(), 300));
            Assert.Equal(7, Field<int>(box, "m_iPageNum"));

            // In trial mode the second item on page 7 is refused: nothing is held, and a notice
            // screen opens that B dismisses.
            TakeFromBox(7 * 16 + 1);
            Assert.Null(HeldOrnament);
            Assert.IsType<OptionScreen>(Game1.PeekScreen());
            Press(Buttons.B);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 120));

            // X hides the box and then shows it again, each time waiting for the slide to finish.
            Press(Buttons.X);
            Assert.True(m_runner.StepUntil(g => box.IsFullyHidden(), 300));
            Press(Buttons.X);
            Assert.True(m_runner.StepUntil(g => box.IsFullyShown(), 300));
        }

        [Fact]
        public void Decorator_CursorPushesSwingingOrnamentsWithAChime()
        {
            StartDecorating();
            TakeFromBox(16);
            MoveCursorTo(new Vector2(500, 300));
            Press(Buttons.A);
            Ornament placed = Ornaments.Last();
            // The held ornament is dropped and the placed one is left 120 frames to settle before
            // the sweeps.
            Press(Buttons.B);
            m_runner.Step(120);

            // A full stick passing within reach of a swinging ornament chimes it.
            bool chimed = false;
            // Each pass starts 150 units to one side of the ornament and 50 above it, then sweeps
            // across at full stick. The passes alternate direction, with up to four tries.
            for (int pass = 0; pass < 4 && !chimed; pass++)
            {
                int way = pass % 2 == 0 ? 1 : -1;
                MoveCursorTo(placed.Position + new Vector2(-150 * way, -50));
                m_runner.Do(g => VirtualPad.SetThumbSticks(new Vector2(way, 0), Vector2.Zero));
                for (int i = 0; i < 20; i++)
                {
                    StepOnce();
                    // The chimed list is checked after every single update, not only once the
                    // sweep ends.
                    chimed |= Field<List<Ornament>>(m_tree, "m_ChimedOrnaments").Contains(placed);
                }
                m_runner.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            }
            Assert.True(chimed);
        }

        [Fact]
        public void Decorator_OnA4By3ScreenTheTreeIsCentredAndTheCursorStaysOnScreen()
        {
            // The back buffer Game1 takes where the display is not wide: 1280 units across show
            // y = -96 to 864.
            StartDecorating(() =>
            {
                Game1 game = new Game1();
                GraphicsDeviceManager graphics = Field<GraphicsDeviceManager>(game, "graphics");
                graphics.PreferredBackBufferWidth = 1024;
                graphics.PreferredBackBufferHeight = 768;
                return game;
            });
            // With a 1024x768 back buffer the tree's position maps to the screen centre.
            Assert.Equal(new Vector2(512, 384), SceneRenderer.ToScreen(Field<RenderSprite>(m_tree, "m_tree").Position));

            m_runner.Do(g => VirtualPad.SetThumbSticks(new Vector2(0, -1), Vector2.Zero));
            m_runner.Step(90);
            m_runner.Do(g => VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
            // After 90 frames of full down stick, a point 40 units below the cursor is still on
            // screen, between y 600 and the bottom at 768.
            Assert.InRange(SceneRenderer.ToScreen(Cursor + new Vector2(0, 40)).Y, 600, 768);
        }

        [Fact]
        public void Decorator_RefusesOrnamentsPastTwoHundred()
        {
            StartDecorating();
            TakeFromBox(16);
            MoveCursorTo(new Vector2(600, 200));
            // All the ornaments go on the same spot. A settle of 0 keeps 200 presses quick.
            while (Ornaments.Count < 200)
                Press(Buttons.A, 0);
            // The press past 200 adds nothing, and the ornament stays in hand.
            Press(Buttons.A);
            Assert.Equal(200, Ornaments.Count);
            Assert.NotNull(HeldOrnament);
        }

        [Fact]
        public void Decorator_RefusesTinselsPastForty()
        {
            StartDecorating();
            TakeFromBox(0);
            MoveCursorTo(new Vector2(600, 300));
            Press(Buttons.A);
            // Presses alternate between locking the current tinsel and starting a new one. When
            // the count reaches 40 the last tinsel may be unlocked, so the next press locks it and
            // the press after that is refused.
            while (Tinsels.Count < 40)
                Press(Buttons.A, 0);
            Press(Buttons.A);
            Assert.True(Tinsels.Last().Locked());
            Press(Buttons.A);
            Assert.Equal(40, Tinsels.Count);
            Assert.True(Tinsels.Last().Locked());
        }

        [Fact]
        public void Decorator_RefusesTinselsPastFourHundredPieces()
        {
            StartDecorating();
            TakeFromBox(0);
            // Tinsels strung across the screen from x 110 to 1170 add many pieces each. That lets
            // the 400-piece limit be reached with fewer than 40 tinsels, which the check on count
            // confirms.
            Vector2[] ends = { new Vector2(110, 150), new Vector2(1170, 150) };
            int side = 0;
            MoveCursorTo(ends[side]);
            m_runner.Step(30);
            Press(Buttons.A);
            while (m_tree.GetTinselSegmentCount() < 400)
            {
                // This press starts a new tinsel at the current end. After crossing to the other
                // side and 30 frames of stretching, the second press locks it.
                Press(Buttons.A);
                side = 1 - side;
                MoveCursorTo(ends[side]);
                m_runner.Step(30);
                Press(Buttons.A);
                Assert.True(Tinsels.Last().Locked());
            }
            int count = Tinsels.Count;
            Assert.True(count < 40);
            Press(Buttons.A);
            Assert.Equal(count, Tinsels.Count);
        }

        /// <summary>Places an ornament at the point and keeps it held.</summary>
        void PlaceOrnament(Vector2 at)
        {
            // A new ornament is taken from the box only when none is held, so later calls place
            // copies of the same one.
            if (HeldOrnament == null)
                TakeFromBox(16);
            MoveCursorTo(at);
            Press(Buttons.A);
        }

        /// <summary>Picks a slot in the open slot picker and waits for it to close.</summary>
        void PickSlot(int slot)
        {
            Screen picker = Assert.IsType<OptionScreen>(Game1.PeekScreen());
            // Slots count from 1, and the first row is slot 1: slot 3 takes two downs.
            for (int i = 1; i < slot; i++)
                Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Game1.PeekScreen() != picker, 300));
        }

        string NoticeText()
        {
            Assert.True(m_runner.StepUntil(g => Top<OptionScreen>(), 300));
            // The notice's lines are joined with spaces and empty lines are dropped, so the
            // answers at the end appear as words, as in "quit? YES NO".
            return string.Join(" ", Field<List<string>>(Game1.PeekScreen(), "m_text").Where(t => t != ""));
        }

        [Fact]
        public void Pause_SavesToASlotAndTheNextStartLoadsSlotOne()
        {
            // Trial mode is turned off because in the trial, saving leads to a purchase prompt
            // instead of the slot picker.
            Guide.SetTrialMode(false);
            StartDecorating();
            PlaceOrnament(new Vector2(500, 200));
            Press(Buttons.Y);
            PlaceOrnament(new Vector2(450, 500));
            TakeFromBox(0);
            MoveCursorTo(new Vector2(600, 400));
            m_runner.Step(30);
            Press(Buttons.A);
            // A snapshot of each ornament's graphic, hanging point, dangle mode and scale, in list
            // order, to compare after reloading.
            var ornaments = Ornaments.Select(o => (o.GetGraphicId(), o.GetHangingPosition(), o.DangleMode, o.Scale)).ToList();
            Vector2 start = Tinsels[0].GetStartPosition(), end = Tinsels[0].GetEndPosition();

            PauseMenu(0);
            PickSlot(1);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 300));
            Assert.True(File.Exists(SavePath(1)));
            Assert.False(m_tree.HasChangedSinceLastSave());
            // The new game uses the same data folder, and on start it loads slot 1.
            m_runner.Dispose();

            StartDecorating();
            Assert.Equal(ornaments.Count, Ornaments.Count);
            for (int i = 0; i < ornaments.Count; i++)
            {
                Assert.Equal(ornaments[i].Item1, Ornaments[i].GetGraphicId());
                Assert.InRange(Vector2.Distance(ornaments[i].Item2, Ornaments[i].GetHangingPosition()), 0, 0.01f);
                Assert.Equal(ornaments[i].Item3, Ornaments[i].DangleMode);
                Assert.Equal(ornaments[i].Item4, Ornaments[i].Scale, 3);
            }
            Tinsel t = Assert.Single(Tinsels);
            Assert.InRange(Vector2.Distance(start, t.GetStartPosition()), 0, 0.01f);
            // The tinsel's end settles over time after loading, so the test waits up to 600 frames
            // for it to come within 10 units.
            Assert.True(m_runner.StepUntil(g => Vector2.Distance(end, t.GetEndPosition()) < 10, 600));
        }

        [Fact]
        public void Pause_ClearAsksFirstAndLoadBringsASlotBack()
        {
            Guide.SetTrialMode(false);
            StartDecorating();
            PlaceOrnament(new Vector2(500, 200));
            int saved = Ornaments.Count;
            PauseMenu(0);
            PickSlot(2);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 300));
            PlaceOrnament(new Vector2(400, 300));

            PauseMenu(2);
            // The extra ornament placed after the save makes clearing ask for confirmation first.
            Assert.StartsWith("Tree has changed since last save.", NoticeText());
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>() && Ornaments.Count == 0, 600));

            PauseMenu(1);
            // Loading slot 2 brings back the count saved there before the extra ornament and the
            // clear.
            PickSlot(2);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>() && Ornaments.Count == saved, 600));
        }

        [Fact]
        public void Pause_QuitWithUnsavedChangesAsksFirst()
        {
            StartDecorating();
            PlaceOrnament(new Vector2(500, 200));
            PauseMenu(7);
            Assert.EndsWith("quit? YES NO", NoticeText());
            // Down selects NO, which returns to the pause screen. The two A presses after that end
            // the program within 120 frames.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Top<PauseScreen>(), 120));
            m_runner.Step(30);
            Press(Buttons.A, 30);
            Press(Buttons.A);
            m_runner.Step(120);
            Assert.True(m_runner.Exited);
        }

        [Fact]
        public void Pause_SetsTheVolumesShowsTheBoxAndContinues()
        {
            StartDecorating();
            Press(Buttons.Start, 30);
            for (int i = 0; i < 3; i++)
                Press(Buttons.DPadDown);
            // One step left takes music from 10 to 9, which is player volume 0.9. One step left
            // takes sound to 0.4, the level-over-ten scale, and two steps right then give 6.
            Press(Buttons.DPadLeft);
            Assert.Equal(9, Game1.GetMusicVolume());
            Assert.Equal(0.9f, MediaPlayer.Volume, 3);
            Press(Buttons.DPadDown);
            Press(Buttons.DPadLeft);
            Assert.Equal(0.4f, SoundEffect.MasterVolume, 3);
            Press(Buttons.DPadRight);
            Press(Buttons.DPadRight);
            Assert.Equal(6, Game1.GetSFXVolume());

            Press(Buttons.DPadDown);
            // Row 5 hides the box, and after it row 6 continues the game.
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => m_tree.GetBox().IsFullyHidden(), 300));
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 120));
        }

        [Fact]
        public void Trial_SavingAsksForAPurchaseThatEndsOnTheErrorScreen()
        {
            StartDecorating();
            PauseMenu(1);
            Assert.Equal("You must purchase in order to save PURCHASE CANCEL", NoticeText());
            // Choosing PURCHASE ends on the error screen, and A returns to the notice. No save
            // file is written.
            Press(Buttons.A);
            Assert.IsType<GenericErrScreen>(Game1.PeekScreen());
            Press(Buttons.A);
            Assert.IsType<OptionScreen>(Game1.PeekScreen());
            Assert.False(File.Exists(SavePath(1)));
        }

        [Fact]
        public void Storage_SavingWithNoProfileShowsANotice()
        {
            Guide.SetTrialMode(false);
            StartDecorating();
            SignedInGamer.SignOut(PlayerIndex.One);
            PauseMenu(0);
            PickSlot(1);
            Assert.Equal("Unable to find storage device or profile. OK", NoticeText());
            Assert.False(File.Exists(SavePath(1)));
        }

        [Fact]
        public void Storage_AFailedSaveShowsANotice()
        {
            Guide.SetTrialMode(false);
            StartDecorating();
            // A folder at the save file's own path makes writing slot 3 fail, which brings up the
            // error notice.
            Directory.CreateDirectory(SavePath(3));
            PauseMenu(0);
            PickSlot(3);
            Assert.Equal("An error occurred while saving. OK", NoticeText());
            Press(Buttons.A);
            Assert.True(m_runner.StepUntil(g => Top<PauseScreen>(), 120));
        }

        [Fact]
        public void Music_AnotherCarolFollowsWhenOneEnds()
        {
            Start();
            Song first = MediaPlayer.Queue.ActiveSong;
            Assert.NotNull(first);
            Assert.True(m_runner.StepUntil(g =>
            {
                // The sleep lets real time pass between frames, so the first carol can end. Up to
                // 3000 frames gives at least 15 seconds.
                System.Threading.Thread.Sleep(5);
                return MediaPlayer.Queue.ActiveSong != first && MediaPlayer.State == MediaState.Playing;
            }, 3000));
        }

        [Fact]
        public void Controls_BackShowsTheControlsAndAButtonClosesThem()
        {
            StartDecorating();
            Press(Buttons.Back, 30);
            Assert.IsType<ControlsScreen>(Game1.PeekScreen());
            Press(Buttons.B);
            Assert.True(m_runner.StepUntil(g => Top<TreeDecoratorScreen>(), 120));
        }
    }
}
