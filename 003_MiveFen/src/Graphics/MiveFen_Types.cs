using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using MiveFen.Managers;
using MiveFen.GameObjects;

namespace MiveFen.Graphics
{
    /// <summary>
    /// Enum describing the origin of a rectangle
    /// or a texture
    /// </summary>
    public enum OriginStates
    {
        /// <summary>
        /// Values run row by row from top to bottom and left to right, so the index is row times 3
        /// plus column; MIDDLE is 4.
        /// </summary>
        TOP_LEFT, TOP_MIDDLE, TOP_RIGHT,
        MIDDLE_LEFT, MIDDLE, MIDDLE_RIGHT,
        BOTTOM_LEFT, BOTTOM_MIDDLE, BOTTOM_RIGHT,
        // The names the game's code uses for the same origins.
        TopLeft = TOP_LEFT, CenterLeft = MIDDLE_LEFT, Left = MIDDLE_LEFT, ORIGIN_LEFT = MIDDLE_LEFT,
        Center = MIDDLE, Centre = MIDDLE
    }
}

namespace MiveFen
{
    /// <summary>
    /// Float controlls : left and rightThumbstick, left and rightTrigger
    /// </summary>
    public enum FloatStates
    {
        /// <summary>
        /// Triggers come first, then the right stick before the left; code that maps these by their
        /// numeric value depends on this order.
        /// </summary>
        LEFT_TRIGGER,
        RIGHT_TRIGGER,
        RIGHT_THUMBSTICK_X,
        RIGHT_THUMBSTICK_Y,
        LEFT_THUMBSTICK_X,
        LEFT_THUMBSTICK_Y,
        // The names the game's code uses for the left stick.
        LEFTSTICK_X = LEFT_THUMBSTICK_X, LEFTSTICK_Y = LEFT_THUMBSTICK_Y,
        LeftThumbstickX = LEFT_THUMBSTICK_X, LeftThumbstickY = LEFT_THUMBSTICK_Y
    }

    /// <summary>
    /// Actions triggered by Mouse
    /// </summary>
    public enum MouseAction
    {
        LEFT_PRESSED,
        LEFT_RELEASED,
        RIGHT_PRESSED,
        RIGHT_RELEASED,
        MIDDLE_PRESSED,
        MIDDLE_RELEASED,
        MOUSE_X,
        MOUSE_Y,
        SCROLLWHEEL,
        XBUTTON_1_PRESSED,
        XBUTTON_1_RELEASED,
        XBUTTON_2_PRESSED,
        XBUTTON_2_RELEASED,
        LMB = LEFT_PRESSED, RMB = RIGHT_PRESSED
    }
}
