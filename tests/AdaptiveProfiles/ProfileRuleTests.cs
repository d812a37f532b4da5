/*
 * Checks the rules the profile commands rest on: which curves become profiles, which objects may
 * cut one, how stored hole settings carry from run to run, and how a drill row spaces its holes.
 * The first three drive commands through ProfilesStart with a creator licence. The drill-row tests
 * build DrillRow directly on the top face of a 100 by 10 by 10 box, with no host document
 * involved.
 */
using System.Linq;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.DrillRow;
using Profiles.Core.Profile;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.AdaptiveProfiles
{
    /// <summary>The rules of profiles, holes and drill rows that the extension's commands rest on.</summary>
    public class ProfileRuleTests
    {
        [Fact]
        public void OnlyClosedPlanarCurvesWithoutSelfIntersectionsBecomeProfiles()
        {
            using (var start = ProfilesStart.Licensed())
            {
                start.Command("Polyline", "0,30,0", "20,30,0", "20,40,0", "");           // open
                start.Command("Polyline", "0,50,0", "20,60,0", "20,50,0", "0,60,0", "0,50,0", ""); // crosses itself
                start.Rectangle(20, 10);
                // All three curves are picked, yet only the rectangle yields a block, as Single
                // requires.
                start.Command("apeExtrudeProfile", "all", "50");
                var profile = Assert.Single(start.Doc.Objects.OfType<InstanceObject>());
                Assert.Equal(50, start.Element<Profile3D>(profile.Id).AxisLength, 6);
            }
        }

        [Fact]
        public void OnlyClosedSolidsCutAProfile()
        {
            using (var start = ProfilesStart.Licensed())
            {
                var block = start.Profile(50);
                var surface = start.Added(() => start.Command("PlaneSrf", "0,0,20", "20,10,20"));
                // A plane surface is open, so the pick is refused and cancel ends the prompt with
                // no feature added.
                var output = start.Run("apeSubtractSolid", block.ToString(), surface.ToString(), "cancel");
                Assert.Contains("Object cannot be selected: " + surface, output);
                Assert.Empty(start.Element<Profile3D>(block).Features);
            }
        }

        [Fact]
        public void HoleTypeAndSizesKeptForTheCommandAreUsedFromRunToRun()
        {
            using (var start = ProfilesStart.Licensed())
            {
                // The hole type and diameter are written to the command's own settings before
                // either run, so both runs read countersunk holes of diameter 6.
                var settings = Rhino.Commands.Command.Find("apeAddProfileHole").Settings;
                settings.SetInteger("apeProfileTool_Keys_HoleType", (int)HoleType.CountersunkHole);
                settings.SetDouble("apeProfileTool_Keys_Diameter", 6);
                var block = start.Profile(50).ToString();
                start.Run("apeAddProfileHole", block, "all", "10,0,20", "", "apeAddProfileHole", block, "all", "10,0,30", "");
                var holes = start.Element<Profile3D>(new System.Guid(block)).Features;
                Assert.Equal(2, holes.Count);
                Assert.All(holes, h => Assert.Equal(6, Assert.IsType<CountersunkHole>(h).Diameter));
            }
        }

        [Fact]
        public void DrillRowSpacesItsHolesAlongTheCurveAndDrillsIntoTheFace()
        {
            // The top face is the one whose normal at mid-parameter points up.
            var face = Brep.CreateFromBox(new BoundingBox(0, 0, 0, 100, 10, 10)).Faces.First(f => f.NormalAt(0.5, 0.5).Z > 0.5);
            var line = new LineCurve(new Point3d(0, 5, 10), new Point3d(100, 5, 10));
            var hole = new ClearanceHole(Plane.WorldXY, 4, 8, false);

            // Spacing 30 along the 100-long line gives positions 0, 30, 60 and 90, plus the end at
            // 100, which makes five planes.
            var row = new DrillRow(face, line, 30, true, true, hole);
            Assert.Equal(new[] { 0.0, 30, 60, 90, 100 }, row.Planes.Select(p => p.Origin.X).Select(x => System.Math.Round(x, 6)));
            // Each Z axis points straight down, so the holes drill into the face.
            Assert.All(row.Planes, p => Assert.Equal(-1, p.ZAxis.Z, 6));
            Assert.Equal(5, row.CutterBreps.Count);
            // With both flags off only 3 of those 5 positions are kept.
            Assert.Equal(3, new DrillRow(face, line, 30, false, false, hole).DrillCount);
        }

        [Fact]
        public void DrillRowReadBackKeepsItsCurveAndTakesANewSpacing()
        {
            var face = Brep.CreateFromBox(new BoundingBox(0, 0, 0, 100, 10, 10)).Faces.First(f => f.NormalAt(0.5, 0.5).Z > 0.5);
            var line = new LineCurve(new Point3d(0, 5, 10), new Point3d(100, 5, 10));
            // The copy is cast back to DrillRow and keeps the face, curve and hole of the row it
            // copies.
            var row = (DrillRow)new DrillRow(face, line, 30, true, true, new ClearanceHole(Plane.WorldXY, 4, 8, false)).Copy();

            // A new spacing recomputes the planes: 0, 40 and 80 along the curve, plus the end at
            // 100.
            row.Spacing = 40;
            Assert.Equal(new[] { 0.0, 40, 80, 100 }, row.Planes.Select(p => p.Origin.X).Select(x => System.Math.Round(x, 6)));
        }
    }
}
