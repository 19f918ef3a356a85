namespace Framework
{
	public struct TLine
	{
		#region Constructors and Destructors
		
		public TLine(TVector3 start, TVector3 end)
		{
			mStart	= start;
			mEnd	= end;
		}
		#endregion
		#region Accessors
		
		public void				SetStart(TVector3 start)
		{
			mStart = start;
		}

		public void				SetEnd(TVector3 end)
		{
			mEnd = end;
		}

		public TVector3			GetStart()
		{
			return mStart;
		}

		public TVector3			GetEnd()
		{
			return mEnd;
		}

		#endregion
		
		#region Methods

		public float			Length()
		{
			return (mEnd - mStart).Length();
		}

		public float			LengthSq()
		{
			return (mEnd - mStart).LengthSq();
		}

		// Calculates the unique point on this line that is "alpha" percent between the start and end
		// points.  Alpha is expected to be on the [0, 1] interval, where 0 = start and 1 = end.
		public TVector3			GetPoint(float alpha)
		{
			// snap alpha to [0, 1] range
			alpha = CMathUtils.Clamp(alpha, 0.0f, 1.0f);

			// interpolate between start and end
			return this.mStart.Lerp(this.mEnd, alpha);
		}

		/// <summary>
		/// 2D segment test in the XZ plane; Y is ignored. Parallel and collinear segments count as
		/// not intersecting.
		/// </summary>
		public bool				Intersects(TLine line)
		{
			bool intersect = false;

			// Get the ranges of this line and the intersecting line
			float x1 = this.GetStart().mX;
			float y1 = this.GetStart().mZ;
			float x2 = this.GetEnd().mX;
			float y2 = this.GetEnd().mZ;
			float x3 = line.GetStart().mX;
			float y3 = line.GetStart().mZ;
			float x4 = line.GetEnd().mX;
			float y4 = line.GetEnd().mZ;

			// Find the denominator.  If it is zero, the lines are parallel
			float denominator = ((x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3));

			// Ensure that the divisor is non-zero.  Preventing the divide be zero error
			if (!CMathUtils.FloatEquals(denominator, 0.0f))
			{
				// Find the ratio of the segments to each other.  This provides 2 ratios.
				// One for each line.  if either of these ratios is above or below the
				// range [0, 1], the lines to not intersect.
				float ratio1 = ((y1 - y3) * (x4 - x3) - (x1 - x3) * (y4 - y3)) / denominator;
				// Endpoints touching, with a ratio of exactly 0 or 1, count as an intersection.
				if (ratio1 >= 0.0f && ratio1 <= 1.0f)
				{
					float ratio2 = ((y1 - y3) * (x2 - x1) - (x1 - x3) * (y2 - y1)) / denominator;
					intersect = (ratio2 >= 0.0f && ratio2 <= 1.0f);
				}
			}
			return intersect;
		}
		#endregion
		
		#region Attributes

		private TVector3		mStart;
		private TVector3		mEnd;
		
		#endregion
	}
}
