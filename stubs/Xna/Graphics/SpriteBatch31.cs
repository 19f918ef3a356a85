// Stand-in for XNA 3.1's SpriteBlendMode, SaveStateMode and the SpriteBatch.Begin overloads
// that take them, which MonoGame (the XNA 4.0 API) does not have. Each hands on to the 4.0
// Begin: AlphaBlend to BlendState.NonPremultiplied (3.1 sprites were not premultiplied),
// Additive to BlendState.Additive, None to BlendState.Opaque. SaveStateMode.SaveState cannot
// be kept (MonoGame's End has no hook): the states SpriteBatch sets stay set after End.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    public static class SpriteBatch31
    {
        internal static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.AlphaBlend: return BlendState.NonPremultiplied;
                case SpriteBlendMode.Additive: return BlendState.Additive;
                default: return BlendState.Opaque;
            }
        }

        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode), null, null, null, null, transformMatrix);
            }
        }
    }
}
