// Stand-in for XNA 3.1's Effect.Begin/End, EffectPass.Begin/End, Effect.CommitChanges and
// Effect.Clone(device), which MonoGame (the XNA 4.0 API) does not have. In 4.0 a pass is
// applied once its parameters are set: EffectPass.Begin applies the pass, CommitChanges
// applies it again after parameters changed inside it, and Effect.Begin/End and EffectPass.End
// have nothing to do. A 4.0 clone stays on its effect's device.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class Effect31
    {
        /// <summary>The pass begun last and not yet ended, which CommitChanges applies again.</summary>
        static EffectPass s_currentPass;

        extension(Effect effect)
        {
            public void Begin()
            {
            }

            public void Begin(SaveStateMode saveStateMode)
            {
            }

            public void End()
            {
            }

            public Effect Clone(GraphicsDevice device)
            {
                return effect.Clone();
            }

            public void CommitChanges()
            {
                if (s_currentPass != null)
                    s_currentPass.Apply();
            }
        }

        extension(EffectPass pass)
        {
            public void Begin()
            {
                s_currentPass = pass;
                pass.Apply();
            }

            public void End()
            {
                s_currentPass = null;
            }
        }
    }
}
