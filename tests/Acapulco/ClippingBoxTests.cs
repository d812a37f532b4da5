/*
 * Runs the plug-in's clipping-box commands in the host on typed lines, then checks the document
 * they leave behind. The helpers chain from a box number to its parts. Wireframe finds the
 * wireframe object whose "clippingBox" user string holds that number. Box reads the
 * ClippingBoxObject stored in that wireframe's attribute user data. Planes turns the box's
 * planesID list back into plane objects. Clips asks whether a plane acts on the active viewport.
 * Each test starts its own host with the agreement accepted, so the first box it makes is number
 * 1.
 */
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Acapulco;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>acClippingBoxFull, the lite clipping box (acClippingBox), acRemoveClippingBoxes and the clean-up when a box is deleted.</summary>
    public class ClippingBoxTests
    {
        // Centre, base corner and height point of a box, as Breps.CreateBoxCenterCornerHeight asks for them.
        static readonly string[] BoxAt0 = { "0,0,0", "5,5,0", "5,5,4" };
        /// <summary>
        /// Centre 20,0,0 mirrored through corner 22,2,0 spans 18..22 in X and -2..2 in Y, 3 high,
        /// so it lies clear of BoxAt0's -5..5 square.
        /// </summary>
        static readonly string[] BoxAt20 = { "20,0,0", "22,2,0", "22,2,3" };

        /// <summary>
        /// Single throws unless exactly one object carries the number, so every lookup also checks
        /// that a box number is used only once.
        /// </summary>
        static RhinoObject Wireframe(RhinoDoc doc, int number) => doc.Objects.FindByUserString("clippingBox", number.ToString(), false).Single();
        /// <summary>
        /// The box's state lives only as user data on the wireframe's attributes; it is not an
        /// object of its own in the document.
        /// </summary>
        static ClippingBoxObject Box(RhinoDoc doc, int number) => (ClippingBoxObject)Wireframe(doc, number).Attributes.UserData.Find(typeof(ClippingBoxObject));
        static ClippingPlaneObject[] Planes(RhinoDoc doc, ClippingBoxObject box) => box.planesID.Select(id => (ClippingPlaneObject)doc.Objects.FindId(id)).ToArray();
        /// <summary>
        /// Clipping and hiding are separate: a plane clips only the viewports it lists, whether or
        /// not it is hidden (see the second box below).
        /// </summary>
        static bool Clips(RhinoDoc doc, ClippingPlaneObject plane) => plane.ClippingPlaneGeometry.ViewportIds().Contains(doc.Views.ActiveView.ActiveViewportID);

        [Fact]
        public void FullBoxMakesSixActivePlanesAndATaggedWireframe()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                // With no box in the document, the command reports that none was found and goes
                // straight to the three point prompts, with no Create/Modify choice.
                Assert.Equal(Result.Success, s.Command("acClippingBoxFull", BoxAt0));
                Assert.Contains("No ClippingBox Found!", s.Output.ToString());
                var planes = Planes(doc, Box(doc, 1));
                Assert.Equal(6, planes.Length);
                Assert.All(planes, p => Assert.True(Clips(doc, p) && !p.IsHidden));
                Assert.All(doc.Objects, o => Assert.Equal("00ClippingBox", doc.Layers[o.Attributes.LayerIndex].Name));
                // Six planes plus the wireframe make 7, in a group named after the box number.
                Assert.Equal(7, doc.Objects.FindByGroup(doc.Groups.Find("clippingBox1")).Length);
                // Centre 0,0,0 mirrored through corner 5,5,0 gives the -5,-5 corner, and the
                // height point lifts the top to z=4.
                var bounds = Box(doc, 1).BrepBounds.GetBoundingBox(true);
                Assert.Equal(new Point3d(-5, -5, 0), bounds.Min);
                Assert.Equal(new Point3d(5, 5, 4), bounds.Max);
            }
        }

        [Fact]
        public void CancelledBoxAddsNothing()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                // A cancel at the first point prompt gives Failure, not Cancel, and adds no layer
                // object, plane or wireframe.
                Assert.Equal(Result.Failure, s.Command("acClippingBoxFull", "cancel"));
                Assert.Empty(s.Host.Document.Objects);
            }
        }

        [Fact]
        public void CreateNumbersTheNextBoxAndModifySwitchesOneOn()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                s.Command("acClippingBoxFull", BoxAt0);
                // Once a box exists the command asks Create or Modify first, so "Create" comes
                // before the three points.
                Assert.Equal(Result.Success, s.Command("acClippingBoxFull", new[] { "Create" }.Concat(BoxAt20).ToArray()));
                // The count is of the boxes that existed before this run, so it is 1 while making
                // box 2.
                Assert.Contains("1 clipping box(es) found", s.Output.ToString());
                Assert.All(Planes(doc, Box(doc, 1)), p => Assert.True(p.IsHidden && !Clips(doc, p)));
                Assert.All(Planes(doc, Box(doc, 2)), p => Assert.True(p.IsHidden && Clips(doc, p))); // the new box clips with hidden planes

                // Modify picks a box by its wireframe's id, "Active" toggles the option, and the
                // empty line ends the options.
                Assert.Equal(Result.Success, s.Command("acClippingBoxFull", "Modify", Wireframe(doc, 1).Id.ToString(), "Active", ""));
                Assert.True(Box(doc, 1).Active);
                Assert.All(Planes(doc, Box(doc, 1)), p => Assert.True(Clips(doc, p)));
                // Switching box 1 on stops box 2 from clipping.
                Assert.All(Planes(doc, Box(doc, 2)), p => Assert.False(Clips(doc, p)));

                Assert.True(doc.Objects.Delete(Planes(doc, Box(doc, 1))[0], true)); // a box with a plane deleted still switches off
                // Modify run without the Active option leaves box 1 switched off, even though one
                // id in its planesID now points at a deleted object.
                Assert.Equal(Result.Success, s.Command("acClippingBoxFull", "Modify", Wireframe(doc, 1).Id.ToString(), ""));
                Assert.False(Box(doc, 1).Active);
            }
        }

        [Fact]
        public void ModifyOnAnObjectThatIsNoBoxTurnsTheBoxesOff()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                s.Command("acClippingBoxFull", BoxAt0);
                s.Command("Box", "30,0,0", "32,2,0", "1");
                doc.Objects.UnselectAll();
                var plainBox = doc.Objects.MostRecentObject().Id.ToString();
                // A plain Rhino box has no clippingBox tag; picking it must not fail the command,
                // and it switches the existing boxes off.
                Assert.NotEqual(Result.Failure, s.Command("acClippingBoxFull", "Modify", plainBox));
                Assert.All(Planes(doc, Box(doc, 1)), p => Assert.True(p.IsHidden && !Clips(doc, p)));
            }
        }

        [Fact]
        public void LiteBoxMakesPlanesOnAHiddenLayer()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                // The lite box gets no number: its group is just "clippingBox", and the 6 in that
                // group shows that no wireframe is added.
                Assert.Equal(Result.Success, s.Command("acClippingBox", BoxAt0));
                var layer = doc.Layers.FindName("acClippingBox");
                Assert.False(layer.IsVisible);
                Assert.Equal(6, doc.Objects.FindByLayer(layer).OfType<ClippingPlaneObject>().Count());
                Assert.Equal(6, doc.Objects.FindByGroup(doc.Groups.Find("clippingBox")).Length);
                // The command leaves Default as the current layer, not its hidden acClippingBox
                // layer.
                Assert.Equal(doc.Layers.FindName("Default").Index, doc.Layers.CurrentLayerIndex);
            }
        }

        [Fact]
        public void RemoveDeletesEveryBoxAndItsGroup()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                s.Command("acClippingBoxFull", BoxAt0);
                s.Command("acClippingBoxFull", new[] { "Create" }.Concat(BoxAt20).ToArray());
                // The single empty line answers the command's prompt, and both boxes, with their
                // groups, go.
                Assert.Equal(Result.Success, s.Command("acRemoveClippingBoxes", ""));
                Assert.Contains("2 clipping box(es) found", s.Output.ToString());
                Assert.Empty(doc.Objects);
                Assert.Null(doc.Groups.FindName("clippingBox1"));
            }
        }

        [Fact]
        public void RemoveWithNoBoxesDoesNothing()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                // No answers are typed here; with no boxes the command still prints a count of 0
                // and returns Nothing.
                Assert.Equal(Result.Nothing, s.Command("acRemoveClippingBoxes"));
                Assert.Contains("0 clipping box(es) found", s.Output.ToString());
            }
        }

        /// <summary>CheckDeletedObjects runs when the host is idle: a replace is no deletion, a delete takes the box's planes along.</summary>
        [Fact]
        public void DeletingTheWireframeDeletesItsPlanesButReplacingDoesNot()
        {
            using (var s = AcapulcoStart.Accepted())
            {
                var doc = s.Host.Document;
                s.Command("acClippingBoxFull", BoxAt0);
                var wireframe = Wireframe(doc, 1);
                // A replace removes and re-adds the object under the same id; the idle check must
                // not treat it as a deletion.
                doc.Objects.Replace(wireframe.Id, wireframe.Geometry);
                // List runs after the idle that followed the replace, then Delete removes the
                // wireframe, and Exit lets one more idle pass clean up.
                s.Type("List", "Delete", wireframe.Id.ToString(), "Exit").Run();
                Assert.Contains("7 object(s).", s.Output.ToString()); // listed after the idle that followed the replace
                // Deleting the wireframe takes its six planes along, leaving nothing.
                Assert.Empty(doc.Objects);
            }
        }
    }
}
