/*
 * Runs curve and surface commands in the host and checks the geometry, dots and layers they leave.
 * Make runs a command that adds one object, asserts it succeeded, unselects everything so the next
 * command does not start with that object selected, and returns the new id as a typed line.
 * Several ids joined by spaces on one line are picked together at a single object prompt.
 * DotTexts, CurveOf, Ends and CutLengths then read the results back out of the document.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acCheckPlanarity, acShortenCurves, acShortenCurvesOld, acSurfaceAngle and acMiterSurface (MiterSurface), run in the host.</summary>
    public class CurveAndSurfaceCommandTests
    {
        /// <summary>Runs a command that makes one object and returns the new object's id as a typed line.</summary>
        static string Make(AcapulcoStart s, string command, params string[] answers)
        {
            // A failing set-up command stops the test here, not later at a confusing assertion.
            Assert.Equal(Result.Success, s.Command(command, answers));
            s.Host.Document.Objects.UnselectAll();
            return s.Host.Document.Objects.MostRecentObject().Id.ToString();
        }

        /// <summary>
        /// Every object on the layer is cast to TextDot, so anything else placed there throws.
        /// </summary>
        static string[] DotTexts(RhinoDoc doc, string layer) => doc.Objects.FindByLayer(layer).Select(o => ((TextDot)o.Geometry).Text).ToArray();
        static Curve CurveOf(RhinoDoc doc, string id) => (Curve)doc.Objects.FindId(new Guid(id)).Geometry;
        static Point3d[] Ends(Curve c) => new[] { c.PointAtStart, c.PointAtEnd };
        /// <summary>
        /// Every object but the kept curve is taken as a cut piece, so the document must hold only
        /// that curve and its cuts. The lengths are rounded to 6 places and sorted so they compare
        /// exactly whatever order the cuts were added in.
        /// </summary>
        static double[] CutLengths(RhinoDoc doc, string keptId) => doc.Objects.Where(o => o.Id != new Guid(keptId)).Select(o => Math.Round(((Curve)o.Geometry).GetLength(), 6)).OrderBy(l => l).ToArray();

        [Fact]
        public void CheckPlanarityDotsEveryFaceOfTheSelection()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                // A 10 by 10 by 5 box has 6 faces; with the plane surface's one face that makes
                // the 7 dots checked below.
                var box = Make(s, "Box", "0,0,0", "10,10,0", "5");
                var plane = Make(s, "PlaneSrf", "20,0,0", "23,3,0");
                Assert.Equal(Result.Success, s.Command("acCheckPlanarity", box + " " + plane, "AddTextDots=On", ""));
                Assert.Equal(Enumerable.Repeat("Planar", 7), DotTexts(doc, "Check_01"));
                // Each saved check gets its own Check_nn layer under the results parent layer.
                Assert.Equal("acCheckPlanarityResults", doc.Layers.FindId(doc.Layers.FindName("Check_01").ParentLayerId).Name);
                // The group name carries the check number and the result, so all seven Planar dots
                // share one group.
                Assert.Equal(7, doc.Objects.FindByGroup(doc.Groups.Find("acPlanarityCheck01-Planar")).Length);
            }
        }

        /// <summary>A face with no area gets no dot; the other faces keep theirs, and cancelling ends the check.</summary>
        [Fact]
        public void CheckPlanarityOfAFaceWithoutAreaEndsOnCancel()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var edge = new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
                // A ruled surface between a line and itself has no area.
                var flat = doc.Objects.AddSurface(NurbsSurface.CreateRuledSurface(edge, edge)).ToString();
                var plane = Make(s, "PlaneSrf", "20,0,0", "23,3,0");
                // The "cancel" answers a prompt the zero-area face raises; the two remaining
                // objects show that no dot was added for either surface.
                Assert.Equal(Result.Cancel, s.Command("acCheckPlanarity", flat + " " + plane, "AddTextDots=On", "cancel"));
                Assert.Equal(2, doc.Objects.Count());
            }
        }

        /// <summary>A twisted surface is non-planar at the model tolerance and planar at a looser one; each saved check gets the next layer.</summary>
        [Fact]
        public void PlanarityFollowsTheToleranceAndChecksAreNumbered()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                // The far edge rises 0.2 at one end and drops 0.2 at the other, so the four
                // corners cannot lie in one plane.
                var twisted = NurbsSurface.CreateRuledSurface(new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), new LineCurve(new Point3d(0, 10, 0.2), new Point3d(10, 10, -0.2)));
                var id = doc.Objects.AddSurface(twisted).ToString();
                s.Command("acCheckPlanarity", id, "AddTextDots=On", "");
                // Same surface, looser tolerance; this second saved check goes to Check_02.
                s.Command("acCheckPlanarity", id, "PlanarityTolerance=0.5", "AddTextDots=On", "");
                Assert.Equal(new[] { "Nonplanar" }, DotTexts(doc, "Check_01"));
                Assert.Equal(new[] { "Planar" }, DotTexts(doc, "Check_02"));
                // The dot records the tolerance used for it as a "Tolerance" user string.
                Assert.Equal("0.5", doc.Objects.FindByLayer("Check_02").Single().Attributes.GetUserString("Tolerance"));
            }
        }

        [Fact]
        public void ShortenCurvesCutsAlongTheCurveAndKeepsTheCuts()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var line = Make(s, "Line", "0,0,0", "100,0,0");
                // Only AtEnd is typed, so the start cut is the command's default. On the 0..100
                // line, a kept piece of 10..80 means 10 off the start and 20 off the end, and
                // KeepCuts leaves both pieces.
                Assert.Equal(Result.Success, s.Command("acShortenCurves", line, "KeepCuts=On", "Style=AlongCurve", "AtEnd=20", ""));
                Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(80, 0, 0) }, Ends(CurveOf(doc, line)));
                Assert.Equal(new[] { 10.0, 20.0 }, CutLengths(doc, line));
            }
        }

        /// <summary>
        /// On a bent curve the start cut differs by style: Sphere where a sphere round the start meets the curve,
        /// TangentDirection at a plane moved along the start tangent. The end leg is straight: 5 off either way.
        /// </summary>
        [Theory]
        [InlineData("Sphere", 13, 10, 8.306624)]        // |(10,y)| = 13
        [InlineData("TangentDirection", 8, 8, 0)]
        public void ShortenCurvesStyles(string style, double atStart, double startX, double startY)
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var polyline = Make(s, "Polyline", "0,0,0", "10,0,0", "10,50,0", "");
                // The polyline runs 0,0 to 10,0 to 10,50. Sphere: a radius 13 round the start
                // meets the x=10 leg at y = sqrt(169 - 100) ≈ 8.306624. TangentDirection: the
                // start tangent is +X, so a plane 8 along it cuts the first leg at x=8. Either
                // way, 5 off the straight end leg gives 10,45.
                Assert.Equal(Result.Success, s.Command("acShortenCurves", polyline, "Style=" + style, "KeepCuts=Off", "AtStart=" + atStart, "AtEnd=5", ""));
                var ends = Ends(CurveOf(doc, polyline));
                Assert.Equal(0, ends[0].DistanceTo(new Point3d(startX, startY, 0)), 5);
                Assert.Equal(0, ends[1].DistanceTo(new Point3d(10, 45, 0)), 5);
                // With KeepCuts off, only the shortened curve is left.
                Assert.Single(doc.Objects);
            }
        }

        /// <summary>Cuts longer than the curve leave it as it was; a closed curve is left alone unless ShortenClosedCurves.</summary>
        [Fact]
        public void ShortenCurvesLeavesTooShortAndClosedCurves()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var line = Make(s, "Line", "0,0,0", "100,0,0");
                var circle = Make(s, "Circle", "0,50,0", "10");
                // 60 + 50 = 110 exceeds the line's 100, so the line keeps its full length; the
                // closed circle is skipped because ShortenClosedCurves is No.
                s.Command("acShortenCurves", line + " " + circle, "Style=AlongCurve", "KeepCuts=Off", "ShortenClosedCurves=No", "AtStart=60", "AtEnd=50", "");
                Assert.Equal(100, CurveOf(doc, line).GetLength(), 6);
                Assert.True(CurveOf(doc, circle).IsClosed);

                s.Command("acShortenCurves", circle, "ShortenClosedCurves=Yes", "AtStart=10", "AtEnd=10", "");
                Assert.False(CurveOf(doc, circle).IsClosed);
                // Circumference 2π·10 ≈ 62.83, less 10 at each end, leaves about 42.83.
                Assert.Equal(2 * Math.PI * 10 - 20, CurveOf(doc, circle).GetLength(), 2);

                // A circle turned the other way runs over a domain that ends, not starts, at 0.
                var flipped = new ArcCurve(new Circle(new Point3d(0, 80, 0), 10));
                flipped.Reverse();
                var flippedId = doc.Objects.AddCurve(flipped).ToString();
                s.Command("acShortenCurves", flippedId, "ShortenClosedCurves=Yes", "AtStart=10", "AtEnd=10", "");
                // The reversed circle must lose the same 20 as the one above.
                Assert.Equal(2 * Math.PI * 10 - 20, CurveOf(doc, flippedId).GetLength(), 2);
            }
        }

        [Fact]
        public void ShortenCurvesOldCutsByItsOwnDefaults()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var line = Make(s, "Line", "0,0,0", "1000,0,0");
                Assert.Equal(Result.Success, s.Command("acShortenCurvesOld", line, "ShortenSytle=AlongCurve", "KeepCuts=On", "AtEnd=300", ""));
                // The start cut of 100 is the command's own default. With 300 off the end, the
                // 1000 line keeps 100..700.
                Assert.Equal(new[] { new Point3d(100, 0, 0), new Point3d(700, 0, 0) }, Ends(CurveOf(doc, line)));
                Assert.Equal(new[] { 100.0, 300.0 }, CutLengths(doc, line));
            }
        }

        [Fact]
        public void SurfaceAnglePrintsTheAngleOrTheParallelDistance()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var floor = Make(s, "PlaneSrf", "0,0,0", "10,10,0");
                // "3Point" takes three points, here a wall standing in the x=0 plane.
                var wall = Make(s, "PlaneSrf", "3Point", "0,0,0", "0,10,0", "0,0,10");
                // A second horizontal surface at z=5, parallel to the floor.
                var ceiling = Make(s, "PlaneSrf", "0,0,5", "10,10,0");
                Assert.Equal(Result.Success, s.Command("acSurfaceAngle", floor, wall));
                Assert.Equal(Result.Success, s.Command("acSurfaceAngle", floor, ceiling));
                var output = s.Output.ToString();
                Assert.Contains("Angle between surfaces is 90°", output);
                // For parallel surfaces, the distance line comes just before the angle line.
                Assert.Contains("Surfaces parallel distance: 5" + Environment.NewLine + "Angle between surfaces is 0°", output);
            }
        }

        [Fact]
        public void MiterSurfaceBisectsTwoSurfacesOnItsLayer()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                var floor = Make(s, "PlaneSrf", "0,0,0", "10,10,0");
                var wall = Make(s, "PlaneSrf", "3Point", "0,0,0", "0,10,0", "0,0,10");
                // Floor and wall meet along the Y axis from 0 to 10. The mitre leans at 45°, 10
                // wide, so it reaches 5/√2 ≈ 3.536 either way in both x and z. Extending 10 past
                // each end of the meeting line gives y from -10 to 20.
                Assert.Equal(Result.Success, s.Command("acMiterSurface", "ExtendSurface=Yes", floor, wall, "ExtrusionWidth=10", ""));
                var miter = doc.Objects.FindByLayer("acMiterSurface").Single();
                var bounds = miter.Geometry.GetBoundingBox(true);
                double half = 5 / Math.Sqrt(2);
                Assert.Equal(new Point3d(-half, -10, -half).DistanceTo(bounds.Min), 0, 9); // along the meeting line, extended by 10 each way
                Assert.Equal(new Point3d(half, 20, half).DistanceTo(bounds.Max), 0, 9);
            }
        }

        [Fact]
        public void MiterSurfaceOfParallelSurfacesFails()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var floor = Make(s, "PlaneSrf", "0,0,0", "10,10,0");
                var ceiling = Make(s, "PlaneSrf", "0,0,5", "10,10,0");
                // Parallel surfaces have no line to bisect, so the command fails.
                Assert.Equal(Result.Failure, s.Command("acMiterSurface", "ExtendSurface=No", floor, ceiling));
                Assert.Contains("Unable to find intersection", s.Output.ToString());
                // Only the two input surfaces remain; nothing is added on failure.
                Assert.Equal(2, s.Host.Document.Objects.Count);
            }
        }
    }
}
