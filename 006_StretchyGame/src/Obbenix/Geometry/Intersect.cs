using System;

using Microsoft.Xna.Framework;

namespace Obbenix.Geometry
{
	static class Intersect
	{
		//this is used to clip against, to then determine and intersection
		static bool ClipSegment(float min, float max, float start, float delta, ref float t0, ref float t1)
		{
			if (Math.Abs(delta) < 1e-6)
			{
				return min <= start && start <= max;
			}

			float ta = (min - start) / delta;
			float tb = (max - start) / delta;

			// Negative delta reverses the entry and exit order.
			if (ta > tb)
			{
				//we want ta to be the smaller and tb the larger value, so swap otherwise
				float tmp = ta;
				ta = tb;
				tb = tmp;
			}

			//"ta" is near and "tb" is far. They reflect the segment start and end
			//These are used to clip the linesegment to the even further reaching aabb result for optimal intersect data
			if (tb < t0 || ta > t1)
			{
				return false;
			}

			//update t0 and t1 for the next SegmentClip test
			t0 = Math.Max(ta, t0);
			t1 = Math.Min(tb, t1);

			if (t1 < t0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		///  based upon a technique here http://www.codeguru.com/cpp/misc/misc/graphics/article.php/c8965__4/
		///  but the shap ideas here are from graphicsgems vol 1.
		/// </summary>
		static bool ClipSegment(AABB aabb, Vector2 start, Vector2 delta, ref float t0, ref float t1)
		{
			if (!ClipSegment(aabb.min.X, aabb.max.X, start.X, delta.X, ref t0, ref t1))
			{
				return false;
			}

			if (!ClipSegment(aabb.min.Y, aabb.max.Y, start.Y, delta.Y, ref t0, ref t1))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// t1 starts at infinity, so the ray is unbounded; a start inside the box gives
		/// nearIntersect equal to start.
		/// </summary>
		public static bool RayAABB(AABB aabb, Vector2 start, Vector2 direction, out Vector2 nearIntersect, out Vector2 farIntersect)
		{
			// in this case we have come up with near and far clipping values to help us
			float t0 = 0;
			float t1 = float.PositiveInfinity;

			bool valid = ClipSegment(aabb, start, direction, ref t0, ref t1);

			// NOTE: this is not 100% sure to be valid
			// it may be found that the t0 should not be 0, and instead y0 = Point + t0 * direction;
			nearIntersect = start + direction * t0;
			// When the ray misses, these points are still computed from whatever t values were
			// left and mean nothing.
			farIntersect = start + direction * t1;

			return valid;
		}

		public static bool RayAABB(AABB aabb, Vector2 start, Vector2 direction, out Vector2 nearIntersect)
		{
			// in this case we have come up with near and far clipping values to help us
			float t0 = 0;
			float t1 = float.PositiveInfinity;

			bool valid = ClipSegment(aabb, start, direction, ref t0, ref t1);

			// NOTE: this is not 100% sure to be valid
			// it may be found that the t0 should not be 0, and instead y0 = Point + t0 * direction;
			nearIntersect = start + direction * t0;

			return valid;
		}
	}
}
