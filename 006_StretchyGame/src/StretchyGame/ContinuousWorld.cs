/*
 * Keeps a horizontally scrolling tile world as a ring of four slices. Each slice is a 12-by-7 grid
 * of pooled block or girder tiles, plus per-column path and reachability data. A global tile
 * column is mapped to a slice by subtracting WorldBeginX, which comes from slices[0]'s position,
 * so the array must stay ordered left to right. SetupPhysics must run before anything reads the
 * slices, because it creates them and builds an opening room and random terrain. When FocusOn
 * passes the left bound of slice 1 or the right bound of slice 2, Update moves one slice from one
 * end to the other and adjusts difficulty from how fast the focus moved. After that it lets the
 * pools process their pending work.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;

using Obbenix.Geometry;
using Obbenix.Graphics;


namespace StretchyGame
{
	internal class ContinuousWorld
	{
		//any coordinates tagged as xx or yy are world coordinate floats, not integers
		//any x/y coordinates are X and Y integer counts

		public const float tileSize = 112;
		/// <summary>
		/// sliceWidth is 112 * 12 = 1344 world units and sliceHeight is 112 * 7 = 784.
		/// </summary>
		public const int sliceHeightTiles = 7;
		public const int sliceWidthTiles = 12;
		public const float sliceWidth = tileSize * sliceWidthTiles;
		public const float sliceHeight = tileSize * sliceHeightTiles;

		/// <summary>
		/// Four slices are resident at once, so 4 * 12 = 48 columns are addressable.
		/// </summary>
		public const int sliceCount = 4;
		public const int lastSlice = sliceCount - 1;

		public const int worldWidthTiles = sliceWidthTiles * sliceCount;

		public const int pathHeightTiles = 2;
		public const int pathBottomMin = 0;
		public const int pathBottomMax = 5;
		/// <summary>
		/// Sentinel meaning no reachable tile in a column. At 14 it lies past every row index 0..6.
		/// </summary>
		public const int notReachable = sliceHeightTiles * 2;

		public static Vector2 PlayerStartPosition {
			get { return new Vector2(0, -224); }
		}

		private FarseerGames.FarseerPhysics.PhysicsSimulator physics;

		public ContinuousWorld(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			this.physics = physics;
		}

		/// <summary>
		/// Blocks and girders come from separate pools, capped at 60 and 10. Cleared tiles go back
		/// through ReturnToPool.
		/// </summary>
		private PhysicsObjectPool<WorldBlock> blockPool = new PhysicsObjectPool<WorldBlock>
		(
			() => new WorldBlock(), maxCount: 60
		);

		private PhysicsObjectPool<WorldGirder> girderPool = new PhysicsObjectPool<WorldGirder>
		(
			() => new WorldGirder(), maxCount: 10
		);

		private WorldSlice[] slices = new WorldSlice[sliceCount];

		/// <summary>
		/// Dispatches on the concrete tile type. A tile that is neither a block nor a girder is not
		/// pushed anywhere.
		/// </summary>
		private void ReturnToPool(WorldTile tile)
		{
		    if (tile is WorldBlock)
		    {
			blockPool.Push((WorldBlock)tile);
		    }
		    else if (tile is WorldGirder)
		    {
			girderPool.Push((WorldGirder)tile);
		    }
		}

		/// <summary>
		/// Lets each pool process its pending work against the simulator. It is called at the end
		/// of Update and from ClearPhysics.
		/// </summary>
		private void ProcessPools()
		{
			blockPool.ProcessPending(physics);
			girderPool.ProcessPending(physics);
		}

		/// <summary>
		/// Shifts a column index by whole slices. For example, x = 5 with sliceDelta = -2 gives 5 -
		/// 24 = -19.
		/// </summary>
		public static int RebaseXCoordinate(int x, int sliceDelta)
		{
			return x + sliceDelta * sliceWidthTiles;
		}

		public int WorldBeginX {
			// The first column of slices[0] is the left edge of the addressable range. With
			// SlicePosition -1 this is -12, and WorldEndX is (-1 + 4) * 12 = 36, one past the last
			// column.
			get { return slices[0].SlicePosition * sliceWidthTiles; }
		}
		public int WorldEndX
		{
			get { return (slices[0].SlicePosition + sliceCount) * sliceWidthTiles; }
		}

		private int SliceBeginX(int i)
		{
			return slices[i].SlicePosition * sliceWidthTiles;
		}
		private int SliceEndX(int i)
		{
			return (slices[i].SlicePosition + 1) * sliceWidthTiles;
		}

		/// <summary>
		/// Assumes x is addressable. With WorldBeginX = -12, x = 13 gives 25 / 12 = slice 2, and
		/// InnerIndexOf gives 25 % 12 = inner column 1. A column left of WorldBeginX would give a
		/// negative offset, which is why readers check AddressableXCoordinate first.
		/// </summary>
		private int SliceIndexOf(int x)
		{
			var tmp = x - WorldBeginX;
			return tmp/sliceWidthTiles;
		}

		private int InnerIndexOf(int x)
		{
			var tmp = x - WorldBeginX;
			return tmp % sliceWidthTiles;
		}

		[System.Diagnostics.Conditional("DEBUG")]
		private void ValidateXCoordinate(int x)
		{
		}

		public bool AddressableXCoordinate(int x)
		{
			return x >= WorldBeginX && x < WorldEndX;
		}

		public bool AddressableCoordinate(int x, int y)
		{
			return AddressableXCoordinate(x) && y >= 0 && y < sliceHeightTiles;
		}

		/// <summary>
		/// World space puts column 0's left edge at -sliceWidth / 2 = -672 and row 0's edge at
		/// -392. Tile (1, 2) therefore has min corner (-560, -168).
		/// </summary>
		public Vector2 TileMinCorner(int x, int y)
		{
			var xx = -sliceWidth / 2 + x * tileSize;
			var yy = -sliceHeight / 2 + y * tileSize;
			return new Vector2(xx, yy);
		}

		public Vector2 TileMaxCorner(int x, int y)
		{
			var xx = -sliceWidth / 2 + (x + 1) * tileSize;
			var yy = -sliceHeight / 2 + (y + 1) * tileSize;
			return new Vector2(xx, yy);
		}

		/// <summary>
		/// Column 0's center is -672 + 56 = -616.
		/// </summary>
		public float ColumnCenter(int x)
		{
			var xx = -sliceWidth / 2 + (x + 0.5f) * tileSize;
			return xx;
		}

		public float RowCenter(int y)
		{
			var yy = -sliceHeight / 2 + (y + 0.5f) * tileSize;
			return yy;
		}

		public Vector2 TileCenter(int x, int y)
		{
			return new Vector2(ColumnCenter(x), RowCenter(y));
		}

		/// <summary>
		/// Inverse of ColumnCenter. Floor keeps negative positions correct: xx = -700 gives
		/// floor(-28 / 112) = -1, not 0.
		/// </summary>
		public int ColumnAt(float xx)
		{
			return (int)Math.Floor((xx + sliceWidth / 2) / tileSize);
		}

		public Vector2 CurrentWorldMinCorner
		{
			get { return TileMinCorner(WorldBeginX, 0); }
		}

		/// <summary>
		/// Takes the min corner of the column and row just past the end, which equals the max
		/// corner of the last tile.
		/// </summary>
		public Vector2 CurrentWorldMaxCorner
		{
			get { return TileMinCorner(WorldEndX, sliceHeightTiles); }
		}

		public AABB WorldBoundingBox
		{
			get { return new AABB(CurrentWorldMinCorner, CurrentWorldMaxCorner); }
		}

		public int PathBottom(int x)
		{
			// Columns outside the resident slices report path bottom 0.
			return AddressableXCoordinate(x) ? slices[SliceIndexOf(x)].pathBottom[InnerIndexOf(x)] : 0;
		}

		public int PathSurroundMinBottom(int x)
		{
			// Takes the lowest path bottom over x and its addressable neighbours. Bottoms 3, 1, 4
			// at x-1, x, x+1 give 1 here, and 4 from PathSurroundMaxBottom.
			int output = PathBottom(x);
			if (AddressableXCoordinate(x + 1))
			{
				output = Math.Min(output, PathBottom(x + 1));
			}
			if (AddressableXCoordinate(x - 1))
			{
				output = Math.Min(output, PathBottom(x - 1));
			}
			return output;
		}

		public int PathSurroundMaxBottom(int x)
		{
			int output = PathBottom(x);
			if (AddressableXCoordinate(x + 1))
			{
				output = Math.Max(output, PathBottom(x + 1));
			}
			if (AddressableXCoordinate(x - 1))
			{
				output = Math.Max(output, PathBottom(x - 1));
			}
			return output;
		}

		public int ReachabilityTop(int x)
		{
			// Columns outside the resident slices count as having nothing reachable.
			return AddressableXCoordinate(x) ? slices[SliceIndexOf(x)].reachabilityTop[InnerIndexOf(x)] : notReachable;
		}

		public int ReachabilityBottom(int x)
		{
			return AddressableXCoordinate(x) ? slices[SliceIndexOf(x)].reachabilityBottom[InnerIndexOf(x)] : notReachable;
		}

		public int Reachability(int x, bool top)
		{
			return (!top) ? ReachabilityBottom(x) : ReachabilityTop(x);
		}

		/// <summary>
		/// True when a tile of either kind fills the cell. Out-of-range cells report false.
		/// </summary>
		public bool GetTile(int x, int y)
		{
			return AddressableCoordinate(x, y) && slices[SliceIndexOf(x)].tiles[InnerIndexOf(x), y] != null;
		}

		public bool IsGirderAt(int x, int y)
		{
			return AddressableCoordinate(x, y) && slices[SliceIndexOf(x)].tiles[InnerIndexOf(x), y] as WorldGirder != null;
		}

		/// <summary>
		/// Returns the occupying tile's own AABB. An empty or out-of-range cell gets a tile-sized
		/// box at the cell center instead.
		/// </summary>
		public AABB GetAABBFor(int x, int y)
		{
			if (AddressableCoordinate(x, y))
			{
				var tile = slices[SliceIndexOf(x)].tiles[InnerIndexOf(x), y];
				if (tile != null)
				{
					return tile.AABB;
				}
			}

			return AABB.CreateBySize(TileCenter(x, y), new Vector2(tileSize));
		}

		/// <summary>
		/// Returns the random value stored when the tile was set, or 0 for an empty cell.
		/// </summary>
		public int GetTileTexture(int x, int y)
		{
			return GetTile(x, y) ? slices[SliceIndexOf(x)].tiles[InnerIndexOf(x), y].texture : 0;
		}

		public bool PreventAI
		{
			get
			{
				// True while any resident slice is flagged, such as the opening room; shifting
				// clears the flag on the reused slice.
				return slices.Any(s => s.preventAI);
			}
		}

		/// <summary>
		/// Unlike SetTile and ClearTile, this neither checks the coordinate nor recalculates
		/// reachability, so x must be addressable.
		/// </summary>
		public void SetPathBottom(int x, int y)
		{
			slices[SliceIndexOf(x)].pathBottom[InnerIndexOf(x)] = y;
		}

		public void SetTile(int x, int y)
		{
			SetTile(x, y, true);
		}

		public void SetTile(int x, int y, bool block)
		{
			if (!AddressableCoordinate(x, y))
			{
				return;
			}

			var slice = slices[SliceIndexOf(x)];
			var innerIndex = InnerIndexOf(x);

			// An occupied cell is left alone, so setting a girder over a block keeps the block.
			if (slice.tiles[innerIndex, y] == null)
			{
				// The popped tile gets its grid coordinates, world center and a random texture
				// value. The column's reachability is then recomputed because a filled cell can
				// change it.
				slice.tiles[innerIndex, y] = block ? blockPool.Pop(physics) : (WorldTile)girderPool.Pop(physics);
				slice.tiles[innerIndex, y].X = x;
				slice.tiles[innerIndex, y].Y = y;
				slice.tiles[innerIndex, y].Position = TileCenter(x, y);
				slice.tiles[innerIndex, y].texture = Game1.RNG.Next();
				slice.RecalcReachability(innerIndex);
			}
		}

		public void ClearTile(int x, int y)
		{
			if (!AddressableCoordinate(x, y))
			{
				return;
			}

			var slice = slices[SliceIndexOf(x)];
			var innerIndex = InnerIndexOf(x);

			if (slice.tiles[innerIndex, y] != null)
			{
				// The tile goes back to its pool before the cell is nulled, then the column's
				// reachability is recomputed.
				ReturnToPool(slice.tiles[innerIndex, y]);
				slice.tiles[innerIndex, y] = null;
				slice.RecalcReachability(innerIndex);
			}
		}

		public void ClearColumn(int x)
		{
			// Empties every row of one column and returns its tiles to their pools. It resets the
			// path bottom to pathBottomMin and both reachability entries to notReachable. There is
			// no range check, so x must be addressable.
			var slice = slices[SliceIndexOf(x)];
			var innerIndex = InnerIndexOf(x);
			for (int y = 0; y < sliceHeightTiles; y++)
			{
				if (slice.tiles[innerIndex, y] != null)
				{
					ReturnToPool(slice.tiles[innerIndex, y]);
					slice.tiles[innerIndex, y] = null;
				}
				slice.pathBottom[innerIndex] = pathBottomMin;
				slice.reachabilityTop[innerIndex] = notReachable;
				slice.reachabilityBottom[innerIndex] = notReachable;
			}
		}

		/// <summary>
		/// Moves every slice by sliceDelta and recomputes each stored tile's X and world center
		/// from its new global column; Y is unchanged. Array order is kept, so WorldBeginX moves by
		/// sliceDelta * 12 columns.
		/// </summary>
		public void Rebase(int sliceDelta)
		{
			//rebase all the slice positions
			for (int i = 0; i < slices.Length; ++i)
			{
				slices[i].SlicePosition += sliceDelta;

				//rebase all the world tiles
				for(int iX = 0; iX < sliceWidthTiles; ++iX)
				{
					for(int iY = 0; iY < sliceHeightTiles; ++iY)
					{
						if (slices[i].tiles[iX, iY] != null)
						{
							// Global column after the move; for example, iX = 3 in slice position
							// 2 gives 27.
							var x = iX + slices[i].SlicePosition * sliceWidthTiles;
							var y = iY;
							slices[i].tiles[iX, iY].Position = TileCenter(x, y);
							slices[i].tiles[iX, iY].X = x;
						}
					}
				}
			}
		}

		/// <summary>
		/// Interpolates the path height at xx between the center of its column and the center of
		/// the neighbour on the same side. Each point is offset 56 in Y from the path-bottom tile.
		/// For example, xx = -600 is in column 0 (center -616); with bottoms 0 and 1 the points are
		/// (-616, -280) and (-504, -168), the slope is 1, and the result is -264.
		/// </summary>
		public float PathCenter(float xx)
		{
			var pathOffset = new Vector2(0, +56);
			int columnL = ColumnAt(xx);
			Vector2 pL = TileCenter(columnL, PathBottom(columnL)) + pathOffset;
			//hack: can't just go one to the left because of edge cases
			//mayb-hack: we handle wide lines now; don't know if this is still necessary
			int columnR = xx < ColumnCenter(columnL) ? columnL - 1 : columnL + 1;
			Vector2 pR = TileCenter(columnR, PathBottom(columnR)) + pathOffset;
			var slope = (pR.Y - pL.Y) / (pR.X - pL.X);
			var x0 = xx - pL.X;
			var y0 = x0 * slope;
			var yy = pL.Y + y0;
			return yy;
		}

		//where the focus is for the sake of world placement
		//behaves somewhat like a camera target position
		public float FocusOn { get; set; }

		/// <summary>
		/// Slices are created once and placed at positions -1..2, so the range spans columns
		/// -12..35. Slice 0 is only cleared, slice 1 gets the opening room with AI blocked, and
		/// slices 2 and 3 get random terrain at difficulty -1.
		/// </summary>
		public void SetupPhysics(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			// Resets timers and difficulty so a restarted run begins at startDifficulty.
			ResetDifficulty();

			//some of these slices will be empty
			for (int i = 0; i < slices.Length; ++i)
			{
				if (slices[i] == null)
				{
					slices[i] = new WorldSlice(this);
				}
				slices[i].SlicePosition = i - 1;
			}

			BuildWorldSection.ClearSection(this, WorldBeginX, WorldEndX);

			BuildWorldSection.OpeningRoom(this, SliceBeginX(1), SliceEndX(1));
			slices[1].preventAI = true;
			SetupRandomSection(SliceBeginX(2), SliceEndX(3), -1);
		}

		internal void ClearPhysics(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			BuildWorldSection.ClearSection(this, WorldBeginX, WorldEndX);
			ProcessPools();
		}

		private void SetupRandomSection(int beginX, int endX, int difficulty)
		{
			// Runs in the order clear, then random path terrain, then gap fixing. Bottom
			// escapability is patched only at difficulty 0 or higher, so the -1 used at setup
			// skips it.
			BuildWorldSection.ClearSection(this, beginX, endX);
			BuildWorldSection.RandomWithPath(this, beginX, endX, difficulty);
			WorldGapCheck.FixGapCrossability(this, beginX, endX, difficulty);

			//it can impact the AI if we remove the escapabilty patch when paranoid
			if(difficulty >= 0)
			{
				WorldGapCheck.FixBottomEscapability(this, beginX, endX, sliceHeightTiles);
			}
		}

		/// <summary>
		/// Rotates the array left and moves the old leftmost slice to the right end, four positions
		/// on. Positions -1, 0, 1, 2 become 0, 1, 2, 3. The reused slice is then regenerated at the
		/// current difficulty.
		/// </summary>
		private void ShiftWorldLeft(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			//we shift all the slices to the left, and reuse the empty one on the end

			var firstSlice = slices[0];
			for (int i = 0; i < sliceCount - 1; ++i)
			{
				slices[i] = slices[i + 1];
			}
			slices[lastSlice] = firstSlice;

			firstSlice.SlicePosition += sliceCount;
			firstSlice.preventAI = false;
			SetupRandomSection(SliceBeginX(lastSlice), SliceEndX(lastSlice), Difficulty);
		}

		/// <summary>
		/// Mirrors ShiftWorldLeft, but the slice moved to the left end is only cleared, not
		/// regenerated.
		/// </summary>
		private void ShiftWorldRight(FarseerGames.FarseerPhysics.PhysicsSimulator physics)
		{
			//we shift all the slices to the right, and reuse the empty one at the zeroth index

			var lastSlice = slices[3];
			for (int i = sliceCount - 1; i != 0; --i)
			{
				slices[i] = slices[i - 1];
			}
			slices[0] = lastSlice;

			lastSlice.SlicePosition -= sliceCount;
			lastSlice.preventAI = false;
			BuildWorldSection.ClearSection(this, SliceBeginX(0), SliceEndX(0));
		}

		public void Update(Camera camera, FarseerGames.FarseerPhysics.PhysicsSimulator physics, double seconds)
		{
			// Slices 1 and 2 are the middle of the ring, so the focus must leave them before a
			// shift happens. At most one shift occurs per call.
			float leftBound = slices[1].LeftBound;
			float rightBound = slices[2].RightBound;

			// This timer is reset only on a rightward shift, so time keeps accumulating across
			// leftward shifts.
			timeSinceLastShift += seconds;

		    if (FocusOn < leftBound)
		    {
				ShiftWorldRight(physics);
		    }
		    else if (FocusOn > rightBound)
		    {
				// The time spent before this shift decides the change. Under 5 s, every second
				// such shift raises difficulty by one, up to 15. Over 8 s the advance count is
				// cleared, and over 12 s difficulty also drops by one, not below 0.
				timeOfLastShift = timeSinceLastShift;
				timeSinceLastShift = 0;

				//advance the difficulty when we rapidly move forward a couple slices
				if (timeOfLastShift < 5.0)
				{
					if (++difficultyRequest >= difficultyAdvanceStages)
					{
						difficultyRequest = 0;
						difficulty = Math.Min(difficulty + 1, maxDifficulty);
					}
				}

				//lose the request count if they moved slowly
				if(timeOfLastShift > 8.0)
				{
					difficultyRequest = startDifficulty;
				}

				//lower the difficulty if we idle for an extended time
				//(we don't want to corner them into unplayable situations)
				if(timeOfLastShift > 12.0)
				{
					difficulty = Math.Max(difficulty - 1, startDifficulty);
				}

				ShiftWorldLeft(physics);
		    }

			// Manual adjustment with the page keys, kept within 0..maxDifficulty.
			if (Input.KeyWentUp(Keys.PageUp) && difficulty < maxDifficulty) ++difficulty;
			if (Input.KeyWentUp(Keys.PageDown) && difficulty > 0) --difficulty;

			// Runs after any shift, so tiles cleared or created by it are handled in the same
			// frame.
			ProcessPools();
		}

		private const int startDifficulty = 0;
		public const int maxDifficulty = 15;
		private double timeSinceLastShift;
		private double timeOfLastShift = 10000;

		public const int difficultyAdvanceStages = 2;
		private int difficultyRequest = startDifficulty;
		public int Difficulty { get { return difficulty; } }
		private int difficulty = startDifficulty;
		
		private void ResetDifficulty()
		{
			timeSinceLastShift = 0;
			timeOfLastShift = 10000;
			difficultyRequest = startDifficulty;
			difficulty = startDifficulty;
		}

		/// <summary>
		/// Labels each slice's first and last columns at the top and bottom rows. It then draws
		/// path edges and reachability lines column by column, followed by gap markers for the
		/// current difficulty (top) and for difficulty 7 (bottom).
		/// </summary>
		public void DrawDebugOverlay(Camera camera)
		{
			//mark the current world bounds
			for (int s = 0; s < sliceCount; ++s)
			{
				var column = WorldBeginX + sliceWidthTiles * s;

				const Alignment aTop = Alignment.BottomCenter;
				const Alignment aBottom = Alignment.TopCenter;
				Game1.GlobalOverlay.Text(TileCenter(column, 0), "Slice: " + slices[s].SlicePosition, aTop);
				Game1.GlobalOverlay.Text(TileCenter(column, sliceHeightTiles - 1), "Slice: " + slices[s].SlicePosition, aBottom);

				int endColumn = column + sliceWidthTiles - 1;
				Game1.GlobalOverlay.Text(TileCenter(endColumn, 0), "Slice: " + slices[s].SlicePosition, aTop);
				Game1.GlobalOverlay.Text(TileCenter(endColumn, sliceHeightTiles - 1), "Slice: " + slices[s].SlicePosition, aBottom);
			}

			// The previous-column values start at 0 and notReachable, so the first segment runs
			// from column WorldBeginX - 1 using these defaults.
			int lastPathBottom = 0;
			int lastReachableTop = notReachable;
			int lastReachableBottom = notReachable;

			var bottomLineOffset = new Vector2(0, tileSize * 0.42f);
			for (int x = WorldBeginX; x < WorldEndX; ++x)
			{
				var y = PathBottom(x);

				Game1.GlobalOverlay.Line(Color.Black.Alpha(0.5f), TileCenter(x - 1, lastPathBottom) - bottomLineOffset, TileCenter(x, y) - bottomLineOffset);
				Game1.GlobalOverlay.Line(Color.Black.Alpha(0.5f), TileCenter(x - 1, lastPathBottom + 1) + bottomLineOffset, TileCenter(x, y + 1) + bottomLineOffset);

				lastPathBottom = y;

				var top = ReachabilityTop(x);
				var bottom = ReachabilityBottom(x);

				Game1.GlobalOverlay.Line(Color.Orange.Alpha(0.4f), TileCenter(x - 1, lastReachableTop) - bottomLineOffset, TileCenter(x, top) - bottomLineOffset);
				lastReachableTop = top;

				Game1.GlobalOverlay.Line(Color.Yellow.Alpha(0.4f), TileCenter(x - 1, lastReachableBottom) - bottomLineOffset, TileCenter(x, bottom) - bottomLineOffset);
				lastReachableBottom = bottom;
			}

			DrawGapSizes(difficulty, true);
			DrawGapSizes(7, false);

			//reach debug string
			var reachDisplay
				= "Time in last slice: " + timeOfLastShift.ToString("F1")
				+ "\nTime in this slice: " + timeSinceLastShift.ToString("F1")
				+ "\nDifficulty: " + this.Difficulty + " (Advance: " + this.difficultyRequest + ")";
			Game1.GlobalOverlay.Text(camera.WorldTarget - new Vector2(0, 300), reachDisplay, Alignment.MiddleLeft);
		}

		private void DrawGapSizes(int difficulty, bool top)
		{
			// Walks the range by jumping gap columns at a time. A non-positive gap is drawn red
			// and the walk advances by one, so the loop always ends.
			for (int baseX = WorldBeginX; baseX < WorldEndX; )
			{
				var baseY = Reachability(baseX, top);
				var gap = WorldGapCheck.FindGap(this, baseX, difficulty, top);
				var endY = Reachability(baseX + gap, top);

				var color = Color.Lime;
				if (gap <= 0)
				{
					color = Color.Red;
				}
				else if (baseY == notReachable || endY == notReachable)
				{
					// Drawn faint when either end of the gap has nothing reachable.
					color = Color.Lime.Alpha(0.2f);
				}

				var max = new Vector2(28, -28);
				var min = new Vector2(-28, -28);
				Game1.GlobalOverlay.Line(color, TileCenter(baseX, baseY) + max, TileCenter(baseX + gap, endY) + min);

				if (gap <= 0)
				{
					//something is wrong
					++baseX;
				}
				else
				{
					baseX = baseX + gap;
				}
			}
		}

		public int CurrentSlice
		{
			// Gives slice 1's position while the focus is left of its right bound, otherwise slice
			// 2's.
			get { return FocusOn < slices[1].RightBound ? slices[1].SlicePosition : slices[2].SlicePosition; }
		}

		private static Vector2 tileOutline = new Vector2(2);
		public void Draw(Camera camera, SpriteBatch sb, Texture2D tile)
		{
			sb.Begin();
			// Only columns under the camera's bounds, widened by one unit, are visited. GetTile
			// skips columns outside the resident slices.
			int firstColumn = ColumnAt(camera.WorldBounds.min.X - 1);
			int lastColumn = ColumnAt(camera.WorldBounds.max.X + 1);
			for (int x = firstColumn; x <= lastColumn; ++x)
			{
				for (int y = 0; y < sliceHeightTiles; ++y)
				{
					if (GetTile(x, y))
					{
						bool isGirder = IsGirderAt(x, y);
						// A girder is drawn as a 10-unit-tall strip shifted -51 in Y. Each tile is
						// drawn first as a black rectangle 2 units larger, then in color 2 units
						// smaller, which leaves an outline.
						Vector2 girderOffset = isGirder ? new Vector2(0, -51) : Vector2.Zero;
						Vector2 size = new Vector2(tileSize, isGirder ? 10 : tileSize);
						Color color = isGirder ? Color.Gray : Color.White;
						WorldSprite.DrawWorldSnapped(sb, tile, camera, TileCenter(x, y) + girderOffset, Alignment.MiddleCenter, 0, size + tileOutline, Color.Black);
						WorldSprite.DrawWorldSnapped(sb, tile, camera, TileCenter(x, y) + girderOffset, Alignment.MiddleCenter, 0, size - tileOutline, color);
					}
				}
			}
			sb.End();
		}

		private class WorldSlice
		{
			private ContinuousWorld owner;
			public bool preventAI;

			/// <summary>
			/// Per-column arrays use inner columns 0..11, and tiles is indexed [column, row].
			/// </summary>
			public WorldTile[,] tiles = new WorldTile[sliceWidthTiles, sliceHeightTiles];
			public int[] pathBottom = new int[sliceWidthTiles];
			public int[] reachabilityTop = new int[sliceWidthTiles];
			public int[] reachabilityBottom = new int[sliceWidthTiles];

			public WorldSlice(ContinuousWorld owner)
			{
				this.owner = owner;
				// Only reachabilityTop starts as notReachable. pathBottom and reachabilityBottom
				// start at 0 until they are set or recalculated.
				for (int i = 0; i < sliceWidthTiles; ++i)
				{
					reachabilityTop[i] = notReachable;
				}
			}

			public int SlicePosition { get; set; }

			//the left bounding line of this particular slice
			public float LeftBound
			{
				// World units with slice position 0 centered on x = 0, so position 1 spans 672 to
				// 2016.
				get { return (SlicePosition - 0.5f) * sliceWidth; }
			}

			//the right bounding line of this particular slice
			public float RightBound
			{
				get { return (SlicePosition + 0.5f) * sliceWidth; }
			}

			//find the first tiles of a given column reachable from above and from below the path
			public void RecalcReachability(int x)
			{
				// The top search starts two rows above pathBottom and takes the first filled row.
				// With pathBottom 2 and tiles at rows 5 and 6 it gives 5; with none filled it
				// gives notReachable.
				var topList = pathBottom[x] + 2;
				for (; topList < sliceHeightTiles && tiles[x, topList] == null; ++topList)
				{
				}
				if (topList >= sliceHeightTiles)
				{
					reachabilityTop[x] = notReachable;
				}
				else
				{
					reachabilityTop[x] = topList;
				}

				// The bottom search scans up from row 0 and stops before pathBottom + 2. With
				// pathBottom 2 and the only tile at row 3 it gives 3, and an empty range gives
				// notReachable.
				var bottomList = 0;
				for (; bottomList < pathBottom[x] + 2 && tiles[x, bottomList] == null; ++bottomList)
				{
				}
				if (bottomList >= pathBottom[x] + 2)
				{
					reachabilityBottom[x] = notReachable;
				}
				else
				{
					reachabilityBottom[x] = bottomList;
				}
			}
		}
	}
}
