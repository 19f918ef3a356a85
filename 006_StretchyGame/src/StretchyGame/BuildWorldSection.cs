/*
 * Writes tiles and path-bottom values into the column range [beginX,endX) of a world seven rows
 * tall, rows 0 to 6. Some layouts are fixed: empty, a floor and ceiling, or an opening room with a
 * wall and ledges. The random layout continues the path from the column before beginX and scatters
 * blocks off it.
 */
namespace StretchyGame
{
    static class BuildWorldSection
    {
        const int beginY = 0;
        const int endY = 7;

        public static void ClearSection(ContinuousWorld world, int beginX, int endX)
        {
            for (var x = beginX; x < endX; ++x)
            {
                world.ClearColumn(x);
                world.SetPathBottom(x, beginY);
            }
        }

        public static void CeilingAndFloor(ContinuousWorld world, int beginX, int endX)
        {
            for (var x = beginX; x < endX; ++x)
            {
                world.SetPathBottom(x, beginY + 1);
                world.SetTile(x, beginY);
                world.SetTile(x, endY - 1);
            }
        }

        public static void OpeningRoom(ContinuousWorld world, int beginX, int endX)
        {
            CeilingAndFloor(world, beginX, endX);

            // The wall fills rows 1 to 5, between floor and ceiling, in the first column.
            for (var y = beginY+1; y < endY-1; ++y)
            {
                world.SetTile(beginX, y);
            }

            world.SetTile(endX - 7, beginY + 3);
            world.SetTile(endX - 6, beginY + 3);
            world.SetTile(endX - 4, beginY + 4);
            world.SetTile(endX - 3, beginY + 4);
            world.SetTile(endX - 2, beginY + 4);
        }

        public static void RandomWithPath(ContinuousWorld world, int beginX, int endX, int difficulty)
        {
            var blocksInColumn = DifficultyInfo.RandomBlocksInColumns(endX - beginX, difficulty);

            // Starts from the previous column's path bottom so the new section joins the existing
            // one.
            var path = world.PathBottom(beginX - 1);

            for (var x = beginX; x < endX; ++x)
            {
                var col = path;
                // Outcome 0 steps down, 1 steps up, and 2 or 3 keep the height. A down step at row
                // 0 becomes up and an up step at row 4 becomes down, so a path starting within 0
                // to 4 stays there.
                var pathDirection = Game1.RNG.Next(4);

                switch (pathDirection)
                {
                    case 0: col = col > beginY ? col - 1 : col + 1; break;
                    case 1: col = col < endY - 3 ? col + 1 : col - 1; break;
                }

                world.SetPathBottom(x, col);
                path = col;
            }

            for (var i = 0; i < blocksInColumn; ++i)
            {
                var col = Game1.RNG.Next(beginX, endX);

                var pathMin = world.PathSurroundMinBottom(col);
                var pathMax = world.PathSurroundMaxBottom(col);
                var pathSpan = pathMax - pathMin + 2;
                var columnFreeSlots = endY - pathSpan;

                if (pathMin != beginY)
                {
                    --columnFreeSlots;
                }

                var blockCandidates = (columnFreeSlots);

                // Next over one and a half times the count, taken modulo the count, makes the low
                // remainders twice as likely and so favours the higher rows; e.g. with 4
                // candidates, rows 3 and 2 each get 2/6 and rows 1 and 0 get 1/6.
                var row = blockCandidates - 1 - (Game1.RNG.Next(blockCandidates + blockCandidates / 2) % blockCandidates);

                if (pathMin != beginY)
                {
                    ++row;
                }

                // Rows at or above the lowest nearby path bottom are moved past the path span, so
                // the block lands outside the path.
                if (row >= pathMin)
                {
                    row += pathSpan;
                }

                if (difficulty >= 0 || row >= world.PathBottom(col))
                {
                    world.SetTile(col, row);
                }
            }
        }
    }
}
