using System;
using Microsoft.Xna.Framework;
using Renderer;
using ChristmasCombo;

namespace Screens
{
    /// <summary>
    /// Takes an index and a string to show an error screen at the controller with that index
    /// </summary>
    class GenericErrScreen : Screen
    {
        private RenderSprite m_bg;
        private String text;
        private int index;

        /// <summary>
        /// GenericErrScreen constructor
        /// </summary>
        /// <param name="controllerIndex"></param>
        /// <param name="s"></param>
        public GenericErrScreen(int controllerIndex, String s) : base(true, true, false)
        {
            index = controllerIndex;
            text = s;
            m_bg = SpriteManager.GetSprite("images/menus/circleinner", SceneRenderer.GetScreenDim() / 2 - new Vector2(0, 100), 100);
            m_bg.SurfaceScale = new Vector2(750, 200);
            m_bg.Alpha = 0.95f;
            m_bg.BlendAdditive = true;
        }

        /// <summary>
        /// Draw all the stuffs
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTimer.TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            // The text is centred horizontally on the background and drawn 70 above its centre.
            SceneRenderer.DrawString(fonts.DISPLAY, text, m_bg.Position - new Vector2(SceneRenderer.GetStringWidth(fonts.DISPLAY, text) / 2, 70), Color.Black);
        }

        /// <summary>
        /// Handles pressing the activate or start button on my controller
        /// </summary>
        /// <param name="gameTime"></param>
        public override void HandleInput(GameTimer.TimeTracker gameTime)
        {
            //pressing button moves me on
            if (ControlManager.PressedActivate(index) || ControlManager.PressedStart(index))
            {
                // Either activate or start on the owning controller closes the error.
                Game1.PopScreen("");
            }
        }

        public override void Update(GameTimer.TimeTracker gameTime)
        {
            //i do nothing, whats you doing!
        }

    }
}
