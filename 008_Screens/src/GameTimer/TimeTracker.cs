// The screens and decorations name TimeTracker without importing GameTimer.
global using GameTimer;

using Microsoft.Xna.Framework;

namespace GameTimer
{
    /// <summary>
    /// Holds the time of the last Update or Draw step in the two forms the game reads.
    /// </summary>
    public class TimeTracker
    {
        private int m_iElapsedMilli;
        private float m_fFractionOfSecond;

        /// <summary>
        /// Takes the step's elapsed game time.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            m_iElapsedMilli = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            m_fFractionOfSecond = (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Whole milliseconds of the last step.
        /// </summary>
        public int ElapsedMilli
        {
            get { return m_iElapsedMilli; }
        }

        /// <summary>
        /// The last step in seconds.
        /// </summary>
        public float FractionOfSecond
        {
            get { return m_fFractionOfSecond; }
        }
    }
}
