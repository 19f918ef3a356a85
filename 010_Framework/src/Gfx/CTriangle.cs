/*
 * Stores a 3D triangle with an id and an unnormalised plane normal. Point queries use the XZ
 * projection, where a TVector2's mY stands for Z. The bounding-box methods return the axis-aligned
 * extents of the three corners.
 */
using System.Linq;

namespace Framework.Gfx
{
	internal class CTriangle
	{
		#region Constructors and Destructors

		internal				CTriangle(TVector3 point1, TVector3 point2, TVector3 point3, int id)
		{
			mPoint1	= point1;
			mPoint2	= point2;
			mPoint3	= point3;
			// The cross product is not normalised; its length is twice the triangle's area and its
			// direction follows the winding of the points.
			mNormal	= (point2 - point1).Cross(point3 - point1);
			mId		= id;
		}
		
		#endregion
		
		#region Accessors

		internal TVector3		GetPoint1()	{ return mPoint1; }
		internal TVector3		GetPoint2()	{ return mPoint2; }
		internal TVector3		GetPoint3()	{ return mPoint3; }
		internal TVector3		GetNormal()	{ return mNormal; }
		internal int			GetId()		{ return mId; }

		#endregion
		
		#region Methods

		internal TVector3 GetBBoxMin()
		{
			float x = CMathUtils.Min(CMathUtils.Min(mPoint1.mX, mPoint2.mX), mPoint3.mX);
			float y = CMathUtils.Min(CMathUtils.Min(mPoint1.mY, mPoint2.mY), mPoint3.mY);
			float z = CMathUtils.Min(CMathUtils.Min(mPoint1.mZ, mPoint2.mZ), mPoint3.mZ);
			return new TVector3(x, y, z);
		}

		internal TVector3 GetBBoxMax()
		{
			float x = CMathUtils.Max(CMathUtils.Max(mPoint1.mX, mPoint2.mX), mPoint3.mX);
			float y = CMathUtils.Max(CMathUtils.Max(mPoint1.mY, mPoint2.mY), mPoint3.mY);
			float z = CMathUtils.Max(CMathUtils.Max(mPoint1.mZ, mPoint2.mZ), mPoint3.mZ);
			return new TVector3(x, y, z);
		}

		/// <summary>
		/// Solves the plane equation n · (p − p1) = 0 for Y. Example: points (0,0,0), (1,0,0) and
		/// (0,1,1) give normal (0,−1,1), and at x 0, z 0.5 the height is 0 + (0 + 1 × 0.5) / 1 =
		/// 0.5. height is written only when the point is inside.
		/// </summary>
		internal bool GetHeightAtPoint(TVector2 point, ref float height)
		{
			bool ret = false;
			if (PointIsInside(point))
			{
				height = mPoint1.mY
					+ (mNormal.mX * (point.mX - mPoint1.mX)
					+ mNormal.mZ * (point.mY - mPoint1.mZ)) / -mNormal.mY;
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Each value is a 2D cross product of an edge with the vector to the point. The point is
		/// inside when all three share a side, which works for either winding. A value of exactly
		/// zero is grouped with the positive side.
		/// </summary>
		internal bool PointIsInside(TVector2 point)
		{
			float sign1 = (point.mX - mPoint2.mX) * (mPoint1.mZ - mPoint2.mZ)
				- (mPoint1.mX - mPoint2.mX) * (point.mY - mPoint2.mZ);
			float sign2 = (point.mX - mPoint3.mX) * (mPoint2.mZ - mPoint3.mZ)
				- (mPoint2.mX - mPoint3.mX) * (point.mY - mPoint3.mZ);
			float sign3 = (point.mX - mPoint1.mX) * (mPoint3.mZ - mPoint1.mZ)
				- (mPoint3.mX - mPoint1.mX) * (point.mY - mPoint1.mZ);

			bool has_neg = sign1 < 0;
			bool has_pos = sign2 < 0;
			bool has_neg2 = sign3 < 0;

			return (has_neg == has_pos && has_pos == has_neg2);
		}

		#endregion
		
		#region Attributes

		private TVector3		mPoint1;
		private TVector3		mPoint2;
		private TVector3		mPoint3;
		private TVector3		mNormal;
		private int				mId;
		
		#endregion
	}
}
