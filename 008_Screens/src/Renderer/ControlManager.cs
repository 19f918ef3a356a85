/*
 * Keeps a current and a previous state for four gamepads and the keyboard, and UpdateInput shifts
 * them along each frame. Initialize must run first, because the pad arrays stay null until then.
 * Every Pressed test compares the two snapshots. So UpdateInput should run once per frame before
 * the tests: a second call in the same frame would make the previous state equal the current one
 * and hide the presses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Renderer
{
    /// <summary>
    /// Reads the four controllers and the keyboard once a frame. "Pressed" tests are true on the
    /// frame a button goes down, "Holding" tests while it is down. ActiveMenuIndex is the
    /// controller that claimed the menus, -1 before any did.
    /// </summary>
    public static class ControlManager
    {
        private const int MAX_CONTROLLERS = 4;

        public static int ActiveMenuIndex;

        private static GamePadState[] s_pads;
        private static GamePadState[] s_lastPads;
        private static KeyboardState s_keys;
        private static KeyboardState s_lastKeys;
        /// <summary>
        /// Holds every value of the Buttons enum, read once. The thumbstick direction flags are
        /// among them, so DetectInput counts a stick push as a press.
        /// </summary>
        private static Buttons[] s_allButtons = (Buttons[])Enum.GetValues(typeof(Buttons));

        public static void Initialize()
        {
            s_pads = new GamePadState[MAX_CONTROLLERS];
            s_lastPads = new GamePadState[MAX_CONTROLLERS];
            ActiveMenuIndex = -1;
        }

        public static void UpdateInput(GameTime gameTime)
        {
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                // The shift happens before the read, so afterwards s_lastPads holds the state read
                // on the previous frame.
                s_lastPads[i] = s_pads[i];
                s_pads[i] = GamePad.GetState((PlayerIndex)i);
            }
            s_lastKeys = s_keys;
            s_keys = Keyboard.GetState();
        }

        public static PlayerIndex GetPlayerIndex(int index)
        {
            // The cast is unchecked, so indices 0 to 3 map to PlayerIndex One to Four.
            return (PlayerIndex)index;
        }

        /// <summary>
        /// The first controller with a button pressed this frame, or -1.
        /// </summary>
        public static int DetectInput()
        {
            // Controllers are checked from 0 to 3 and the first press found wins. If controllers 1
            // and 2 both press on the same frame, the method returns 1.
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                foreach (Buttons b in s_allButtons)
                {
                    if (PressedButton(i, b))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public static bool PressedButton(int index, Buttons button)
        {
            // This is true only on the frame a button goes from up to down; a button held over two
            // frames is true on the first of them only. index must be 0 to 3, or the array access
            // throws.
            return s_pads[index].IsButtonDown(button) && !s_lastPads[index].IsButtonDown(button);
        }

        public static bool HoldingButton(int index, Buttons button)
        {
            return s_pads[index].IsButtonDown(button);
        }

        public static bool PressedActivate(int index)
        {
            return PressedButton(index, Buttons.A);
        }

        public static bool PressedStart(int index)
        {
            return PressedButton(index, Buttons.Start);
        }

        public static bool PressedBackButton(int index)
        {
            return PressedButton(index, Buttons.Back);
        }

        public static bool PressedUp(int index)
        {
            // Either the D-pad or the stick's up flag counts. Each is edge-tested on its own, so
            // pressing both on one frame still gives a single true.
            return PressedButton(index, Buttons.DPadUp) || PressedButton(index, Buttons.LeftThumbstickUp);
        }

        public static bool PressedDown(int index)
        {
            return PressedButton(index, Buttons.DPadDown) || PressedButton(index, Buttons.LeftThumbstickDown);
        }

        public static bool PressedLeft(int index)
        {
            return PressedButton(index, Buttons.DPadLeft) || PressedButton(index, Buttons.LeftThumbstickLeft);
        }

        public static bool PressedRight(int index)
        {
            return PressedButton(index, Buttons.DPadRight) || PressedButton(index, Buttons.LeftThumbstickRight);
        }

        /// <summary>
        /// How far up, from 0 to 1, the left stick or the D-pad is held.
        /// </summary>
        public static float HoldingUp(int index)
        {
            // For example, stick Y at 0.6 gives 0.6, a held D-pad up gives 1 whatever the stick
            // does, and a stick pushed down to -0.4 gives 0.
            return Held(s_pads[index].ThumbSticks.Left.Y, Buttons.DPadUp, index);
        }

        public static float HoldingDown(int index)
        {
            return Held(-s_pads[index].ThumbSticks.Left.Y, Buttons.DPadDown, index);
        }

        public static float HoldingLeft(int index)
        {
            return Held(-s_pads[index].ThumbSticks.Left.X, Buttons.DPadLeft, index);
        }

        public static float HoldingRight(int index)
        {
            return Held(s_pads[index].ThumbSticks.Left.X, Buttons.DPadRight, index);
        }

        private static float Held(float stick, Buttons dpad, int index)
        {
            // The D-pad takes precedence and gives the full 1. Otherwise negative stick values
            // clamp to 0, so a push the other way does not count.
            return HoldingButton(index, dpad) ? 1.0f : Math.Max(0.0f, stick);
        }

        public static bool KeyPressed(Keys key)
        {
            // The keyboard follows the same edge rule as the pads, comparing against the keys read
            // on the frame before.
            return s_keys.IsKeyDown(key) && !s_lastKeys.IsKeyDown(key);
        }

        public static bool KeyHeld(Keys key)
        {
            return s_keys.IsKeyDown(key);
        }
    }
}
