/*
 * Counts DrawCall invocations and, once more than a second of game time has built up, publishes
 * that count as the frame rate and starts counting again.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiveFen.Tools
{
    public class MiveFen_FPSCounter
    {
        private int m_frameCounter;
        private int m_frameRate;
        TimeSpan m_elapsedTime = TimeSpan.Zero;

        public void Update(GameTime gameTime)
        {
            m_elapsedTime += gameTime.ElapsedGameTime;
            if (m_elapsedTime <= TimeSpan.FromSeconds(1))
            {
                return;
            }
            // Subtracting one second instead of resetting keeps the leftover time. For example,
            // 1.02 s becomes 0.02 s toward the next second. FPS reads "0" until the first second
            // has passed.
            m_elapsedTime -= TimeSpan.FromSeconds(1);
            m_frameRate = m_frameCounter;
            m_frameCounter = 0;
        }

        public void DrawCall()
        {
            m_frameCounter++;
        }

        public string FPS
        {
            get { return m_frameRate.ToString(); }
        }
    }
}
