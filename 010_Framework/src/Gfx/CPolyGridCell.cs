/*
 * Collects the triangles that fall in one grid cell and answers point queries on the XZ plane by
 * testing them in insertion order, stopping at the first triangle that contains the point.
 */
namespace Framework.Gfx
{
	internal class CPolyGridCell
	{
		#region Constructors and Destructors

		internal				CPolyGridCell()
		{
			mTriangles = new CArray<CTriangle>();
		}
		
		#endregion
		
		#region Methods

		internal void AddTriangle(CTriangle triangle)
		{
			mTriangles.Add(triangle);
		}

		/// <summary>
		/// Returns 0 when no triangle contains the point, so a miss looks the same as a height of
		/// 0.
		/// </summary>
		internal float GetHeightAtPoint(TVector2 point)
		{
			float height	= 0.0f;
			bool found		= false;
			int numTri = mTriangles.Size();
			for (int i = 0; i < numTri && !found; i++)
			{
				CTriangle triangle	= mTriangles.Get(i);
				found = triangle.GetHeightAtPoint(point, ref height);
			}
			return height;
		}

		/// <summary>
		/// triangleId is written only on a hit; on a miss the caller's value is left as it was.
		/// </summary>
		internal bool PointInsideTriangle(TVector2 point, ref int triangleId)
		{
			bool found	= false;
			int numTri	= mTriangles.Size();
			for (int i = 0; i < numTri && !found; i++)
			{
				CTriangle triangle	= mTriangles.Get(i);
				found				= triangle.PointIsInside(point);
				if (found)
				{
					triangleId = triangle.GetId();
				}
			}
			return found;
		}

		#endregion
		
		#region Attributes

		private CArray<CTriangle>	mTriangles;
		
		#endregion
	}
}
