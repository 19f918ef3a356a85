/*
 * Builds a path from straight lines and cubic Bezier curves and samples points, unit tangents and
 * right vectors along it, either by distance or by a per-section parameter. Build it with
 * BeginConstruction, then AddLine and AddCurve calls that each start where the previous section
 * ended, then EndConstruction. EndConstruction measures every section and caches the total. The
 * distance-based queries rely on those measured lengths. ScaleTo rescales X and Z against the
 * stored canvas size and measures again, while Reverse flips the travel direction. Sections are
 * value-type structs, so every edit reads a copy, changes it and writes it back with Set.
 */
using Microsoft.Xna.Framework;

namespace Framework
{
    /////////////////////////////////////////////////////////////////
    // public

    public class CBezierSpline
    {
        /// <summary>
        /// The canvas size is the reference that ScaleTo divides the target size by. For example,
        /// 100x50 scaled to 200x100 gives factors 2 and 2.
        /// </summary>
        public CBezierSpline(int canvasWidth, int canvasHeight)
        {
            mCanvasWidth = canvasWidth;
            mCanvasHeight = canvasHeight;
            mSections = new CArray<TSection>();
            mAdding = false;
            mTotalLength = 0.0f;
            mLabel = null;
        }

        public int GetCanvasWidth()
        {
            return mCanvasWidth;
        }

        public int GetCanvasHeight()
        {
            return mCanvasHeight;
        }

        public TVector3 GetStartPoint()
        {
           return mStartPoint;
        }

        /// <summary>
        /// Drops any earlier sections. The start point is read only when the first section is
        /// added.
        /// </summary>
        public void BeginConstruction(TVector3 startPoint)
        {
            mSections.Clear();
            mAdding = true;
            mStartPoint = startPoint;
        }

        public void BeginConstruction(float x, float y, float z)
        {
            BeginConstruction(new TVector3(x, y, z));
        }

        /// <summary>
        /// The first section starts at the start point and each later one at the previous section's
        /// end, so the path stays connected. Its length stays zero until EndConstruction.
        /// </summary>
        public void AddLine(TVector3 endPoint)
        {
            if (mSections.Size() == 0)
            {
                TSection line = new TSection(mStartPoint, endPoint);
                mSections.Add(line);
            }
            else
            {
                TVector3 startPoint = mSections.GetLast().GetEndPoint();
                TSection line = new TSection(startPoint, endPoint);
                mSections.Add(line);
            }
        }

        /// <summary>
        /// The two control points become P1 and P2 of the cubic, and the chained start and the end
        /// point become P0 and P3.
        /// </summary>
        public void AddCurve(TVector3 controlPoint1, TVector3 controlPoint2, TVector3 endPoint)
        {
            if (mSections.Size() == 0)
            {
                TSection curve = new TSection(mStartPoint, controlPoint1, controlPoint2, endPoint);
                mSections.Add(curve);
            }
            else
            {
                TVector3 startPoint = mSections.GetLast().GetEndPoint();
                TSection curve = new TSection(startPoint, controlPoint1, controlPoint2, endPoint);
                mSections.Add(curve);
            }
        }

        /// <summary>
        /// Section lengths and the total exist only after this call, so GetPoint and the length
        /// getters need it first.
        /// </summary>
        public void EndConstruction()
        {
            mAdding = false;
            mTotalLength = ComputeTotalLength();
        }

        // Computes a point and tangent along the spline at a given distance from the start of the given section.
        // Distances longer than the section continue into the following sections, wrapping around to the first
        // section after the last one; section and distance are updated accordingly. A negative distance yields
        // the start point of the given section.
        public void GetPoint(ref int section, ref float distance, out TVector3 point, out TVector3 tangent, out TVector3 right)
        {
            // Walks forward by whole section lengths, wrapping after the last section. With
            // sections of length 4 and 6, section 0 and distance 7 end as section 1, distance 3,
            // alpha 0.5. Distance 12 goes to 8, then 2 at section 0 (wrapped), so alpha is 0.5
            // there. A distance equal to the total length lands on the start of section 0.
            if (distance >= 0.0f)
            {
                // find section
                while (distance >= mSections.Get(section).mLength)
                {
                    distance -= mSections.Get(section).mLength;
                    section = (section + 1) % mSections.Size();
                }

                // On a curve alpha is the Bezier parameter, not a fraction of arc length, so equal
                // distance steps need not give evenly spaced points.
                float alpha = distance / mSections.Get(section).mLength;
                point = mSections.Get(section).InterpolatePoint(alpha);
                tangent = mSections.Get(section).InterpolateTangent(alpha);
                // The cross product with the world up axis gives a vector in the XZ plane
                // perpendicular to the tangent.
                right = tangent.Cross(new TVector3(0.0f, 1.0f, 0.0f));
            }
            else
            {
                // negative distance, return initial point of the section
                point = mSections.Get(section).mP0;
                // This tangent is fixed along +Z whatever the section's real direction.
                tangent = new TVector3(0.0f, 0.0f, 1.0f);
                right = tangent.Cross(new TVector3(0.0f, 1.0f, 0.0f));
            }
        }

        public float GetTotalLength()
        {
            return mTotalLength;
        }

        // Returns number of sections defining the spline
        public int GetSectionCount()
        {
            return mSections.Size();
        }

        public float GetSectionLength(int section)
        {
            return mSections.Get(section).mLength;
        }

        public bool SectionIsCurve(int section)
        {
            return mSections.Get(section).mCurve;
        }

        public void GetSectionPoints(int section, float maxEdgeLen, out TVector3[] points, out TVector3[] tangents, out TVector3[] rights)
        {
            TSection s = mSections.Get(section);
            // There is one more point than edges. A section of length 10 with maxEdgeLen 3 gives
            // ceil(3.33) = 4 edges and 5 points, at alpha 0, 0.25, 0.5, 0.75 and 1.
            int numPoints = 1 + CMathUtils.Ceiling(s.mLength / maxEdgeLen);
            points = new TVector3[numPoints];
            tangents = new TVector3[numPoints];
            rights = new TVector3[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                // Alpha runs from 0 to 1 inclusive, so the first and last samples are the
                // section's own endpoints.
                float alpha = (float)i / (numPoints - 1);
                points[i] = s.InterpolatePoint(alpha);
                tangents[i] = s.InterpolateTangent(alpha);
                rights[i] = tangents[i].Cross(new TVector3(0.0f, 1.0f, 0.0f));
            }
        }

        /// <summary>
        /// Alpha is used directly and clamped to 0 to 1. No lengths are involved, so this works
        /// even before EndConstruction.
        /// </summary>
        public void GetSectionPoint(int section, float alpha, out TVector3 point, out TVector3 tangent, out TVector3 right)
        {
            TSection s = mSections.Get(section);
            point = s.InterpolatePoint(alpha);
            tangent = s.InterpolateTangent(alpha);
            right = tangent.Cross(new TVector3(0.0f, 1.0f, 0.0f));
        }

        public TVector3 GetSectionTangent(int section, float alpha)
        {
            return mSections.Get(section).InterpolateTangent(alpha);
        }

        /// <summary>
        /// Only X and Z are scaled, and Y keeps its value. The start point is a separate copy, so
        /// it is scaled on its own. Lengths are measured again so that distances passed to GetPoint
        /// match the new size.
        /// </summary>
        public void ScaleTo(float canvasWidth, float canvasHeight)
        {
            float scaleX = canvasWidth / mCanvasWidth;
            float scaleZ = canvasHeight / mCanvasHeight;
            for (int i = 0; i < mSections.Size(); i++)
            {
                TSection section = mSections.Get(i);
                section.Scale(scaleX, scaleZ);
                mSections.Set(i, section);
            }
            mStartPoint.mX *= scaleX;
            mStartPoint.mZ *= scaleZ;
            mTotalLength = ComputeTotalLength();
        }

        /// <summary>
        /// Reverses both the list order and each section's points, so travel runs from the old end
        /// back to the old start. The shapes are unchanged, so the stored lengths still hold.
        /// </summary>
        public void Reverse()
        {
            mSections.Reverse();
            for (int i = 0; i < mSections.Size(); i++)
            {
                TSection section = mSections.Get(i);
                section.Reverse();
                mSections.Set(i, section);
            }
        }

        public void SetLabel(string label)
        {
            mLabel = label;
        }

        public string GetLabel()
        {
            return mLabel;
        }

        /////////////////////////////////////////////////////////////////
        // private

        private struct TSection
        {
            /// <summary>
            /// When false the section is a line that uses only mP0 and mP1.
            /// </summary>
            public bool mCurve;

            /// <summary>
            /// For a curve, mP0 and mP3 are the endpoints and mP1 and mP2 are the control points.
            /// For a line, mP1 is the end point and mP2 and mP3 stay zero.
            /// </summary>
            public TVector3 mP0;
            public TVector3 mP1;
            public TVector3 mP2;
            public TVector3 mP3;
            /// <summary>
            /// This stays zero until ComputeSectionLength fills it in.
            /// </summary>
            public float mLength;

            public TSection(TVector3 p0, TVector3 p1)
            {
                mCurve = false;
                mP0 = p0;
                mP1 = p1;
                mP2 = new TVector3();
                mP3 = new TVector3();
                mLength = 0.0f;
            }

            public TSection(TVector3 p0, TVector3 p1, TVector3 p2, TVector3 p3)
            {
                mCurve = true;
                mP0 = p0;
                mP1 = p1;
                mP2 = p2;
                mP3 = p3;
                mLength = 0.0f;
            }

            public TVector3 GetEndPoint()
            {
                if (mCurve)
                    return mP3;
                else
                    return mP1;
            }

            public TVector3 InterpolatePoint(float alpha)
            {
                alpha = CMathUtils.Clamp(alpha, 0.0f, 1.0f);
                if (mCurve == true)
                {
                    float t = 1.0f - alpha;
                    // This is the cubic Bernstein form. At alpha 0.5 the weights of P0 to P3 are
                    // 1/8, 3/8, 3/8 and 1/8.
                    return mP0 * t * t * t + mP1 * 3.0f * alpha * t * t + mP2 * 3.0f * alpha * alpha * t + mP3 * alpha * alpha * alpha;
                }
                else
                {
                    return mP0.Lerp(mP1, alpha);
                }
            }

            public TVector3 InterpolateTangent(float alpha)
            {
                if (mCurve == true)
                {
                    alpha = CMathUtils.Clamp(alpha, 0.0f, 1.0f);
                    // De Casteljau steps. The difference BC - AB points along the curve's
                    // derivative at alpha. At alpha 0 it reduces to P1 - P0, and at alpha 1 to P3
                    // - P2.
                    TVector3 A = mP0.Lerp(mP1, alpha);
                    TVector3 B = mP1.Lerp(mP2, alpha);
                    TVector3 C = mP2.Lerp(mP3, alpha);
                    TVector3 AB = A.Lerp(B, alpha);
                    TVector3 BC = B.Lerp(C, alpha);
                    TVector3 tangent = BC - AB;
                    tangent.Normalize();
                    return tangent;
                }
                else
                {
                    // A line's tangent is the same for every alpha.
                    TVector3 tangent = mP1 - mP0;
                    tangent.Normalize();
                    return tangent;
                }
            }

            /// <summary>
            /// Lengths are not updated here. ScaleTo measures them again after scaling.
            /// </summary>
            public void Scale(float factorX, float factorZ)
            {
                mP0.mX *= factorX;
                mP0.mZ *= factorZ;
                mP1.mX *= factorX;
                mP1.mZ *= factorZ;
                mP2.mX *= factorX;
                mP2.mZ *= factorZ;
                mP3.mX *= factorX;
                mP3.mZ *= factorZ;
            }

            /// <summary>
            /// Swapping the endpoints and the control points traces the same curve in the opposite
            /// direction.
            /// </summary>
            public void Reverse()
            {
                if (mCurve == true)
                {
                    TVector3.Swap(ref mP0, ref mP3);
                    TVector3.Swap(ref mP1, ref mP2);
                }
                else
                    TVector3.Swap(ref mP0, ref mP1);
            }
        }

        ///////////////
        // variables

        private int mCanvasWidth;
        /// <summary>
        /// The canvas width and height are kept only as the divisor for ScaleTo.
        /// </summary>
        private int mCanvasHeight;
        private CArray<TSection> mSections;
        private bool mAdding;
        private TVector3 mStartPoint;
        /// <summary>
        /// A cached sum of section lengths, refreshed only by EndConstruction and ScaleTo.
        /// </summary>
        private float mTotalLength;

        private string mLabel;

        /////////////////////////////////////////////////////////////////
        // private

        private float ComputeSectionLength(ref TSection section)
        {
            // compute length of curve section
            section.mLength = 0.0f;
            // A curve's length is approximated by summing 100 chord lengths between sampled
            // points. This never exceeds the true arc length. A line's length is exact.
            if (section.mCurve == true)
            {
                const int numpoints = 100;
                TVector3 prev = section.mP0;
                for (int i = 1; i <= numpoints; i++)
                {
                    float alpha = (float)i / numpoints;
                    TVector3 point = section.InterpolatePoint(alpha);
                    section.mLength += (point - prev).Length();
                    prev = point;
                }
            }
            else
                section.mLength = (section.mP1 - section.mP0).Length();

            return section.mLength;
        }

        private float ComputeTotalLength()
        {
            float totalLength = 0;
            for (int i = 0; i < mSections.Size(); i++)
            {
                // The section is a struct copy, so its measured length reaches the list only
                // through the Set call below.
                TSection section = mSections.Get(i);
                totalLength += ComputeSectionLength(ref section);
                mSections.Set(i, section);
            }
            return totalLength;
        }

    }// class CBezierSpline

}// namespace Framework
