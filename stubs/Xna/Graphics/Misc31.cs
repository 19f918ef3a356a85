// Stand-in for XNA 3.1 members outside graphics that MonoGame (the XNA 4.0 API) does not
// have: Color.TransparentBlack (4.0's Color.Transparent), GameTime's real-time clocks (4.0
// keeps one clock: the game time) and the Xbox's Thread.SetProcessorAffinity (the desktop
// leaves threads to the system, so it does nothing).
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    public static class Misc31
    {
        extension(Color)
        {
            public static Color TransparentBlack
            {
                get { return Color.Transparent; }
            }
        }

        extension(GameTime gameTime)
        {
            public TimeSpan ElapsedRealTime
            {
                get { return gameTime.ElapsedGameTime; }
            }

            public TimeSpan TotalRealTime
            {
                get { return gameTime.TotalGameTime; }
            }
        }

        extension(Thread thread)
        {
            public void SetProcessorAffinity(params int[] hardwareThreads)
            {
            }
        }
    }
}
