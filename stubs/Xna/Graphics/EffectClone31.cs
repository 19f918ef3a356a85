// Stand-in for XNA 3.1's Effect.Clone(GraphicsDevice), which MonoGame (the XNA 4.0 API) has
// without the device: a clone is made on the effect's own device.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class EffectClone31
    {
        extension(Effect effect)
        {
            public Effect Clone(GraphicsDevice device)
            {
                return effect.Clone();
            }
        }
    }
}
