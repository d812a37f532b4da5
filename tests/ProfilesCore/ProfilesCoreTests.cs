/*
 * Builds profile sections from planar curves, extrudes them into solid profiles, and checks that
 * both store themselves in block definitions and come back intact. A section takes an outline and
 * hole curves drawn on a plane and keeps copies of them moved to world XY; placing its block maps
 * them back through a plane-to-plane transform. The tests share a document from the common tests,
 * build rectangles and circles in plane coordinates, and drive the extruder through typed console
 * answers. The nested plug-in hands back whatever feature bundle a test sets, and that bundle is
 * what the edit permission checks are run against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using Profiles.Core.Grasshopper;
using Profiles.Core.Helpers;
using Profiles.Core.Profile;
using Profiles.Core.Profile.Adapters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Tests.ApeCommon;
using Xunit;

namespace Soltavex.Tests.ProfilesCore
{
    /// <summary>Jobs of 008 ProfilesCore: sections made from curves, extruded into profiles and stored in their blocks.</summary>
    public class ProfilesCoreTests
    {
        /// <summary>The A.P.E. plug-in as ApeCommon sees it: its settings and the licence's feature bundle, set in the test.</summary>
        sealed class ApePlugIn : Rhino.PlugIns.PlugIn, ISoltavexPlugin
        {
            /// <summary>
            /// One shared instance. The test that sets Bundle puts it back to Free in a finally
            /// block, so later tests do not see its last bundle.
            /// </summary>
            public static readonly ApePlugIn Instance = new ApePlugIn();
            /// <summary>
            /// Read by GetFeatureBundle on every call, so a change here shows up at the next
            /// permission check.
            /// </summary>
            public FeatureBundle Bundle;
            /// <summary>
            /// Answers no both to free access and to a developer licence.
            /// </summary>
            public bool CanPermitFreeAccessElementBase() => false;
            public Guid GetId() => Id;
            public FeatureBundle GetFeatureBundle() => Bundle;
            public bool HasDeveloperLicense() => false;
        }

        /// <summary>
        /// Corners are the plane points (x, y) and (x + w, y + h). On the plane at 5,5,5 with axes
        /// X and Z, Rectangle(plane, 0, 0, 40, 20) spans world X 5 to 45 and Z 5 to 25.
        /// </summary>
        static Curve Rectangle(Plane plane, double x, double y, double w, double h) =>
            new Rectangle3d(plane, plane.PointAt(x, y), plane.PointAt(x + w, y + h)).ToNurbsCurve();
        /// <summary>
        /// The centre is the plane point (x, y), and the circle uses the given plane's axes, so it
        /// lies in that plane.
        /// </summary>
        static Curve Circle(Plane plane, double x, double y, double r) => new ArcCurve(new Circle(new Plane(plane.PointAt(x, y), plane.XAxis, plane.YAxis), r));

        /// <summary>
        /// Finds the block by id, reads the element stored in its definition, and fails the test
        /// unless that element is a T.
        /// </summary>
        static T Stored<T>(RhinoDoc doc, Guid blockId) where T : ElementBase =>
            Assert.IsType<T>(ElementBase.GetFromBlock(((InstanceObject)doc.Objects.FindId(blockId)).InstanceDefinition));

        [Fact]
        public void SectionIsMadeFromCurvesAndStoredInItsBlock()
        {
            var doc = ApeCommonTests.Doc();
            // A vertical plane whose X axis is world X and whose Y axis is world Z, so its normal
            // X × Z is −Y.
            var plane = new Plane(new Point3d(5, 5, 5), Vector3d.XAxis, Vector3d.ZAxis);
            // The first circle, centre (20, 10) with radius 4, sits inside the 40 × 20 rectangle;
            // the one at x 60 lies outside it.
            var curves = new List<Curve> { Circle(plane, 20, 10, 4), Rectangle(plane, 0, 0, 40, 20), Circle(plane, 60, 10, 4) };

            // Sorts the curves into outer outlines and inner holes.
            Profile2DCreator.GetCurvesForProfiles(doc, curves, out var outer, out var inner);
            var section = Profile2DCreator.CreateProfile(doc, plane, "Plate 40x20", outer, inner);
            Assert.Equal(LevelOfDetail.Maximum, section.CurrentLOD);
            Assert.Equal(2, section.AllCurves().Count); // the circle outside the rectangle is no hole
            // The section keeps its curves in world XY, not on the plane they were drawn on.
            Assert.True(section.AllCurves().All(c => c.IsInPlane(Plane.WorldXY, 1e-9)));
            Assert.Equal(40, section.ProfileRectangle.Width, 6);

            // Mapping world XY onto the drawing plane puts the block back where the curves were
            // drawn.
            var blockId = section.AddToDocument(doc, Transform.PlaneToPlane(Plane.WorldXY, plane), doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex);
            var block = (InstanceObject)doc.Objects.FindId(blockId);
            Assert.StartsWith("Plate 40x20--", block.InstanceDefinition.Name);
            Assert.Equal(2, block.InstanceDefinition.GetObjects().Length);
            // The box centre, (25, 5, 15) from the rectangle's span, is expected to lie on the
            // plane.
            Assert.Equal(0, plane.DistanceTo(block.Geometry.GetBoundingBox(true).Center), 6);

            var stored = Stored<Profile2D>(doc, blockId);
            Assert.Equal(section.Id, stored.Id);
            Assert.Equal("Plate 40x20", stored.Name);
            Assert.Single(stored.CurrentMember.InnerCurves);
            Assert.Equal(section.ProfileRectangle.Height, stored.ProfileRectangle.Height, 6);
            // The adapter is expected to show the section's name and to refer to the block object.
            var adapter = Assert.IsType<ProfileSectionAdapter>(stored.CreateAdapter(doc, blockId));
            Assert.Equal("Plate 40x20", adapter.GetDisplayName());
            Assert.Equal(block.Id, adapter.ReferencedObject.Id);
        }

        [Fact]
        public void SectionsAreExtrudedByATypedLengthIntoStoredProfiles()
        {
            var doc = ApeCommonTests.Doc();
            // The axes are again X and Z, now through 0,100,0, so the sections face −Y from y =
            // 100.
            var plane = new Plane(new Point3d(0, 100, 0), Vector3d.XAxis, Vector3d.ZAxis);
            // Two rectangles, each with a circle inside, plus an open line that bounds nothing.
            var curves = new List<Curve> { Rectangle(plane, 0, 0, 30, 10), Circle(plane, 5, 5, 2), Rectangle(plane, 50, 0, 20, 20), Circle(plane, 60, 10, 5), new LineCurve(plane.Origin, plane.PointAt(0, 50)) };
            var creator = new Profile2DCreator(curves, doc);
            // The 20 × 20 section (area 400) is expected before the 30 × 10 one (area 300).
            Assert.Equal(2, creator.OutputProfileCreationData.Count); // the larger section first, each with its hole
            Assert.All(creator.OutputProfileCreationData, d => Assert.Single(d.Profile2D.CurrentMember.InnerCurves));

            var before = doc.Objects.Count;
            // Typing 120 extrudes both sections, adding one block each.
            Extrude(doc, creator.OutputProfileCreationData, "120");
            Assert.Equal(before + 2, doc.Objects.Count);

            // Index 1 is the 30 × 10 section with its radius-2 hole.
            var data = creator.OutputProfileCreationData[1];
            var profile = data.Profile3D;
            Assert.Equal(120, profile.AxisLength, 6);
            Assert.Same(data.Profile2D, profile.ProfileSection);
            var block = doc.Objects.OfType<InstanceObject>().Last();
            var box = block.Geometry.GetBoundingBox(true); // the 30 x 10 section, 120 along the section's normal
            Assert.Equal(new[] { 30.0, 120, 10 }, new[] { box.Diagonal.X, box.Diagonal.Y, box.Diagonal.Z }.Select(v => Math.Round(v, 6)));
            // A max Y of 100 is the section's own plane, so the 120 runs along −Y, from y 100 down
            // to −20.
            Assert.Equal(100, box.Max.Y, 6);

            // Read back from its block, the profile should keep its id, length, end miter, face
            // count and its section's hole.
            var stored = Stored<Profile3D>(doc, block.Id);
            Assert.Equal(profile.Id, stored.Id);
            Assert.Equal(120, stored.AxisLength, 6);
            Assert.Equal(profile.MiterEndPlane.Origin, stored.MiterEndPlane.Origin);
            Assert.Equal(profile.FinalGeometry.Faces.Count, stored.FinalGeometry.Faces.Count);
            Assert.Single(stored.ProfileSection.CurrentMember.InnerCurves);

            // On both sides, the typed length runs each way from the section.
            Assert.Contains("BothSides=No", Extrude(doc, creator.OutputProfileCreationData.Take(1).ToList(), "BothSides", "30"));
            // 30 each way gives 2 × 30 = 60 of axis, and the new block is 60 long in Y.
            Assert.Equal(60, creator.OutputProfileCreationData[0].Profile3D.AxisLength, 6);
            Assert.Equal(60, doc.Objects.OfType<InstanceObject>().Last().Geometry.GetBoundingBox(true).Diagonal.Y, 6);
        }

        /// <summary>Runs the extrusion on typed answers and gives back what it wrote.</summary>
        static string Extrude(RhinoDoc doc, List<Profile3DCreationData> data, params string[] typed)
        {
            var output = new StringWriter();
            // Each answer goes on its own line and is read by the extruder's prompts in order.
            RhinoApp.InputSource = new StringReader(string.Join("\n", typed) + "\n");
            RhinoApp.Output = output;
            // The console is restored in finally even if the extrusion throws, so later tests read
            // and write normally.
            try { new Profile3DExtruder(doc, data, ApePlugIn.Instance.Settings).Extrude(); }
            finally { RhinoApp.InputSource = Console.In; RhinoApp.Output = Console.Out; }
            return output.ToString();
        }

        [Fact]
        public void ProfilesFollowTheirMitersLengthAndHoles()
        {
            var doc = ApeCommonTests.Doc();
            // A 20 × 10 section on world XY at Full detail.
            var section = Profile2D.Create(Rectangle(Plane.WorldXY, 0, 0, 20, 10), new List<Curve>(), Plane.WorldXY, LevelOfDetail.Full);
            // Extruded 100 along Z in the document's units.
            var profile = Profile3D.Create(section, Vector3d.ZAxis, 100, doc.ModelUnitSystem, Plane.WorldXY);
            profile.AxisLength = 80; // the end miter moves back along the axis
            Assert.Equal(80, profile.AxisLength, 6);
            Assert.Equal(80, profile.MaxLength, 6);
            var end = profile.MiterEndPlane;
            profile.MiterEndPlane = Plane.Unset; // an invalid miter keeps the old one and marks the profile invalid
            Assert.False(profile.IsValid);
            Assert.Equal(end.Origin, profile.MiterEndPlane.Origin);
            profile.MiterEndPlane = end;
            Assert.True(profile.IsValid);
            // Each end angle set keeps the end miter's other one.
            profile.MiterEndYAngle = 80;
            profile.MiterEndXAngle = 70;
            // Each angle reads back within 3 decimals, so setting X left Y as it was.
            Assert.Equal(80, profile.MiterEndYAngle, 3);
            Assert.Equal(70, profile.MiterEndXAngle, 3);
            // The original end miter is restored before the holes are added.
            profile.MiterEndPlane = end;

            // The face count before any hole, used for comparison once a hole is cut.
            var rawFaces = profile.RawGeometry.Faces.Count;
            // A hole at height 40 on the section's centre line, along Y, with values 4 and 20.
            profile.AddFeature(new ClearanceHole(new Plane(new Point3d(10, 5, 40), Vector3d.YAxis), 4, 20, false));
            // The same hole at height 60, but with 0 where the first has 4, which makes it the
            // invalid one.
            profile.AddFeature(new ClearanceHole(new Plane(new Point3d(10, 5, 60), Vector3d.YAxis), 0, 20, false));
            profile.GetGeometryForBlock(doc, out var geometry, out var attributes);
            Assert.True(((Brep)geometry[0]).Faces.Count > rawFaces); // the valid hole is cut
            Assert.Equal("!", Assert.IsType<TextDot>(geometry[1]).Text); // the invalid one is marked at its plane
            // The marker is expected to carry red as its object colour.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), attributes[1].ObjectColor.ToArgb());
            // A marked invalid hole is expected not to count as a profile error.
            Assert.False(profile.HasErrors);

            // The copy is expected to keep the shortened length and both holes.
            var copy = profile.CopyProfile3D();
            Assert.Equal(80, copy.AxisLength, 6);
            Assert.Equal(2, copy.Features.Count);
            var adapter = Assert.IsType<Profile3DAdapter>(copy.CreateAdapter(doc, Guid.Empty));
            Assert.Equal(10, adapter.ControlBinders.Count); // eight profile values and a binder per hole
            // Index 8 is the first binder after the eight profile values, belonging to the first
            // hole.
            Assert.IsType<ClearanceHoleBinder>(adapter.ControlBinders[8]);

            var goo = new Profile3DGoo(profile, new Plane(new Point3d(0, 0, 10), Vector3d.ZAxis), false);
            // The breps move with the goo's plane, so their lowest point is at z 10.
            Assert.Equal(10, goo.GetProfileBreps().Single().GetBoundingBox(true).Min.Z, 6);
            // The goo is expected to report itself invalid, giving the invalid hole as the reason.
            Assert.False(goo.IsValid);
            Assert.Equal("This profile3D has invalid features", goo.IsValidWhyNot);
        }

        [Fact]
        public void SectionsRefuseCurvesThatCannotBoundThem()
        {
            ApeCommonTests.Doc();
            // An open line is refused as an outline.
            Assert.Throws<ArgumentException>(() => new Profile2DMember(LevelOfDetail.Full, new LineCurve(Point3d.Origin, new Point3d(5, 0, 0)), new List<Curve>(), Plane.WorldXY));
            // A closed polyline whose first and third sides cross at (5, 5).
            var bowTie = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(10, 10, 0), new Point3d(10, 0, 0), new Point3d(0, 10, 0), new Point3d(0, 0, 0) });
            Assert.Equal("Invalid inputs", Assert.Throws<ArgumentException>(() => Profile2D.Create(bowTie, new List<Curve>(), Plane.WorldXY, LevelOfDetail.Full)).Message);
            // Drawn at z 1 but given world XY as its plane, the rectangle lies off that plane.
            Assert.False(new Profile2DMember(LevelOfDetail.Full, Rectangle(new Plane(new Point3d(0, 0, 1), Vector3d.ZAxis), 0, 0, 10, 10), new List<Curve>(), Plane.WorldXY).IsValid);
            // LevelOfDetail.None makes an otherwise good member invalid.
            Assert.False(new Profile2DMember(LevelOfDetail.None, Rectangle(Plane.WorldXY, 0, 0, 10, 10), new List<Curve>(), Plane.WorldXY).IsValid);

            var member = new Profile2DMember(LevelOfDetail.Full, Rectangle(Plane.WorldXY, 0, 0, 20, 10), new List<Curve>(), Plane.WorldXY);
            // The circle's centre is on the rectangle's right edge at x 20.
            Assert.False(member.SetInnerCurve(Circle(Plane.WorldXY, 20, 5, 2), Plane.WorldXY)); // crosses the outline
            Assert.True(member.SetInnerCurve(Circle(Plane.WorldXY, 5, 5, 2), Plane.WorldXY));
            // Centres at x 5 and x 7 are 2 apart, less than the radii's sum of 4, so the circles
            // overlap.
            Assert.False(member.SetInnerCurve(Circle(Plane.WorldXY, 7, 5, 2), Plane.WorldXY)); // crosses the first hole
            Assert.True(member.IsValid);
            Assert.Single(member.InnerCurves);
            // An open line is refused as a hole, and after that refusal the member is expected to
            // report itself invalid.
            Assert.False(member.SetInnerCurve(new LineCurve(new Point3d(12, 2, 0), new Point3d(15, 2, 0)), Plane.WorldXY));
            Assert.False(member.IsValid);
            // Given to the section with its outline, a hole crossing it refuses the section.
            Assert.Equal("Invalid inputs", Assert.Throws<ArgumentException>(() => Profile2D.Create(Rectangle(Plane.WorldXY, 0, 0, 20, 10), new List<Curve> { Circle(Plane.WorldXY, 20, 5, 2) }, Plane.WorldXY, LevelOfDetail.Full)).Message);

            var members = new Profile2DMemberCollection { new Profile2DMember(LevelOfDetail.Full, Rectangle(Plane.WorldXY, 0, 0, 4, 4), new List<Curve>(), Plane.WorldXY) };
            // A second member with the same level of detail is refused.
            Assert.Throws<ArgumentException>(() => members.Add(new Profile2DMember(LevelOfDetail.Full, Rectangle(Plane.WorldXY, 0, 0, 2, 2), new List<Curve>(), Plane.WorldXY)));
            members.RemoveByLOD(LevelOfDetail.Full);
            Assert.Empty(members);

            var raised = new Plane(new Point3d(0, 0, 5), Vector3d.ZAxis);
            var outline = Rectangle(raised, 0, 0, 20, 10);
            var hole = Circle(raised, 5, 5, 2);
            // The outline and the hole are both drawn on a plane at z 5.
            var onRaised = new Profile2DMember(LevelOfDetail.Full, outline, new List<Curve> { hole }, raised);
            Assert.Equal(0, onRaised.OutlineCurve.GetBoundingBox(true).Min.Z, 6); // the member's copy is moved to world XY
            Assert.Equal(5, outline.GetBoundingBox(true).Min.Z, 6); // the caller's curves stay in their plane
            Assert.Equal(5, hole.GetBoundingBox(true).Min.Z, 6);

            // A plane with normal (1, 0, 1), tilted 45° from world XY.
            var tilted = new Plane(Point3d.Origin, new Vector3d(1, 0, 1));
            // One rectangle on each plane, so the curves are not coplanar within 0.001.
            Assert.False(Profile2DCreator.CommonCurvePlane(0.001, new List<Curve> { Rectangle(Plane.WorldXY, 0, 0, 5, 5), Rectangle(tilted, 0, 0, 5, 5) }, out _, out var message));
            Assert.Equal("All curves must be coplanar", message);
            // A single self-intersecting curve fails the same check, with its own message.
            Assert.False(Profile2DCreator.CommonCurvePlane(0.001, new List<Curve> { bowTie }, out _, out message));
            Assert.Equal("Contains self intersecting curves", message);
        }

        [Fact]
        public void ProfilesAreEditableOnlyUnderTheirFeatureBundles()
        {
            ApeCommonTests.Doc();
            // Registers the nested plug-in so the permission checks read its bundle.
            Instances.SetPlugin(ApePlugIn.Instance);
            Assert.Same(ApePlugIn.Instance, Instances.SoltavexApePlugin);
            var section = Profile2D.Create(Rectangle(Plane.WorldXY, 0, 0, 20, 10), new List<Curve>(), Plane.WorldXY, LevelOfDetail.Full);
            var profile = Profile3D.Create(section, Vector3d.ZAxis, 100, UnitSystem.Millimeters, Plane.WorldXY);
            try
            {
                // Under ApeBasic the section can be edited but the profile cannot.
                ApePlugIn.Instance.Bundle = FeatureBundle.ApeBasic;
                Assert.True(section.GetEditPermissions().EditAllowed);
                Assert.False(profile.GetEditPermissions().EditAllowed);
                // Standard is expected to reverse that.
                ApePlugIn.Instance.Bundle = FeatureBundle.Standard;
                Assert.False(section.GetEditPermissions().EditAllowed);
                Assert.True(profile.GetEditPermissions().EditAllowed);
                // Creator is expected to allow neither.
                ApePlugIn.Instance.Bundle = FeatureBundle.Creator;
                Assert.False(section.GetEditPermissions().EditAllowed);
                Assert.False(profile.GetEditPermissions().EditAllowed);
            }
            finally { ApePlugIn.Instance.Bundle = FeatureBundle.Free; }
        }
    }
}
