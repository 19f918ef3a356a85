/*
 * Accumulates elapsed time in caller-chosen units and reports true at most once per time the delay
 * is exceeded.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    /// <summary>
    /// A simple timer that reports once when the accumulated elapsed time exceeds the delay amount.
    /// </summary>
    internal class Timer
    {
        int totalElapsedTime = 0;
        int delayAmount = 0;

        public Timer(int delayAmount)
        {
            this.delayAmount = delayAmount;
        }

        public void Update(int elapsedTime)
        {
            totalElapsedTime += elapsedTime;
        }

        /// <summary>
        /// Reading this property resets the count when it returns true. The comparison is strict:
        /// with delayAmount 100, totals of 100 give false and 101 gives true, then counting
        /// restarts from zero.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (totalElapsedTime > delayAmount)
                {
                    totalElapsedTime = 0;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Clears the accumulated time without reporting, so a full delay must pass again.
        /// </summary>
        public void ResetTimer()
        {
            totalElapsedTime = 0;
        }
    }
}
