using Microsoft.Xna.Framework.Input;

namespace Framework.Input
{
    /// <summary>
    /// Predefined input devices.
    /// </summary>
    public enum EDevice
    {
        /// <summary>
        /// The gamepad entries are numbered consecutively from GAMEPAD1, so their order matters.
        /// </summary>
        KEYBOARD, MOUSE, GAMEPAD1, GAMEPAD2, GAMEPAD3, GAMEPAD4,
    }

    /// <summary>
    /// Mouse buttons.
    /// </summary>
    public enum EMouseButton
    {
        LEFT,
        RIGHT,
        MIDDLE,
    }

    /// <summary>
    /// Pad buttons told apart by the GUI, with the values of the XNA buttons they stand for.
    /// </summary>
    public enum GamePadButton
    {
        A = (int)Buttons.A,
        B = (int)Buttons.B,
        X = (int)Buttons.X,
        Y = (int)Buttons.Y,
    }
}
