using Obbenix.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Obbenix.Graphics
{
    public static class WorldSprite
    {
        /// <summary>
        /// The most generic world space string drawer: include rotation, alignment, and scale.
        /// </summary>
        public static void DrawString(Camera camera, SpriteBatch sb, SpriteFont font, string text, Vector2 origin, Color color, Vector2 position, float rotation, float scale)
        {
            // The font is scaled by camera.Scale, so text keeps its size in world units when the
            // zoom changes.
            sb.DrawString(font, text, camera.WorldToClient(position), color, rotation, origin, scale * camera.Scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The most generic world space string drawer: include rotation, alignment, and scale.
        /// </summary>
        public static void DrawString(Camera camera, SpriteBatch sb, SpriteFont font, string text, Alignment alignment, Color color, Vector2 position, float rotation, float scale)
        {
            // The alignment is turned into a pixel origin within the measured text. For example,
            // BottomRight on a 100x20 string gives origin (100,20), so the text ends at position.
            DrawString(camera, sb, font, text, AlignmentPosition.Sprite(alignment) * font.MeasureString(text), color, position, rotation, scale);
        }
    }
}
