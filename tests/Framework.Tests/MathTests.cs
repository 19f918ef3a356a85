using System.IO;
using Framework;
using Xunit;

namespace FrameworkTests
{
    public class MathTests
    {
        [Fact]
        public void AngleXZIsTheInverseOfTheDirection()
        {
            foreach (float degrees in new[] { 0f, 45f, 90f, 180f, 270f, 300f })
            {
                TVector3 dir = new TAngle(degrees, true).GetDirectionXZ();
                // Compared to 3 places, so float error in the round trip passes.
                Assert.Equal(degrees, dir.GetAngleXZ().ToDegrees(true), 3);
            }
            // The right of +Z, crossed with up, is -X; a zero vector stays zero when normalized.
            TVector3 right = new TVector3(0, 0, 1).Cross(new TVector3(0, 1, 0));
            Assert.Equal(-1f, right.mX, 5);
            Assert.True(new TVector3().GetNormalized().IsZero());
            // A 3-4-5 triangle: length 5, and x normalized is 3 / 5.
            Assert.Equal(5f, new TVector3(3, 0, 4).Length(), 5);
            Assert.Equal(0.6f, new TVector3(3, 0, 4).GetNormalized().mX, 5);
        }

        [Fact]
        public void SplinePointsWrapAroundTheClosedLoop()
        {
            CBezierSpline spline = new CBezierSpline(100, 100);
            spline.BeginConstruction(0, 0, 0);
            spline.AddLine(new TVector3(10, 0, 0));
            spline.AddLine(new TVector3(10, 0, 10));
            spline.AddCurve(new TVector3(10, 0, 15), new TVector3(0, 0, 15), new TVector3(0, 0, 0));
            spline.EndConstruction();

            Assert.Equal(3, spline.GetSectionCount());
            float length = spline.GetTotalLength();
            // Lower bound: the two 10-unit lines plus the curve's chord, sqrt(10² + 10²) ≈ 14.1,
            // about 34. Upper bound: the lines plus the curve's control polygon, 5 + 10 + 15,
            // giving 50.
            Assert.InRange(length, 34f, 50f);

            // 25 units in: past the two lines (20), 5 into the curve.
            int section = 0;
            float distance = 25;
            TVector3 point, tangent, right;
            // section and distance are advanced in place: on return they hold the section reached
            // and the distance into it.
            spline.GetPoint(ref section, ref distance, out point, out tangent, out right);
            Assert.Equal(2, section);
            Assert.Equal(5f, distance, 4);

            // A full lap and a bit more comes back to the first section.
            section = 0;
            distance = length + 5;
            spline.GetPoint(ref section, ref distance, out point, out tangent, out right);
            Assert.Equal(0, section);
            // The first section runs along x from 0 to 10, so 5 into it gives x = 5.
            Assert.Equal(5f, point.mX, 2);

            // From the 100 by 100 it was built at to 200 by 50, x doubles: the first section's end
            // moves from x = 10 to 20.
            spline.ScaleTo(200, 50);
            spline.GetSectionPoint(0, 1, out point, out tangent, out right);
            Assert.Equal(20f, point.mX, 4);
        }

        [Fact]
        public void SvgPathsBecomeMirroredSplinesLongestFirst()
        {
            string file = Path.Combine(System.AppContext.BaseDirectory, "framework-tests.svg");
            File.WriteAllText(file,
                "<svg xmlns:inkscape=\"http://www.inkscape.org/namespaces/inkscape\" width=\"100\" height=\"50\">" +
                "<path inkscape:label=\"Bush,Tree\" d=\"M 0,0 L 10,0\"/>" +
                "<path d=\"M 10,10 L 90,10 C 95,10 95,40 90,40 L 10,40\"/></svg>");

            CArray<CBezierSpline> splines = CBezierSplineLoader.LoadSVG(file);

            Assert.Equal(2, splines.Size());
            // The L, C, L path is longer than the single line, so it comes first.
            Assert.Equal(3, splines.Get(0).GetSectionCount());
            Assert.Equal("Bush,Tree", splines.Get(1).GetLabel());
            TVector3 start = splines.Get(0).GetStartPoint();
            Assert.Equal(90f, start.mX);
            // Both axes are mirrored within the 100 by 50 document: the path's start (10, 10)
            // becomes (100 - 10, 50 - 10) = (90, 40).
            Assert.Equal(40f, start.mZ);
        }
    }
}
