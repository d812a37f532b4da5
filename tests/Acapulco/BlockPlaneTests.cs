using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acOrientOnBlock and acShowBlockPlane on block instances made with acBlock.</summary>
    public class BlockPlaneTests
    {
        /// <summary>A block of one line made with acBlock on the plane through origin, x and y (its dialog accepted with Enter).</summary>
        static InstanceObject MakeBlock(AcapulcoStart s, string from, string to, string origin, string x, string y)
        {
            var doc = s.Host.Document;
            s.Command("Line", from, to);
            Assert.Equal(Result.Success, s.Command("acBlock", doc.Objects.MostRecentObject().Id.ToString(), origin, x, y, ""));
            doc.Objects.UnselectAll();
            return (InstanceObject)doc.Objects.MostRecentObject();
        }

        /// <summary>Block A at the origin along world X, block B at (10,0,0) turned a quarter turn.</summary>
        static AcapulcoStart WithTwoBlocks(out InstanceObject a, out InstanceObject b)
        {
            var s = AcapulcoStart.Accepted();
            a = MakeBlock(s, "0,0,0", "1,0,0", "0,0,0", "1,0,0", "0,1,0");
            b = MakeBlock(s, "10,0,0", "11,0,0", "10,0,0", "10,1,0", "9,0,0");
            return s;
        }

        [Fact]
        public void OrientOnBlockCopiesObjectsFromTheBaseBlockToTheTarget()
        {
            using (var s = WithTwoBlocks(out var a, out var b))
            {
                var doc = s.Host.Document;
                s.Command("Circle", "2,0,0", "0.5");
                var circle = doc.Objects.MostRecentObject();
                doc.Objects.UnselectAll();
                Assert.Equal(Result.Success, s.Command("acOrientOnBlock", a.Id.ToString(), circle.Id.ToString(), b.Id.ToString()));
                var copy = (Curve)doc.Objects.MostRecentObject().Geometry;
                Assert.NotEqual(circle.Id, doc.Objects.MostRecentObject().Id);
                Assert.True(copy.TryGetCircle(out var c));
                Assert.Equal(0, c.Center.DistanceTo(new Point3d(10, 2, 0)), 9); // 2 along the target's X axis, which is world Y
            }
        }

        [Fact]
        public void OrientOnBlockWithoutABaseBlockStops()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                Assert.Equal(Result.Success, s.Command("acOrientOnBlock", ""));
                Assert.Contains("No base block selected... Aborting command", s.Output.ToString());
            }
        }

        [Fact]
        public void ShowBlockPlaneAddsTheGroupedPlaneOfEachBlock()
        {
            using (var s = WithTwoBlocks(out _, out var b))
            {
                var doc = s.Host.Document;
                Assert.Equal(Result.Success, s.Command("acShowBlockPlane", b.Id.ToString(), "AddToDocument=Grouped", ""));
                var layer = doc.Layers.FindName("acBlockPlanes");
                var group = doc.Objects.FindByGroup(doc.Groups.Find("acBlockPlane-" + b.InstanceDefinition.Name));
                Assert.Equal(5, group.Length);
                Assert.All(group, o => Assert.Equal(layer.Index, o.Attributes.LayerIndex));
                // A plane a quarter of the block's diagonal (1) wide and 1.5 times that high, on the block's X and Y axes.
                var plane = group.Select(o => o.Geometry).OfType<Brep>().Single().GetBoundingBox(true);
                Assert.Equal(0, plane.Min.DistanceTo(new Point3d(10 - 0.375, 0, 0)), 9);
                Assert.Equal(0, plane.Max.DistanceTo(new Point3d(10, 0.25, 0)), 9);
            }
        }
    }
}
