/*
 * Extension that builds a new Color from an existing one with the given alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Obbenix.Graphics
{
    public static class ColorHelper
    {
        public static Color Alpha(this Color color, float alpha)
        {
            return new Color(color, alpha);
        }
    }
}
