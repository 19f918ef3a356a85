/*
 * Draws a button sprite with a label beside it. The text position is worked out from the sprite's
 * current position and size on every Draw, so the label follows the sprite.
 */
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A controller button's picture with what it does written beside it.
    /// </summary>
    public class ButtonHelper
    {
        private const float HELPER_DEPTH = 999;
        private const float TEXT_GAP = 8;

        private RenderSprite m_button;
        private string m_text;

        public ButtonHelper(string image, string text, Vector2 position)
        {
            m_button = SpriteManager.GetSprite(image, position, HELPER_DEPTH);
            m_text = text;
        }

        public void Draw(TimeTracker gameTime)
        {
            m_button.Draw(gameTime);
            // The text begins TEXT_GAP past the sprite's right edge, and is offset by minus half
            // the sprite's height in Y from its centre.
            SceneRenderer.DrawString(fonts.Calibri, m_text, m_button.Position + new Vector2(m_button.SurfaceScale.X / 2 + TEXT_GAP, -m_button.SurfaceScale.Y / 2), Color.White);
        }
    }
}
