/*
 * Represents one track checkpoint as a line segment plus a heading, linked to its neighbours in a
 * doubly linked chain through SetPrev and SetNext. Each checkpoint also carries its index and the
 * spline section and distance where it sits. Intersects tests a segment between two positions
 * against the checkpoint line, and GetPos picks a point across the line, measured from its middle.
 */
using Framework;

//-----------------------------------------------------------------------------
// CCheckPoint
//-----------------------------------------------------------------------------
public class CCheckPoint
{
	//-------------------------------------------------------------------------
	// Members
	//-------------------------------------------------------------------------
	private TLine mLine;
	private TAngle mAngle;
	private CCheckPoint mPrev;
	private CCheckPoint mNext;
	private int mIndex;
	private int mSplineSection;
	private float mSplineDistance;

	//-------------------------------------------------------------------------
	public CCheckPoint(TLine line, TAngle angle, int index, int section, float distance)
	{
		mLine = line;
		mAngle = angle;
		mPrev = null;
		mNext = null;
		mIndex = index;

		mSplineSection = section;
		mSplineDistance = distance;
    }

	//-------------------------------------------------------------------------
	public void Release(bool recurse)
	{
		mPrev = null;

		// mNext is cleared before recursing, so a circular chain stops when the walk returns to
		// this node, whose mNext is already null by then. Recursion depth equals the number of
		// linked checkpoints.
		CCheckPoint next = mNext;
		mNext = null;
		
		if (recurse && next != null)
		{
			next.Release(true);
		}
    }
	
	//-------------------------------------------------------------------------
	public void SetNext(CCheckPoint next)
	{
		mNext = next;
    }

	//-------------------------------------------------------------------------
	public CCheckPoint GetNext()
	{
		return mNext;
    }

	//-------------------------------------------------------------------------
	public void SetPrev(CCheckPoint prev)
	{
		mPrev = prev;
    }

	//-------------------------------------------------------------------------
	public CCheckPoint GetPrev()
	{
		return mPrev;
    }

	//-------------------------------------------------------------------------
	public int GetIndex()
	{
		return mIndex;
    }

	//-------------------------------------------------------------------------
	public bool Intersects(TLine line)
	{
		return mLine.Intersects(line);
    }
	
	//-------------------------------------------------------------------------
	public bool Intersects(TVector3 start, TVector3 end)
	{
		// The two points are wrapped in a TLine so that both overloads share the same intersection
		// test.
		return Intersects(new TLine(start, end));
    }

	//-------------------------------------------------------------------------
	public TVector3 GetPos(float offsetFromCenter)
	{
		// t is the fraction along the line, and offset 0 gives 0.5, the midpoint. On a line of
		// length 10, an offset of 2 gives 0.5 + 0.2 = 0.7. Offsets beyond 5 in either direction
		// push t outside 0..1.
		float t = 0.5f + (offsetFromCenter / mLine.Length());
		return mLine.GetPoint(t);
    }

	//-------------------------------------------------------------------------
	public int GetSplineSection()
	{
		return mSplineSection;
    }

	//-------------------------------------------------------------------------
	public float GetSplineDistance()
	{
		return mSplineDistance;
    }

	//-------------------------------------------------------------------------
	public TAngle GetAngle()
	{
		return mAngle;
    }
}
