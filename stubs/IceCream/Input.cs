// Stand-in for IceCream's input: the four pads' states, read once a frame. With VIRTUAL_PAD=1 pad 1
// is the virtual pad of stubs/Xna. Only the members 011_Zenvozo calls.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace IceCream.Input
{
    public static class InputCore
    {
        private static GamePadState[] _previousPadState = new GamePadState[4];

        public static GamePadState[] CurrentPadState { get; private set; }

        static InputCore()
        {
            CurrentPadState = new GamePadState[4];
        }

        internal static void Reset()
        {
            CurrentPadState = new GamePadState[4];
            _previousPadState = new GamePadState[4];
        }

        internal static void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                _previousPadState[i] = CurrentPadState[i];
                CurrentPadState[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>True on the frame the button went down.</summary>
        public static bool IsNewButtonPress(PlayerIndex index, Buttons button)
        {
            return CurrentPadState[(int)index].IsButtonDown(button) && _previousPadState[(int)index].IsButtonUp(button);
        }

        /// <summary>The first pad on which Start or A was just pressed, if any.</summary>
        public static int? PollControllersForActiveOne()
        {
            for (int i = 0; i < 4; i++)
                if (IsNewButtonPress((PlayerIndex)i, Buttons.Start) || IsNewButtonPress((PlayerIndex)i, Buttons.A))
                    return i;
            return null;
        }
    }
}
