using Framework.Input;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FrameworkTests
{
    public class InputTests
    {
        [Fact]
        public void ActionsRunOnlyInEnabledGroupsAndByTheirDescriptor()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            int presses = 0, holds = 0, released = 0;
            float steer = 0;
            r.Do(g =>
            {
                CReader reader = CReader.First();
                // PRESS runs once per press, PRESSING on each update while held, DIGITAL on each
                // update while the button is up, and ANALOG passes the stick's value.
                reader.RegisterGamePadAction(TAction.EGroup.CUSTOM_B, TAction.EDescriptor.PRESS, Buttons.A, a => presses++);
                reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.PRESSING, Buttons.DPadLeft, a => holds++);
                reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.DIGITAL, Buttons.RightTrigger, a => released++);
                reader.RegisterGamePadAction(TAction.EGroup.CONTROL, TAction.EDescriptor.ANALOG, Buttons.LeftThumbstickLeft, a => steer = a.mAnalogX);
                reader.EnableGroup(TAction.EGroup.CUSTOM_B, true);
            });

            // A press runs once however long the button is held.
            r.Do(g => VirtualPad.SetButtons(Buttons.A, true));
            r.Step(3);
            r.Do(g => VirtualPad.SetButtons(Buttons.A, false));
            r.Step();
            Assert.Equal(1, presses);

            // A group that is not enabled runs nothing.
            r.Do(g => VirtualPad.SetButtons(Buttons.DPadLeft, true));
            r.Step(3);
            Assert.Equal(0, holds);
            Assert.Equal(0, released);

            // Both CONTROL actions run once in each of the 3 updates: the D-pad is held and the
            // trigger is up.
            r.Do(g => CReader.First().EnableGroup(TAction.EGroup.CONTROL, true));
            r.Step(3);
            Assert.Equal(3, holds);
            Assert.Equal(3, released);

            // Digital runs only while its button is up; analog hands on the stick.
            r.Do(g => { VirtualPad.SetTriggers(0, 1); VirtualPad.SetThumbSticks(new Vector2(-0.8f, 0), Vector2.Zero); });
            r.Step(2);
            Assert.Equal(3, released);
            // The range leaves room for any dead zone or shaping applied to -0.8.
            Assert.InRange(steer, -1f, -0.5f);

            // Disabled and cleared groups stop.
            r.Do(g => { CReader.First().EnableGroup(TAction.EGroup.CUSTOM_B, false); CReader.First().ClearGroup(TAction.EGroup.CONTROL); });
            r.Press(Buttons.A);
            r.Step(2);
            Assert.Equal(1, presses);
            // 3 + 2: the two updates with the trigger pulled still counted holds, and the cleared
            // group added none after that.
            Assert.Equal(5, holds);
            // VirtualPad is static, so inputs left set would carry into the next test.
            r.Do(g => { VirtualPad.SetButtons(Buttons.DPadLeft, false); VirtualPad.SetTriggers(0, 0); VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero); });
        }

        [Fact]
        public void StartPressedOnAPadMovesTheReaderToIt()
        {
            using var r = new GameRunner<CTestGame>(() => new CTestGame());
            // The second reader starts on pad Two; Start on the virtual pad, pad One, moves it
            // there.
            Assert.Equal(PlayerIndex.Two, r.Get(g => CReader.Second().GetCurrentPlayerIndex()));
            Assert.False(r.Get(g => CReader.Second().CheckStartPressedOnAnyGamePad()));

            r.Do(g => VirtualPad.SetButtons(Buttons.Start, true));
            r.Step();
            Assert.True(r.Get(g => CReader.Second().CheckStartPressedOnAnyGamePad()));
            Assert.Equal(PlayerIndex.One, r.Get(g => CReader.Second().GetCurrentPlayerIndex()));

            // Held, it is not pressed again.
            r.Step();
            Assert.False(r.Get(g => CReader.Second().CheckStartPressedOnAnyGamePad()));
            r.Do(g => VirtualPad.SetButtons(Buttons.Start, false));
        }
    }
}
