/*
 * Holds one player's menu choices as plain data: controller index, color index with its textures
 * and font color, and either a gamertag or a guest-name index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    public class PlayerOptions
    {

        public PlayerIndex PlayerIndex;
        public Texture2D PlayerIndexTexture;
        public int ColorIndex;
        public Texture2D PlayerColorTexture;
        public Color FontColor;
        public string Gamertag;
        public bool IsGuest;
        public int GuestNameIndex;
        public PlayerOptions()
        {
        }
    }
}
