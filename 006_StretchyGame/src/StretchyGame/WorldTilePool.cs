/*
 * Recycles world tiles: released tiles wait in a pending stack, still in the physics simulator,
 * until ProcessPending detaches them into the reusable pool, and Pop prefers pending, then pooled,
 * then new tiles.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;

namespace StretchyGame
{
    class WorldTilePool
    {

        private Stack<WorldTile> tilePool = new Stack<WorldTile>();
        private Stack<WorldTile> pendingTiles = new Stack<WorldTile>();

        public WorldTilePool()
        {
        }

        public void Push(WorldTile tile)
        {
            if (tile != null)
            {
                pendingTiles.Push(tile);
            }
        }

        public WorldTile Pop(PhysicsSimulator physics)
        {
            if (pendingTiles.Count > 0)
            {
                // A pending tile was never removed from the simulator, so it is returned without
                // being added again.
                return pendingTiles.Pop();
            }

            WorldTile tile;
            if (tilePool.Count > 0)
            {
                tile = tilePool.Pop();
            }
            else
            {
                tile = new WorldTile();
            }

            tile.AddToPhysicsSimulator(physics);
            return tile;
        }

        public void ProcessPending(PhysicsSimulator physics)
        {
            while (pendingTiles.Count > 0)
            {
                WorldTile tile = pendingTiles.Pop();
                // Physics removal happens only here, not in Push.
                tile.RemoveFromPhysicsSimulator(physics);
                tilePool.Push(tile);
            }
        }
    }
}
