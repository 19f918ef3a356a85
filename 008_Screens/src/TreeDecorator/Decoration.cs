/*
 * Abstract base for tree decorations: the constructor stores an integer graphic id that
 * GetGraphicId returns unchanged, and subclasses must supply updating and drawing with a
 * TimeTracker, show and hide transitions, checks for being fully shown or hidden, and a position.
 */
using Microsoft.Xna.Framework;

namespace TreeDecorator
{
    /* Abstract class for tree decorations. Holds generic variables used in all the decorations
     */
    public abstract class Decoration
    {
        protected const int GROW_TIME = 300;
        protected const float SINE_STOP = 2.0700002f;

        protected int m_iGraphicId;

        public abstract void Update(TimeTracker gameTime);
        public abstract void Draw(TimeTracker gameTime);
        public abstract void Show();
        public abstract void Hide();

        public abstract bool IsFullyHidden();
        public abstract bool IsFullyShown();
        public abstract Vector2 GetPosition();

        public Decoration(int graphicId)
        {
            m_iGraphicId = graphicId;
        }

        public int GetGraphicId()
        {
            return m_iGraphicId;
        }
    }
}
