using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Framework.Gfx
{
	// class encapsulating a grid of triangles for simple collision detection
	// with the static part of the scene, basically a 2d-only collision system
	// with a height addition. Collisions against vertical planes (for example walls)
	// are not supported.
	public class CPolyGrid
	{
		TVector2 mBottomRight;	// minimum position in xz-plane
		TVector2 mTopLeft;	// maximum position in xz-plane
		TVector2 mGridSize;	// size of the grid in x and y
		TVector2 mCellSize;	// size of one grid cell in x and y
		int mNumCellsX;	// number of cells along X
		int mNumCellsY;	// number of cells along Y
		CPolyGridCell[] mCells;
		int mLastTriangleId;	// id of the last triangle to be added

		public static CPolyGrid Create( VertexPositionColorTexture[] vertices, int vertexCount, short[] indices, int indexCount, float cellSize )
		{
			TVector3 minPos;
			TVector3 maxPos;
			FindBoundaries( vertices, vertexCount, out minPos, out maxPos );
			
			// The count is rounded up so the far edge is still covered. For example, an extent of
			// 10 with cellSize 3 gives 4 cells, each then 2.5 wide.
			int numCellsX = CMathUtils.Ceiling((maxPos.mX - minPos.mX) / cellSize);
			int numCellsY = CMathUtils.Ceiling((maxPos.mZ - minPos.mZ) / cellSize);
			
			CPolyGrid result = new CPolyGrid( minPos.ToVector2XZ(), maxPos.ToVector2XZ(), numCellsX, numCellsY );
			result.AddTriangles( vertices, indices, indexCount );

			return result;
		}

		/// <summary>
		/// Cell size is worked out again from the actual extent, so the cells fill the bounds
		/// exactly instead of overshooting by the rounding.
		/// </summary>
		private CPolyGrid( TVector2 bottomRight, TVector2 topLeft, int numCellsX, int numCellsY )
		{
			mBottomRight = bottomRight;
			mTopLeft = topLeft;
			
			mGridSize.mX = topLeft.mX - bottomRight.mX;
			mGridSize.mY = topLeft.mY - bottomRight.mY;
			
			mCellSize.mX = mGridSize.mX / numCellsX;
			mCellSize.mY = mGridSize.mY / numCellsY;

			mNumCellsX = numCellsX;
			mNumCellsY = numCellsY;
			
			int numCells = numCellsX * numCellsY;
			mCells = new CPolyGridCell[numCells];
			mLastTriangleId = 0;

			for ( int i = 0; i < numCells; ++i )
			{
				mCells[i] = new CPolyGridCell();
			}
		}

		// returns true if the given point is inside the grid
		private bool PointInGrid( TVector2 point )
		{
			// Strict comparisons, so a point lying exactly on the boundary counts as outside and
			// yields height 0 or no triangle.
			return point.mX > mBottomRight.mX && point.mX < mTopLeft.mX
				&& point.mY > mBottomRight.mY && point.mY < mTopLeft.mY;
		}

		// returns the index of the cell given the X coordinate of a point
		private int GetCellIndexX( float posX )
		{
			return CMathUtils.Floor(( posX - mBottomRight.mX ) / mCellSize.mX );
		}

		// returns the index of the cell given the Y coordinate of a point
		private int GetCellIndexY( float posY )
		{
			return CMathUtils.Floor(( posY - mBottomRight.mY ) / mCellSize.mY );
		}

		// adds triangles to the grid
		private void AddTriangles( VertexPositionColorTexture[] vertices, short[] indices, int indexCount )
		{
			// read 3 indices and create a triangle out of them
			for ( int i = 0; i < indexCount; i += 3 )
			{
				// Assumes indexCount is a multiple of 3. Ids are given out one after another in
				// index order, starting at 0.
				short a = indices[i];
				short b = indices[i+1];
				short c = indices[i+2];

				TVector3 v0 = new TVector3( vertices[a].Position );
				TVector3 v1 = new TVector3( vertices[b].Position );
				TVector3 v2 = new TVector3( vertices[c].Position );

				AddOneTriangle( new CTriangle( v0, v1, v2, mLastTriangleId ) );
				++mLastTriangleId;
			}
		}

		// adds a single triangle
		private void AddOneTriangle( CTriangle triangle )
		{
			// get bounding box of the triangle
			TVector3 bbMin = triangle.GetBBoxMin();
			TVector3 bbMax = triangle.GetBBoxMax();

			// get the indices of the cells to which the triangle may be added
			int minIndexX = GetCellIndexX( bbMin.mX );
			int minIndexY = GetCellIndexY( bbMin.mZ );
			int maxIndexX = GetCellIndexX( bbMax.mX );
			int maxIndexY = GetCellIndexY( bbMax.mZ );
			// Clamping keeps edge vertices inside the array; a vertex exactly on the max edge
			// would otherwise land one index past the last cell.
			minIndexX = CMathUtils.Clamp( minIndexX, 0, mNumCellsX - 1 );
			minIndexY = CMathUtils.Clamp( minIndexY, 0, mNumCellsY - 1 );
			maxIndexX = CMathUtils.Clamp( maxIndexX, 0, mNumCellsX - 1 );
			maxIndexY = CMathUtils.Clamp( maxIndexY, 0, mNumCellsY - 1 );

			// add the triangle to each cell that it occupies
			for ( int indexY = minIndexY; indexY <= maxIndexY; ++indexY )
			{
				for ( int indexX = minIndexX; indexX <= maxIndexX; ++indexX )
				{
					CPolyGridCell cell = mCells[indexX + indexY*mNumCellsX];
					cell.AddTriangle( triangle );
				}
			}
		}

		// finds the minimum and maximum positions in world space
		// that correspond to the boundaries of the grid
		private static void FindBoundaries( VertexPositionColorTexture[] vertices, int vertexCount, out TVector3 minPos, out TVector3 maxPos )
		{
			// The extremes start at opposite large values so the first vertex replaces both; with
			// vertexCount 0 they stay inverted.
			minPos = new TVector3( CMathUtils.LargeFloat() );
			maxPos = new TVector3( -CMathUtils.LargeFloat() );

			for ( int i = 0; i < vertexCount; ++i )
			{
				TVector3 current = new TVector3( vertices[i].Position );
				minPos = TVector3.Min( minPos, current );
				maxPos = TVector3.Max( maxPos, current );
			}
		}

		// returns the height at the current point in the grid
		public float GetHeightAtPoint( TVector2 point )
		{
			// Points outside the grid return a height of 0, not an error.
			float result = 0.0f;

			if ( PointInGrid( point ) )
			{
				// find the cell that encloses the point, return the height at that point
				int indexX = GetCellIndexX( point.mX );
				int indexY = GetCellIndexY( point.mY );

				indexX = CMathUtils.Clamp( indexX, 0, mNumCellsX - 1 );
				indexY = CMathUtils.Clamp( indexY, 0, mNumCellsY - 1 );
				
				CPolyGridCell cell = mCells[indexX + indexY * mNumCellsX];
				result = cell.GetHeightAtPoint( point );
			}

			return result;
		}

		// returns true if the current point is inside a triangle, out parameter is the id of that triangle
		public bool PointInsideTriangle( TVector2 point, ref int triangleId )
		{
			bool result = false;

			if ( PointInGrid( point ) )
			{
				// iterate through all triangles in the enclosing cell
				// to find the id of the triangle that we pass over
				int indexX = GetCellIndexX( point.mX );
				int indexY = GetCellIndexY( point.mY );

				indexX = CMathUtils.Clamp( indexX, 0, mNumCellsX - 1 );
				indexY = CMathUtils.Clamp( indexY, 0, mNumCellsY - 1 );

				CPolyGridCell cell = mCells[indexX + indexY * mNumCellsX];
				result = cell.PointInsideTriangle( point, ref triangleId );
			}

			return result;
		}

		// returns the number of triangles contained in the grid
		public int GetNumTriangles()
		{
			// Ids are sequential from 0, so the next id to assign equals the number of triangles
			// added.
			return mLastTriangleId;
		}
	}
}
