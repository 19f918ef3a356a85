/*
 * A single grass sprite placed at Position whose dead zone follows its texture. The DeadZone
 * getter rewrites the inherited deadZone object each time it is read. It takes the centre from
 * Position and the radius from half the texture's larger side, or from Radius when no texture is
 * set.
 */
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    public class GrassGameAsset : GameAsset
    {
        public Vector2 Position;
        public float Radius;

        public override DeadZone DeadZone
        {
            get
            {
                deadZone.Origin = Position;

                if (texture != null)
                {
                    if (texture.Width >= texture.Height)
                    {
                        deadZone.Radius = texture.Width / 2;
                    }
                    else
                    {
                        deadZone.Radius = texture.Height / 2;
                    }
                }
                else
                {
                    deadZone.Radius = Radius;
                }

                return deadZone;
            }
        }

        public GrassGameAsset(GameAssetManager gameAssetManager)
            : base(gameAssetManager)
        {
            Initialize();
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The origin is the texture centre, so Position marks the middle of the sprite;
            // integer halving drops half a pixel on odd sizes.
            spriteBatch.Draw(texture, Position, null, Color.White, 0f, new Vector2(texture.Width / 2, texture.Height / 2),
                1f, SpriteEffects.None, 0.55f);
            base.Draw(spriteBatch);
        }
    }
}
