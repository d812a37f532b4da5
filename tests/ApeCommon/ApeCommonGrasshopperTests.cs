/*
 * Tests that element and feature goo survive a write and read through a GH_Archive, that element
 * goo bakes as a block scaled to the model, and that dropped goo can be collected. CutterGoo is
 * the smallest subclass of ApeGeometricGoo that can be built, and it serves as the element goo
 * under test. ThroughArchive writes any goo to XML under the key "Goo" and reads it into a fresh
 * instance. The element tests use the shared headless document and hole cutter from
 * ApeCommonTests.
 */
using System;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.ProxyFeatures;
using ApeCommon.Grasshopper.Goo;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.ApeCommon
{
    /// <summary>The goo of 009 ApeCommon.Grasshopper: elements and features carried through Grasshopper.</summary>
    public class ApeCommonGrasshopperTests
    {
        /// <summary>The plainest element goo: validity is the element's.</summary>
        class CutterGoo : ApeGeometricGoo<CutterProxy>
        {
            /// <summary>
            /// The parameterless constructor is what ThroughArchive's new() constraint calls to
            /// make the instance it reads into.
            /// </summary>
            public CutterGoo() { }
            public CutterGoo(CutterProxy proxy, Plane plane, bool restricted) : base(proxy, plane, restricted) { }
            public override string TypeName => "Cutter";
            public override string TypeDescription => "Cutter element";
            public override IGH_Goo Duplicate() => DuplicateGeometry();
            /// <summary>
            /// The copy gets the same proxy, plane and restricted flag as the original.
            /// </summary>
            public override IGH_GeometricGoo DuplicateGeometry() => new CutterGoo(m_value, elementPlane, runRestricted);
            public override IGH_GeometricGoo Transform(Transform xform) => null;
            public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;
            public override string ToString() => TypeName;
            /// <summary>
            /// Validity depends only on whether a proxy is held.
            /// </summary>
            protected override bool CheckValidity() => m_value != null;
        }

        /// <summary>
        /// Each step is asserted, so a failed serialize, parse or extract fails the test there
        /// rather than leaving a half-read goo.
        /// </summary>
        static T ThroughArchive<T>(GH_IO.GH_ISerializable goo) where T : GH_IO.GH_ISerializable, new()
        {
            var archive = new GH_Archive();
            archive.AppendObject(goo, "Goo");
            var read = new GH_Archive();
            Assert.True(read.Deserialize_Xml(archive.Serialize_Xml()));
            var back = new T();
            Assert.True(read.ExtractObject(back, "Goo"));
            return back;
        }

        [Fact]
        public void ElementGooKeepsItsPlaneAndBakesScaledToTheModel()
        {
            var doc = ApeCommonTests.Doc();
            var proxy = ApeCommonTests.HoleCutter();
            proxy.ElementUnitSystem = UnitSystem.Meters;
            // This plane's X axis is world Y, so the element's point (1,0,0) should land on the
            // world Y axis once baked.
            var plane = new Plane(Point3d.Origin, Vector3d.YAxis, -Vector3d.XAxis); // turned a quarter about Z
            var goo = new CutterGoo(proxy, plane, false);

            var back = ThroughArchive<CutterGoo>(goo);
            Assert.Equal(plane.XAxis, back.ElementPlane.XAxis);
            Assert.Equal(proxy.Id, back.Value.Id);

            Assert.True(goo.BakeGeometry(doc, new ObjectAttributes(), out Guid id));
            var block = (InstanceObject)doc.Objects.FindId(id);
            // With a model in millimetres this is 1000, so the baked point is expected at (0,
            // 1000, 0).
            var scale = RhinoMath.UnitScale(UnitSystem.Meters, doc.ModelUnitSystem);
            var placed = block.InstanceXform * new Point3d(1, 0, 0);
            Assert.Equal(0, placed.X, 6);
            Assert.Equal(scale, placed.Y, 6);

            // The third argument marks the goo restricted; such goo does not bake, and the id is
            // left as Guid.Empty.
            Assert.False(new CutterGoo(proxy, plane, true).BakeGeometry(doc, new ObjectAttributes(), out Guid none));
            Assert.Equal(Guid.Empty, none);

            // Goo that references a block stores only the block.
            var referenced = new CutterGoo(proxy, plane, false) { ReferenceID = id };
            // Only the reference comes back from the archive, and Value is null.
            var referencedBack = ThroughArchive<CutterGoo>(referenced);
            Assert.Equal(id, referencedBack.ReferenceID);
            Assert.Null(referencedBack.Value);
        }

        [Fact]
        public void ElementGooLetGoOfIsCollected()
        {
            ApeCommonTests.Doc();
            var proxy = ApeCommonTests.HoleCutter();
            WeakReference goo = null;
            // The goo is made on another thread, so no local on this thread's stack keeps it
            // alive. Collecting twice with finalizers run in between means the assert checks that
            // nothing else keeps it reachable.
            var solution = new System.Threading.Thread(() => goo = new WeakReference(new CutterGoo(proxy, Plane.WorldXY, false)));
            solution.Start();
            solution.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(goo.IsAlive);
        }

        [Fact]
        public void FeatureGooTransformsACopyAndPreviewsTheCutter()
        {
            var hole = new ClearanceHole(Plane.WorldXY, 5, 10, false);
            var goo = new FeatureGoo(hole);
            Assert.Equal("Clearance Hole", goo.ToString());
            Assert.Equal(hole.CutterBrep.GetBoundingBox(true).Max, goo.Boundingbox.Max);

            // Transform returns new goo around a moved copy, and the original hole's plane stays
            // at Z 0. Duplicate, by contrast, shares the same feature object.
            var moved = (FeatureGoo)goo.Transform(Transform.Translation(0, 0, 5));
            Assert.Equal(5, ((Cutter)moved.Value).Plane.OriginZ);
            Assert.Equal(0, hole.Plane.OriginZ);
            Assert.Same(hole, ((FeatureGoo)goo.Duplicate()).Value);

            var blockId = Guid.NewGuid();
            goo.ReferenceID = blockId;
            Assert.Equal("Referenced Clearance Hole " + blockId, goo.ToString());
            var back = ThroughArchive<FeatureGoo>(goo);
            Assert.Equal(blockId, back.ReferenceID);
            Assert.Equal(5, Assert.IsType<ClearanceHole>(back.Value).Diameter); // the feature itself is saved and read back
            // A zero diameter gives an invalid feature, and ToString then reports "Invalid"
            // instead of the feature name.
            Assert.Equal("Invalid", new FeatureGoo(new ClearanceHole(Plane.WorldXY, 0, 10, false)).ToString());
        }
    }
}
