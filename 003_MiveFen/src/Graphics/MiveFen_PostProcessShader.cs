/*
 * Base type for a post-process pass that holds an Effect and a Remove flag, with virtual Init,
 * Update and PerformPostProcess hooks that do nothing until a subclass overrides them.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiveFen.Graphics
{
    public class MiveFen_PostProcessShader
    {
        private Effect m_effect;
        private bool m_remove;

        public Effect Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }
        public bool Remove
        {
            get { return m_remove; }
            set { m_remove = value; }
        }

        /// <summary>
        /// Init runs from this constructor, so an override executes before the subclass constructor
        /// body.
        /// </summary>
        public MiveFen_PostProcessShader()
        {
            Init();
        }

        public virtual void Init()
        { }

        public virtual void Update(Microsoft.Xna.Framework.GameTime gameTime)
        { }

        public virtual void PerformPostProcess()
        { }

    }
}
