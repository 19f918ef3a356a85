/*
 * Builds a ring of checkpoint lines placed along a Bezier spline, each line lying across the
 * spline at one sampled point. The constructor walks each section in order, links every new
 * checkpoint to the previous one, and joins the final one back to the first. Lookups walk forward
 * from the first node and stop when they arrive back at it.
 */
using Framework;

/**
 * A list of checkpoints
 */
public class CCheckPointList
{
	CCheckPoint mFirst;
	/// <summary>
	/// Also the index of the next checkpoint, because AddCheckPoint runs before the increment;
	/// indices therefore run from 0 to count-1 in build order.
	/// </summary>
	int mListSize;
	float mLineLength;
	float mDistBetweenCheckPoints;

	/**
	 * Constructor
	 */
	public CCheckPointList(CBezierSpline spline, float distBetweenCheckPoints, float lineLength)
	{
		mFirst = null;
		mListSize = 0;
		mLineLength = lineLength;
		mDistBetweenCheckPoints = distBetweenCheckPoints;

		int sectionCount = spline.GetSectionCount();
		CCheckPoint prev = null;

		for (int i = 0; i < sectionCount; ++i)
		{
			TVector3[] positions, directions, lefts;

			spline.GetSectionPoints(i, distBetweenCheckPoints, out positions, out directions, out lefts);

			// Spacing is the section length divided by the gaps between sampled points; for
			// example, a 100-unit section with 11 points gives 10 per checkpoint. The last sampled
			// point of each section is not added.
			float dist = spline.GetSectionLength(i) / (positions.Length - 1);

			for (int j = 0; j < positions.Length - 1; ++j)
			{
				// True only for the final point added from the final section; that node is linked
				// back to mFirst to close the ring.
				bool isLast = i == sectionCount - 1 && j == positions.Length - 2;

				float distForCheckPoint = j * dist;
				prev = AddCheckPoint(positions[j], directions[j], lefts[j], isLast, prev, i, distForCheckPoint);

				mListSize += 1;
			}
		}
	}

	/**
	 * Release
	 */
	public void Release()
	{
		if (mFirst != null)
		{
			mFirst.Release(true);
			mFirst = null;
		}
	}

	/**
	 * Add a checkpoint to end of list
	 */
	CCheckPoint AddCheckPoint(TVector3 pos, TVector3 tangent, TVector3 right, bool isLast, CCheckPoint prev, int section, float distance)
	{
		// Scaled by half of mLineLength so the line reaches that far on each side of pos.
		right *= mLineLength * 0.5f;
		TLine line = new TLine(pos - right, pos + right);
		CCheckPoint newCheckPoint = new CCheckPoint(line, tangent.GetAngleXZ(), mListSize, section, distance);

		if (mFirst == null)
		{
			mFirst = newCheckPoint;
		}
		else
		{
			if (prev != null)
			{
				newCheckPoint.SetPrev(prev);
				prev.SetNext(newCheckPoint);
			}

			if (isLast)
			{
				newCheckPoint.SetNext(mFirst);
				mFirst.SetPrev(newCheckPoint);
			}
		}

		return newCheckPoint;
	}

	/**
	 * Get number of checkpoints in list
	 */
	public int GetListSize()
	{
		return mListSize;
	}

	/**
	 * Get distance between checkpoints
	 */
	public float GetDistBetweenCheckPoints()
	{
		return mDistBetweenCheckPoints;
	}

	/**
	 * Find checkpoint by index
	 */
	public CCheckPoint GetCheckPoint(int index)
	{
		CCheckPoint finder = mFirst;

		while (finder != null && finder.GetIndex() != index)
		{
			finder = finder.GetNext();

			// Stops after one full lap, so an index that is not in the ring returns null instead
			// of looping forever.
			if (finder == mFirst)
			{
				finder = null;
			}
		}

		return finder;
	}

	/**
	 * Get the index of the nearest checkpoint ahead of position pos
	 */
	public int FindNearestCheckPointAhead(TVector3 pos)
	{
		// Stays 1 when the list is empty or when the checkpoint after the first fails the test.
		int ret = 1;

		if (mFirst != null)
		{
			CCheckPoint finder = mFirst.GetNext();

			while (finder != null && finder != mFirst)
			{
				// Each checkpoint is tested against the segment from the first checkpoint to pos,
				// and the walk stops at the first miss. For example, if checkpoints 1 and 2
				// intersect and 3 does not, the result is 3.
				if (finder.Intersects(mFirst.GetPos(0.0f), pos))
				{
					ret = finder.GetIndex() + 1;
					finder = finder.GetNext();
				}
				else
				{
					finder = null;
				}
			}
		}

		return ret;
	}
}
