/*
 * Exercises the A.P.E. helper library against live Rhino documents: name generation, plane and box
 * math, typed command-line picking, unit switching, nested block export, edit locking and a custom
 * curve object. Most facts open a RhinoSession, which queues typed answers and captures
 * command-line output, so prompts inside the helpers read those answers in order. Facts that swap
 * RhinoApp.InputSource part-way rely on the session restoring the console when it is disposed.
 * RotatedBox supplies a brep of known volume 1000, so bounding-box results have a fixed target.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;
using Xunit;

namespace Soltavex.Tests.RhinoUtils
{
    /// <summary>Jobs of 013 Soltavex.Ape.RhinoUtils for the A.P.E. plug-in.</summary>
    public class ApeRhinoUtilsTests
    {
        static Brep RotatedBox() // 10 x 20 x 5, turned 30 degrees about Z
        {
            var brep = new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20), new Interval(0, 5)).ToBrep();
            // Rotating about the origin keeps the volume at 1000 but turns the box away from the
            // world axes, which the bounding-box facts depend on.
            brep.Rotate(RhinoMath.ToRadians(30), Vector3d.ZAxis, Point3d.Origin);
            return brep;
        }

        [Fact]
        public void NamesAreNumberedAndLettered()
        {
            // The two GetNumeric calls show the fourth argument acting as a minimum digit width
            // and the fifth as a count: 7 at width 3 gives "P-007", and next is one past the last
            // number used.
            NameGenerator.GetNumeric("P-", "", 7, 3, 3, out var numbers, out var next);
            Assert.Equal(new[] { "P-007", "P-008", "P-009" }, numbers);
            Assert.Equal(10, next);
            // Letters carry like digits, so "Z" rolls over to "AA"; a final argument of 2 is
            // expected to give three names here.
            NameGenerator.GetAlphabetical("", "", "Y", "A", 1, 2, out var letters, out var last);
            Assert.Equal(new[] { "Y", "Z", "AA" }, letters);
            Assert.Equal("AA", last);
            // The start "7Q" is expected to be passed over in favour of "B", and a final argument
            // of 0 still yields that one name.
            NameGenerator.GetAlphabetical("", "", "7Q", "B", 1, 0, out letters, out _);
            Assert.Equal(new[] { "B" }, letters);
        }

        [Fact]
        public void PlaneHelpersOffsetFlipAndCompare()
        {
            var xy = Plane.WorldXY;
            // With the flag set, the offset moves the plane against its normal, so 5 lands at Z =
            // -5.
            Assert.Equal(-5, xy.Offset(5, true).OriginZ, 9);
            Assert.True(xy.IsPointAbovePlane(new Point3d(1, 1, 2)));
            Assert.False(xy.IsPointAbovePlane(new Point3d(1, 1, -2)));
            // A point 0.0001 above is expected not to count as above, so the check allows a small
            // band around the plane.
            Assert.False(xy.IsPointAbovePlane(new Point3d(1, 1, 0.0001)));
            var flipped = xy.ReversePlaneZDir();
            Assert.Equal(-1, flipped.ZAxis.Z, 9);
            Assert.False(xy.IsCoplanar(flipped, 0.001));
            // Opposite normals fail the default check; the extra true argument is expected to
            // accept them.
            Assert.True(xy.IsCoplanar(flipped, 0.001, true));
            Assert.Equal(21, Planes.GetRotatedPlanes(xy, 30).Count);
            Assert.Equal(new Point3d(1, 2, 3), Planes.GetFromTransform(Transform.Translation(1, 2, 3)).Origin);
        }

        [Fact]
        public void PlanesAndObjectsArePickedFromTypedInput()
        {
            // The queued lines feed the prompts in order: three points for the first plane, then
            // "cancel" for the second.
            using (var s = new RhinoSession("0,0,0", "2,0,0", "1,3,0", "cancel", "", "", ""))
            {
                var line = s.Doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
                var box = s.Doc.Objects.AddBrep(RotatedBox());
                // Points (0,0,0), (2,0,0) and (1,3,0) give X along +X with the third point on the
                // +Y side, so the normal is +Z.
                var plane = Get.GetPlane();
                Assert.Equal(Vector3d.ZAxis, plane.Value.ZAxis);
                Assert.Null(Get.GetPlane());

                // The box id is typed first and refused by the curve filter with a "cannot be
                // selected" message; the prompt then takes the line id, and nothing is left
                // selected.
                RhinoApp.InputSource = new System.IO.StringReader($"{box}\n{line}\n");
                var picked = Get.GetObject(s.Doc, "Pick a curve", ObjectType.Curve);
                Assert.Equal(line, picked.ObjectId);
                Assert.Contains("cannot be selected", s.Output.ToString());
                Assert.Empty(s.Doc.Objects.GetSelectedObjects(false, false));

                RhinoApp.InputSource = new System.IO.StringReader("all\n");
                // Typing "all" with the objects list limited to the box returns only the box, and
                // select: true leaves exactly it selected.
                Assert.Equal(new[] { box }, Get.GetObjects(s.Doc, objects: new List<Guid> { box }, select: true).Select(r => r.ObjectId));
                Assert.Single(Get.SelectedObjects(s.Doc));
            }
        }

        [Fact]
        public void BoxesFitTheSmallestTurn()
        {
            using (var s = new RhinoSession())
            {
                var brep = RotatedBox();
                // Searching turns up to 90 degrees is expected to find the 30-degree turn that
                // realigns the box, giving its true volume 10 x 20 x 5 = 1000.
                var box = Boxes.GetMinimalBoundingBox2D(brep, Plane.WorldXY, 90, false, out var rotation);
                Assert.Equal(30, rotation, 9);
                Assert.Equal(1000, box.Volume, 6);
                // The world-aligned box is larger: the footprint spans 10cos30 + 20sin30 ≈ 18.66
                // by 10sin30 + 20cos30 ≈ 22.32, about 2083 with height 5.
                Assert.True(Boxes.GetBox(Plane.WorldXY, new List<GeometryBase> { brep }).Volume > 1500);
                Assert.Equal(1000, new MinimalBBox(brep).MinimalBoundingBox.Volume, 3);

                // The union spans the gap between the unit boxes, 0 to 3 in X, so its volume is 3,
                // not 2.
                var grown = new Box(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1), new Interval(0, 1))
                    .Union(new Box(Plane.WorldXY, new Interval(2, 3), new Interval(0, 1), new Interval(0, 1)));
                Assert.Equal(3, grown.Volume, 9);
            }
        }

        [Fact]
        public void BoxIsDrawnFromCenterCornerAndHeight()
        {
            // Typed answers: center (0,0,0), corner (2,3,0), then a height point whose Z of 5 sets
            // the height.
            using (var s = new RhinoSession("0,0,0", "2,3,0", "7,7,5"))
            {
                var brep = Breps.CreateBoxCenterCornerHeight();
                // Corner (2,3) from center (0,0) gives half-sizes 2 and 3, so a 4 by 6 footprint
                // times 5 = 120.
                Assert.Equal(4 * 6 * 5, brep.GetVolume(), 6);
                var edges = Curves.GetEdgesFromBox(brep);
                Assert.Equal(6, edges.Count);
                Assert.All(edges, e => Assert.True(e.IsRectangle(out _)));

                var profile = Curves.RectangleCenterCorner(Point3d.Origin, new Point3d(2, 3, 0)).ToNurbsCurve();
                var extrusion = Extrusions.CreateExtrusion(profile, new Curve[0], 5);
                Assert.True(extrusion.IsBox(0.01));
                Assert.Null(Extrusions.CreateExtrusion(profile, new Curve[0], 0));
            }
        }

        [Fact]
        public void UnitContextSwitchesUnitsAndRestoresThem()
        {
            using (var s = new RhinoSession())
            {
                s.Doc.ModelUnitSystem = UnitSystem.Meters;
                var curve = new LineCurve(Point3d.Origin, new Point3d(1000, 0, 0));
                using (var context = new UnitContext(s.Doc, UnitSystem.Millimeters))
                {
                    Assert.Equal(UnitSystem.Millimeters, s.Doc.ModelUnitSystem);
                    // The tolerance is only reduced: 0.01 m is 10 mm, so 0.01 stays.
                    Assert.Equal(0.01, s.Doc.ModelAbsoluteTolerance, 12);
                    // The 1000-long curve is taken as millimeters and scaled back to meters, so
                    // afterwards its length is 1.
                    context.ScaleInContext(new[] { curve }, Point3d.Origin);
                }
                Assert.Equal(1, curve.GetLength(), 9);
                Assert.Equal(UnitSystem.Meters, s.Doc.ModelUnitSystem);
                Assert.Equal(0.01, s.Doc.ModelAbsoluteTolerance, 12);
                // 2500 mm in a meter document is 2.5; the unit-system overload gives 0.0254 for
                // one inch, one inch in meters.
                Assert.Equal(2.5, Numbers.GetValInRhinoUnitSystem(s.Doc, 2500), 9);
                Assert.Equal(0.0254, Numbers.GetValInRhinoUnitSystem(1, UnitSystem.Inches), 9);
            }
        }

        [Fact]
        public void UnitContextReducesTheToleranceFromMillimetersToMeters()
        {
            using (var s = new RhinoSession())
            {
                s.Doc.ModelUnitSystem = UnitSystem.Millimeters;
                s.Doc.ModelAbsoluteTolerance = 0.01;
                // Here the tolerance is rescaled to keep its length: 0.01 mm is 0.00001 m, and
                // 0.01 returns on dispose.
                using (new UnitContext(s.Doc, UnitSystem.Meters))
                {
                    Assert.Equal(UnitSystem.Meters, s.Doc.ModelUnitSystem);
                    Assert.Equal(0.00001, s.Doc.ModelAbsoluteTolerance, 12);
                }
                Assert.Equal(0.01, s.Doc.ModelAbsoluteTolerance, 12);
            }
        }

        [Fact]
        public void NestedBlockGeometryIsCollectedAndExported()
        {
            using (var s = new RhinoSession())
            {
                var layer = s.Doc.Layers.AddLayerByFullPath("Parts::Bolts", Color.Red);
                Assert.Equal("Parts::Bolts", layer.FullPath);
                Assert.Same(layer, s.Doc.Layers.AddLayerByFullPath("Parts::Bolts", Color.Red));

                var inner = s.Doc.InstanceDefinitions.AddInstanceDefinition(new List<GeometryBase> { new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)) },
                    new List<ObjectAttributes> { new ObjectAttributes { LayerIndex = layer.Index } }, "Inner", Point3d.Origin);
                var nested = new InstanceReferenceGeometry(s.Doc.InstanceDefinitions[inner].Id, Transform.Translation(0, 5, 0));
                var outer = s.Doc.InstanceDefinitions.AddInstanceDefinition(new List<GeometryBase> { nested }, new List<ObjectAttributes> { new ObjectAttributes() }, "Outer", Point3d.Origin);
                var instance = s.Doc.Objects.AddBlockToDocument(outer, new ObjectAttributes(), Transform.Translation(10, 0, 0));

                // Flattening composes both transforms: the line start (0,0,0) moves 5 in Y from
                // the nesting and 10 in X from the placement, reaching (10,5,0), and keeps the
                // inner object's layer.
                instance.GetInternalBlockGeometries(out var geometries, out var attributes);
                Assert.Equal(new Point3d(10, 5, 0), ((Curve)geometries.Single()).PointAtStart);
                Assert.Equal(layer.Index, attributes.Single().LayerIndex);
                // Use only inside Outer counts as one reference; placing Inner again at top level
                // makes two.
                Assert.False(s.Doc.InstanceDefinitions[inner].HasMoreThanOneReference());
                s.Doc.Objects.AddBlockToDocument(inner, new ObjectAttributes(), Transform.Identity);
                Assert.True(s.Doc.InstanceDefinitions[inner].HasMoreThanOneReference());

                var file = new File3dm();
                // Exporting one instance is expected to bring both definitions and the nested
                // line's layer, yet add a single object.
                file.AddRhinoObjects(new List<RhinoObject> { instance });
                Assert.Equal(new[] { "Outer", "Inner" }.OrderBy(n => n), file.AllInstanceDefinitions.Select(d => d.Name).OrderBy(n => n));
                Assert.Contains(file.AllLayers, l => l.FullPath == "Parts::Bolts");
                Assert.Single(file.Objects);
            }
        }

        /// <summary>
        /// A command answering to the name BlockEdit that asks for an object and keeps the prompt's
        /// result, so the fact can see whether the prompt completed.
        /// </summary>
        class BlockEdit : Command
        {
            public Result PickResult;
            public override string EnglishName => "BlockEdit";
            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                var go = new GetObject();
                go.SetCommandPrompt("Select block to edit");
                go.Get();
                return PickResult = go.CommandResult();
            }
        }

        [Fact]
        public void LockForEditLocksRefusesBlockEditAndCleansUp()
        {
            using (var s = new RhinoSession())
            {
                var kept = s.Doc.Objects.AddPoint(Point3d.Origin);
                var session = new LockForEdit(s.Doc);
                Assert.False(session.BlockEditorOpenAtStart);
                session.Lock();
                Assert.True(s.Doc.Objects.Find(kept).IsLocked);

                var added = s.Doc.Objects.AddPoint(new Point3d(1, 0, 0));
                s.Doc.InstanceDefinitions.Add("Temp", "", Point3d.Origin, new Rhino.Geometry.Point(Point3d.Origin), null);
                s.Doc.Objects.Select(added);
                var blockEdit = new BlockEdit();
                Command.Register(blockEdit); // Rhino's own command, registered as the host registers its own
                // While locked, running BlockEdit is expected to be cancelled, its prompt reports
                // Cancel too, and the new point stays visible.
                Assert.Equal(Result.Cancel, RhinoApp.ExecuteCommand(s.Doc, "BlockEdit"));
                Assert.Equal(Result.Cancel, blockEdit.PickResult);
                Assert.False(s.Doc.Objects.Find(added).IsHidden);

                // Dispose undoes the session: kept is unlocked, and the point and the Temp
                // definition added during it are deleted.
                session.Dispose();
                Assert.True(session.IsDisposed);
                Assert.False(s.Doc.Objects.Find(kept).IsLocked);
                Assert.Null(s.Doc.Objects.Find(added));
                Assert.True(s.Doc.InstanceDefinitions.Find("Temp", false).IsDeleted);
            }
        }

        [Fact]
        public void CustomCurveFollowsTheDocumentsMoves()
        {
            using (var s = new RhinoSession())
            {
                var custom = new ApeCustomCurve(new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)));
                s.Doc.Objects.AddRhinoObject(custom, (Curve)custom.Geometry);
                // Transform with true replaces the original under a new id, so the object is
                // looked up again; both Geometry and CurveGeometry must show the lift of 2.
                var moved = (ApeCustomCurve)s.Doc.Objects.Find(s.Doc.Objects.Transform(custom.Id, Transform.Translation(0, 0, 2), true));
                Assert.Equal(2, ((Curve)moved.Geometry).PointAtStart.Z, 9);
                Assert.Equal(2, moved.CurveGeometry.PointAtStart.Z, 9);
            }
        }
    }
}
