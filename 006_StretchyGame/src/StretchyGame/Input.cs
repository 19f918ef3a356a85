using Microsoft.Xna.Framework.Input;

namespace StretchyGame
{
    /// <summary>
    /// The keyboard and mouse as of the last Update, with the states before it, so that a key or
    /// button edge is seen once per frame.
    /// </summary>
    static class Input
    {
        public static KeyboardState keyboardState;
        public static KeyboardState lastKeyboardState;
        public static MouseState mouseState;
        public static MouseState lastMouseState;

        public static void Update()
        {
            lastKeyboardState = keyboardState;
            keyboardState = Keyboard.GetState();
            lastMouseState = mouseState;
            mouseState = Mouse.GetState();
        }

        public static bool KeyWentDown(Keys key)
        {
            return keyboardState.IsKeyDown(key) && lastKeyboardState.IsKeyUp(key);
        }

        public static bool KeyWentUp(Keys key)
        {
            return keyboardState.IsKeyUp(key) && lastKeyboardState.IsKeyDown(key);
        }
    }
}
