/*
 * Exercises the Soltavex.RhinoUtils helpers: names that run through letters then digits, the
 * surface bisecting two faces, a plane drawn as a group, adding geometry to block definitions, and
 * the LockForEdit cycle. Document-bound facts use a RhinoSession. The LockForEdit fact calls Lock,
 * Unlock, GetNewlyAddedObjects and DeleteNewlyCreated in that order before disposing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Soltavex.RhinoUtils;
using Soltavex.RhinoUtils.Utilities;
using Xunit;

namespace Soltavex.Tests.RhinoUtils
{
    /// <summary>Jobs of 010 Soltavex.RhinoUtils for the Acapulco plug-in.</summary>
    public class RhinoUtilsTests
    {
        [Fact]
        public void NamesRunThroughLettersThenDigits()
        {
            // Width 2 pads the start "Z" to "AZ"; after Z come the digits, giving "AZ", "A0",
            // "A1", and last leaves out the prefix "N".
            NameGenerator.GetAlphaNumerical("N", "", "Z", "A", 2, 2, out var names, out var last);
            Assert.Equal(new[] { "NAZ", "NA0", "NA1" }, names);
            Assert.Equal("A1", last);
            // After "9" the sequence carries into a new place as "AA", so a count of 1 yields two
            // names.
            NameGenerator.GetAlphaNumerical("", "", "9", "A", 1, 1, out names, out _);
            Assert.Equal(new[] { "9", "AA" }, names);
            // Width 2 only pads: 100 outgrows it rather than being cut, and next is 101.
            NameGenerator.GetNumeric("", "-B", 98, 2, 3, out var numbers, out var next);
            Assert.Equal(new[] { "98-B", "99-B", "100-B" }, numbers);
            Assert.Equal(101, next);
        }

        [Fact]
        public void MiterSurfaceBisectsTwoFaces()
        {
            var floor = new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10));
            var wall = new PlaneSurface(Plane.WorldYZ, new Interval(0, 10), new Interval(0, 10));
            // Floor and wall meet at right angles along the Y axis; the bisector's normal is
            // expected along (1,0,-1), square to (1,0,1), with its centroid mid-edge at (0,5,0).
            var miter = Surfaces.GetMidAngleSurface(floor, wall, 0.01, 2, 4, 0);
            Assert.True(miter.GetNormalAtCentroidSurface(out var centroid, out var normal));
            Assert.Equal(0, normal * new Vector3d(1, 0, 1), 9);
            Assert.Equal(1, Math.Abs(normal * new Vector3d(1, 0, -1) / Math.Sqrt(2)), 9);
            Assert.Equal(new Point3d(0, 5, 0), centroid);
            // Parallel faces have no angle to bisect, so null is expected.
            Assert.Null(Surfaces.GetMidAngleSurface(floor, new PlaneSurface(new Plane(new Point3d(0, 0, 5), Vector3d.ZAxis), new Interval(0, 1), new Interval(0, 1)), 0.01, 2, 4, 0));

            // Extending 0..10 by 1 gives -1..11; with the flag set the direction reverses to
            // -11..1 and the normal flips to -Z.
            var bigger = floor.ExtendSurfaceAllDirections(1, true);
            Assert.Equal(new Interval(-11, 1), bigger.Domain(0));
            Assert.Equal(-1, bigger.NormalAt(0, 0).Z, 9);
        }

        [Fact]
        public void ShownPlaneIsAGroupOfSurfaceAndAxes()
        {
            using (var s = new RhinoSession())
            {
                var group = new Plane(new Point3d(1, 2, 3), Vector3d.XAxis).GetDebugPlane(s.Doc);
                var members = s.Doc.Groups.GroupMembers(group);
                // Four members: the surface plus three named axis lines, the Z axis 200 long.
                Assert.Equal(4, members.Length);
                Assert.Equal(new[] { "XAxis", "YAxis", "ZAxis" }, members.Select(m => m.Attributes.Name).Where(n => n != null).OrderBy(n => n));
                Assert.Equal(200, ((Curve)members.Single(m => m.Attributes.Name == "ZAxis").Geometry).GetLength(), 9);
            }
        }

        [Fact]
        public void GeometryIsAddedToABlockDefinition()
        {
            using (var s = new RhinoSession())
            {
                var index = s.Doc.InstanceDefinitions.Add("Part", "", Point3d.Origin, new Rhino.Geometry.Point(Point3d.Origin), new ObjectAttributes());
                var def = s.Doc.InstanceDefinitions[index];
                var box = new Box(new BoundingBox(0, 0, 0, 1, 1, 1)).ToBrep();
                Assert.True(Blocks.AddGeometryToInstanceDefinition(def, box, new ObjectAttributes { Name = "lid" }, s.Doc));
                // The point given when the definition was created has no name, so "lid" comes
                // second.
                Assert.Equal(new[] { null, "lid" }, def.GetObjects().Select(o => o.Attributes.Name));
                // One geometry with no attributes is a count mismatch, expected to return false.
                Assert.False(Blocks.AddGeometryToInstanceDefinition(def, new List<GeometryBase> { box }, new List<ObjectAttributes>(), s.Doc));

                var faces = box.Faces;
                var edge = faces[0].GetCommonEdge(faces[faces[0].AdjacentFaces()[0]]);
                Assert.Equal(2, edge.AdjacentFaces().Length);
                // On a box, the edge shared by neighbouring faces borders exactly two faces, and a
                // corner vertex touches three.
                Assert.Equal(3, box.Vertices[0].GetAdjacentFaces().Count);
            }
        }

        class BlockEdit : Command
        {
            public override string EnglishName => "BlockEdit";
            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                var go = new GetObject();
                go.Get();
                return go.CommandResult();
            }
        }

        [Fact]
        public void LockForEditLocksAndRemovesWhatWasAdded()
        {
            using (var s = new RhinoSession())
            {
                var kept = s.Doc.Objects.AddPoint(Point3d.Origin);
                // This LockForEdit takes no document; GetNewlyAddedObjects must run before
                // newlyAddedObjects is read and before DeleteNewlyCreated removes them.
                using (var session = new LockForEdit())
                {
                    session.Lock();
                    Assert.True(s.Doc.Objects.Find(kept).IsLocked);
                    var added = s.Doc.Objects.AddPoint(new Point3d(1, 0, 0));
                    s.Doc.Objects.Select(added);
                    Command.Register(new BlockEdit()); // Rhino's own command, registered as the host registers its own
                    Assert.Equal(Result.Cancel, RhinoApp.ExecuteCommand(s.Doc, "BlockEdit"));
                    session.Unlock();
                    session.GetNewlyAddedObjects();
                    Assert.Equal(new[] { added }, session.newlyAddedObjects);
                    session.DeleteNewlyCreated();
                }
                // Only kept remains, and it is unlocked.
                Assert.Equal(new[] { kept }, s.Doc.Objects.Select(o => o.Id));
                Assert.False(s.Doc.Objects.Find(kept).IsLocked);
            }
        }
    }
}
