using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Makes sprites from the game's textures and draws the sprites queued since the last Draw,
    /// lowest depth first, then the queued text.
    /// </summary>
    public static class SpriteManager
    {
        private static ContentManager s_content;
        private static List<RenderSprite> s_queue = new List<RenderSprite>();

        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            s_content = content;
            s_queue.Clear();
        }

        /// <summary>
        /// A sprite of the whole texture.
        /// </summary>
        public static RenderSprite GetSprite(string texture, Vector2 position, float depth)
        {
            Texture2D t = s_content.Load<Texture2D>(texture);
            return new RenderSprite(t, t.Bounds, position, depth);
        }

        /// <summary>
        /// A sprite of one rectangle of the texture.
        /// </summary>
        public static RenderSprite GetSprite(string texture, Rectangle source, Vector2 position, float depth)
        {
            return new RenderSprite(s_content.Load<Texture2D>(texture), source, position, depth);
        }

        internal static void Queue(RenderSprite sprite)
        {
            s_queue.Add(sprite);
        }

        /// <summary>
        /// Draws into the sprite batch that the game has begun. Sprites of equal depth keep the
        /// order they were queued in.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            SpriteBatch batch = SceneRenderer.SpriteBatch;
            bool additive = false;
            foreach (RenderSprite s in s_queue.OrderBy(s => s.Depth))
            {
                if (s.BlendAdditive != additive)
                {
                    additive = s.BlendAdditive;
                    batch.End();
                    if (additive)
                    {
                        batch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                    }
                    else
                    {
                        batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    }
                }
                s.Render(batch);
            }
            if (additive)
            {
                batch.End();
                batch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            }
            s_queue.Clear();
            SceneRenderer.DrawStrings();
        }
    }
}
