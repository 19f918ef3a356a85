using System;

namespace StretchyGame
{
    static class WorldGapCheck
    {
        public const int gapCheckBacktrack = 6;

        #region Max Horizontal Gap Length

        /// <summary>
        /// Take difficulty and momentum into account to find out the max distance the player can travel
        /// in the horizontal axis over the course of the jump.
        /// </summary>
        public static int MaxHorizontalGapLength(int difficulty, bool hasMomentum)
        {
            // Table: below 1 gives 3; no momentum or below 6 gives 4; 6 to 7 gives 5; 8 and up
            // gives 6.
            if (difficulty < 1)
                return 3;
            if (!hasMomentum || difficulty < 6)
                return 4;
            if (difficulty < 8)
                return 5;
            return 6;
        }

        #endregion

        #region World Analysis

        /// <summary>
        /// Check if a gap whose height difference and horizontal length are correspondingly
        /// <paramref name="dy"/> and <paramref name="dx"/> is crossable.
        /// </summary>
        /// <param name="dy">Height difference in tiles.</param>
        /// <param name="dx">Gap length in tiles.</param>
        public static bool CanCrossGap(int dx, int dy, int difficulty, bool hasMomentum)
        {
            // A backward gap is mirrored, so only forward gaps need rules.
            if (dx < 0)
            {
                dx = -dx;
                dy = -dy;
            }
            if (dy > 2)//First, you can't jump higher than this, and also padding so the player will have space to move horizontally during the jump.
                return false;
            if (dx == 1 && dy == 2 && difficulty < 3)
                return false;
            //Next, you can't jump past points that are too far away.
            if (dx > MaxHorizontalGapLength(difficulty, hasMomentum))
                return false;
            // Momentum only helps above difficulty 5.
            hasMomentum &= difficulty > 5;
            //You can't jump too high and too far.
            if (dy > (hasMomentum ? 5 : 4) - dx)
                return false;
            return true;
        }


        public static bool SharpTurnToColumn(ContinuousWorld world, int x, int difficulty, bool top)
        {
            // A rise into this column breaks momentum. Higher difficulty allows a bigger rise
            // before this returns true.
            int dy = world.Reachability(x, top) - world.Reachability(x - 1, top);
            if (difficulty < 7 && dy > 0)
                return true;
            if (difficulty < 16 && dy > 1)
                return true;
            if (dy > 2)
                return true;
            return false;
        }
        

        public static int FindGap(ContinuousWorld world, int x, int difficulty, bool top)
        {
            //If we're on the ceiling, then we don't need to go anywhere.
            int rx = world.Reachability(x, top);
            // 14 is treated as the ceiling, so the next column counts as reached.
            if (rx == ContinuousWorld.notReachable)
                return 1;
            bool hasMomentum = !SharpTurnToColumn(world, x, difficulty, top);
            for (int dx = 1; dx <= 6; dx++)
            {
                int limit = world.ReachabilityTop(x + dx);
                // For the bottom path a column counts only as high as the lower of its two
                // reachabilities.
                if (!top) limit = Math.Min(limit, world.ReachabilityBottom(x + dx));
                int dy = limit - rx;
                //If this col can be crossed, we return it.
                if (CanCrossGap(dx, dy, difficulty, hasMomentum))
                    return dx;
            }
            // 0 means no column within 6 is crossable.
            return 0;
        }

        #endregion

        #region World Manipulation

        public static int FixGapCrossability(ContinuousWorld world, int x, int difficulty)
        {
            int dx = FindGap(world, x, difficulty, true);
            if (dx > 0)
                return dx;

            bool hasMomentum = !SharpTurnToColumn(world, x, difficulty, true);

            // Next's upper bound is exclusive, so dx is max-2 to max. Example: max 4 gives 2, 3 or
            // 4.
            int maxDx = MaxHorizontalGapLength(difficulty, hasMomentum) + 1;
            int minDx = maxDx - 3;
            dx = Game1.RNG.Next(minDx, maxDx);

            int nx = x + dx;
            int minY = world.PathBottom(nx) + 2;
            // y runs from minY to 6, then drops until the jump is crossable.
            int y = Game1.RNG.Next(minY, ContinuousWorld.sliceHeightTiles);

            int rx = world.ReachabilityTop(x); 

            while (y >= minY && !CanCrossGap(dx, y - rx, difficulty, hasMomentum))
            {
                y--;
            }

            if (y < minY)
            {
                // Fallback: a tile 1 or 2 columns ahead, just above the path.
                dx = Game1.RNG.Next(1, 3);
                nx = x + dx;
                y = world.PathBottom(nx) + 2;
            }

            world.SetTile(nx, y);
            return dx;
        }

        public static void FixGapCrossability(ContinuousWorld world,
            int beginX, int endX, int difficulty)
        {
            // Both ends move back 6 columns, so the 6 columns before beginX are rechecked.
            beginX -= gapCheckBacktrack;
            endX -= gapCheckBacktrack;
            beginX = Math.Max(world.WorldBeginX, beginX);
            for (int x = beginX; x < endX; )
            {
                // Every branch returns at least 1, so this loop always advances.
                x += FixGapCrossability(world, x, difficulty);
            }
        }


        public static int FixBottomEscapability(ContinuousWorld world, int x, int difficulty)
        {
            int dx = FindGap(world, x, difficulty, false);
            if (dx > 0)
                return dx;

            bool hasMomentum = !SharpTurnToColumn(world, x, difficulty, false);

            dx = hasMomentum ? 3 : 2;
            // Searches down from the farthest column for one whose top isn't at 14.
            for (; dx > 0; dx--)
            {
                //We have to be sure to anchor hanging on the ground. These are too hard to pre-swing-launch over.
                if (world.ReachabilityTop(x + dx) != ContinuousWorld.notReachable) break;
            }

            if (dx <= 0)
            {
                // Without momentum dx falls to 1 to 2 instead of 2 to 3.
                dx = Game1.RNG.Next(2, 4);
                if (!hasMomentum)
                    dx--;
                world.SetTile(x + dx, 6);

                if (FindGap(world, x, difficulty, false) > 0)
                    return dx;
            }

            //The first row that can form a path to meet x is:
            int y = world.ReachabilityBottom(x) + 2;
            //We can't envelop the level start, so we avoid at least 3 units of margin at the bottom.
            //We can assert that y must be set above the bottom, because of the way ContinuousWorld works.
            //We don't need to check this. I checked it anyway.
            for (; y > 6; y--) ;

            // The loop above caps y at 6.
            world.SetTile(x + dx, y, false);
            return dx;
        }

        public static void FixBottomEscapability(ContinuousWorld world,
            int beginX, int endX, int difficulty)
        {
            beginX -= gapCheckBacktrack;
            endX -= gapCheckBacktrack;
            beginX = Math.Max(world.WorldBeginX, beginX);
            for (int x = beginX; x < endX; )
            {
                x += FixBottomEscapability(world, x, difficulty);
            }
        }

        #endregion

    }
}
