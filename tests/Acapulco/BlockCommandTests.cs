/*
 * Runs the Acapulco block commands through AcapulcoStart: each test types a command's prompts and
 * dialog answers as lines, then checks the document's block definitions and instances and the
 * host's output. WithDoorBlock is the shared start for most tests. It makes a host whose plug-in
 * has its agreement accepted, draws one line and turns it into block Door on TurnedPlane. Each
 * start is disposed by using, which shuts the plug-ins down so the next test loads them fresh.
 */
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acBlock (MakeBlock), acAddObjectToBlock and acBlockManager (BlockManagerDialog), run in the host.</summary>
    public class BlockCommandTests
    {
        // The block's plane: origin (5,0,0), X along world Y, Y along world -X.
        static readonly string[] TurnedPlane = { "5,0,0", "5,1,0", "4,0,0" };

        /// <summary>A line from (5,0,0) to (15,0,0) made into block "Door" on the turned plane (the name typed in the dialog, then OK).</summary>
        static AcapulcoStart WithDoorBlock()
        {
            var start = AcapulcoStart.Accepted();
            // Each Command call replaces the typed input, so answers one command leaves unread
            // never reach the next.
            start.Command("Line", "5,0,0", "15,0,0");
            // The answers go in the order acBlock asks: the objects, then the plane's origin, X
            // point and Y point, then the dialog.
            start.Command("acBlock", new[] { "all" }.Concat(TurnedPlane).Concat(new[] { "2=Door", "" }).ToArray());
            return start;
        }

        [Fact]
        public void BlockIsDefinedOnTheDrawnPlaneAndPlacedWhereItsObjectsWere()
        {
            using (var s = WithDoorBlock())
            {
                var doc = s.Host.Document;
                var line = (Curve)doc.InstanceDefinitions.Find("Door").GetObjects().Single().Geometry;
                // The end (15,0,0) is (10,0,0) from the plane's origin; along X (world Y) that is
                // 0 and along Y (world -X) it is -10, giving (0,-10,0).
                Assert.Equal(new Point3d(0, -10, 0), line.PointAtEnd);
                var instance = (InstanceObject)doc.Objects.Single(); // the line itself is gone
                // Mapping back: (5,0,0) + 0·(0,1,0) + (-10)·(-1,0,0) = (15,0,0), where the line
                // ended before.
                Assert.Equal(new Point3d(15, 0, 0), instance.InstanceXform * line.PointAtEnd);
                // In RhinoCommon, 2 is IsSelected's value for a persistently selected object.
                Assert.Equal(2, instance.IsSelected(false));
            }
        }

        [Fact]
        public void BlankNameIsAskedAgainAndNoPlaneStopsTheCommand()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                s.Command("Line", "5,0,0", "15,0,0");
                // The blank name reopens the dialog, and cancel there ends the command as Cancel
                // with no block made.
                Assert.Equal(Result.Cancel, s.Command("acBlock", new[] { "all" }.Concat(TurnedPlane).Concat(new[] { "2=", "", "cancel" }).ToArray()));
                Assert.Contains("Block instance name cannot be blank", s.Output.ToString());
                // Escape at the plane's origin (the line, still selected, is taken without a pick).
                Assert.Equal(Result.Failure, s.Command("acBlock", "all", "cancel"));
                Assert.Contains("[Warning] Invalid Plane", s.Output.ToString());
                Assert.Equal(0, s.Host.Document.InstanceDefinitions.Count);
                Assert.IsType<LineCurve>(s.Host.Document.Objects.Single().Geometry);
            }
        }

        [Fact]
        public void UsedNameReplacesTheBlockOnceConfirmed()
        {
            using (var s = WithDoorBlock())
            {
                s.Command("Delete"); // the preselected instance
                s.Command("Circle", "0,0,0", "1");
                // This uses the world-axis plane at the origin and answers yes to the name clash;
                // a count of 1 shows Door was replaced, not added beside.
                s.Command("acBlock", new[] { "all", "0,0,0", "1,0,0", "0,1,0", "2=Door", "", "yes" });
                Assert.Contains("Block name already exists: Door", s.Output.ToString());
                var door = s.Host.Document.InstanceDefinitions.Find("Door");
                Assert.IsType<ArcCurve>(door.GetObjects().Single().Geometry);
                Assert.Equal(1, s.Host.Document.InstanceDefinitions.Count);
            }
        }

        [Fact]
        public void AddedObjectsJoinTheDefinitionInItsOwnSpace()
        {
            using (var s = WithDoorBlock())
            {
                s.Command("Circle", "5,5,0", "2");
                Assert.Equal(Result.Success, s.Command("acAddObjectToBlock", "all", "all")); // the block itself is left out of the objects
                var added = s.Host.Document.InstanceDefinitions.Find("Door").GetObjects().Select(o => o.Geometry).OfType<ArcCurve>().Single();
                // The circle's centre (5,5,0) is (0,5,0) from the plane origin: 5 along X (world
                // Y) and 0 along Y (world -X), so (5,0,0).
                Assert.Equal(new Point3d(5, 0, 0), added.GetBoundingBox(true).Center);
                Assert.Equal(2, s.Host.Document.Objects.Count()); // the instance and the circle; the mapped copy is gone
            }
        }

        [Fact]
        public void AddingWithoutABlockAborts()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                s.Command("Circle", "5,5,0", "2");
                // An empty answer picks no block; the command still reports Success after its
                // abort message.
                Assert.Equal(Result.Success, s.Command("acAddObjectToBlock", ""));
                Assert.Contains("No base block selected... Aborting command", s.Output.ToString());
            }
        }

        [Fact]
        public void ManagerListsRenamesAndSelectsBlocks()
        {
            using (var s = WithDoorBlock())
            {
                s.Command("acAddObjectToBlock", "cancel"); // leaves nothing selected
                // The manager's typed answers rename Door to Wall and select its instance; cancel
                // closes the dialog.
                Assert.Equal(Result.Success, s.Command("acBlockManager", "5.0.0=Wall", "5=0", "6", "cancel"));
                Assert.Contains("0: Door | 1 | 0 | 1 | Static | None", s.Output.ToString());
                Assert.NotNull(s.Host.Document.InstanceDefinitions.Find("Wall"));
                Assert.Equal(2, s.Host.Document.Objects.Single().IsSelected(false));
            }
        }

        [Fact]
        public void ManagerReportsAnUnknownFilterAndAnUnsavedModel()
        {
            using (var s = WithDoorBlock())
            {
                // The settings folder is new for each start, so nothing exists at this path before
                // the export is tried.
                var csv = Path.Combine(s.SettingsFolder, "blocks.csv");
                s.Command("acBlockManager", "2=zz", "7", csv, "", "cancel");
                Assert.Contains("Block name not found", s.Output.ToString());
                Assert.Contains("Save Rhino file before exporting to CSV", s.Output.ToString());
                // The unsaved model stops the export, so no file is written.
                Assert.False(File.Exists(csv));
            }
        }
    }
}
