/*
 * Tests run the plug-in's part commands by name through a PartsSession. A session starts the host,
 * defines a "Ring" A.P.E. definition from a slider Radius and a circle Profile, and places blocks
 * of it at given x values. PartsSession.Type feeds command lines and returns the text printed
 * meanwhile. The tests then check the document's blocks, the element kept in ApeDefinitionTable
 * for each block's definition, and the files the commands write. new PartsSession() runs in free
 * mode, while PartsSession.Licensed adds a creator licence. Blocks, ElementOf and ProfileOf are
 * internal so that PartRuleTests can reuse them.
 */
using System.IO;
using System.Linq;
using ApeCommon.ApeIO;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.FileManagement;
using Soltavex.Ape.RhinoUtils;
using Xunit;

namespace Soltavex.Tests.ApeParts
{
    /// <summary>The part commands of the A.P.E. plug-in, each run by name from the host's command line.</summary>
    public class PartCommandTests
    {
        internal static InstanceObject[] Blocks(PartsSession s) => s.Doc.Objects.OfType<InstanceObject>().ToArray();
        /// <summary>
        /// A block's element is found through its instance definition's index in
        /// ApeDefinitionTable, so blocks that share a definition share one element.
        /// </summary>
        internal static ElementBase ElementOf(InstanceObject block) => ApeDefinitionTable.GetFromIDefIndex(block.InstanceDefinition.Index).ElementBase;
        /// <summary>
        /// Single throws unless the definition holds exactly one ArcCurve. Its arc is rebuilt as a
        /// circle from the arc's plane and radius, in the definition's own coordinates, not the
        /// block's.
        /// </summary>
        internal static Circle ProfileOf(InstanceObject block) => block.InstanceDefinition.GetObjects().Select(o => o.Geometry).OfType<ArcCurve>().Single().Arc is var a ? new Circle(a.Plane, a.Radius) : Circle.Unset;

        [Fact]
        public void InsertAndEditFeaturesStopWithoutADeveloperLicence()
        {
            using (var s = new PartsSession())
            {
                var block = s.Place(s.Define(), 0);
                var output = s.Type("apeInsert", "apeEditFeatures");
                // The two commands fail separately, so the licence message is printed once each,
                // on two lines.
                Assert.Equal(2, output.Split('\n').Count(l => l.Contains("This command needs Developer License to run")));
                Assert.DoesNotContain("Edit Mode", output);
                // Neither command added a block or replaced the one that was placed.
                Assert.Single(Blocks(s));
            }
        }

        [Fact]
        public void InsertPlacesTheNamedDefinitionWithItsParametersTypedIn()
        {
            using (var s = PartsSession.Licensed())
            {
                var ring = s.Define();
                // This circle, centred at (5,0,0) with radius 3, is picked later as the Profile
                // input.
                var profile = s.Doc.Objects.AddCircle(new Circle(new Point3d(5, 0, 0), 3));
                // The first insert names an unknown block. The second turns EditParameters on and
                // answers with the name, the point, a radius of 4 and the profile's id.
                s.Type("apeInsert", "Nothing", "apeInsert", "EditParameters", "Ring", "5,0,0", "4", profile.ToString(),
                    // EditParameters, kept from the last insert, turned off again; the point picked in Rhino's Insert
                    "apeInsert", "EditParameters", "DynamicInsertion", "Ring", "-3,0,0");

                // the unknown name placed nothing; the edited parameters made a definition of their own
                var blocks = Blocks(s).OrderBy(b => b.InsertionPoint.X).ToArray();
                Assert.Equal(2, blocks.Length);
                Assert.Equal(new Point3d(-3, 0, 0), blocks[0].InsertionPoint);
                Assert.Equal(ring.Index, blocks[0].InstanceDefinition.Index);
                var block = blocks[1];
                // The edited block is checked through its transform rather than its insertion
                // point.
                Assert.Equal(new Point3d(5, 0, 0), block.InstanceXform * Point3d.Origin);
                Assert.NotEqual(ring.Index, block.InstanceDefinition.Index);
                Assert.Equal("Ring 01", block.InstanceDefinition.Name);
                // The radius comes from the picked profile circle, 3, not from the slider.
                Assert.Equal(3, ProfileOf(block).Radius, 6);
                Assert.Equal(4.0, ((GHElement)ElementOf(block)).Inputs[0].Value);
                // The Ring definition's own element keeps its default radius of 2, so editing the
                // inserted parameters did not change it.
                Assert.Equal(2.0, ((GHElement)ApeDefinitionTable.GetFromIDefIndex(ring.Index).ElementBase).Inputs[0].Value);
            }
        }

        [Fact]
        public void EditBlocksGivesTheInputsAsObjectsThatReSolveTheBlockWhenMoved()
        {
            // free access, given in internal mode, lets anyone edit the part's inputs
            using (var s = PartsSession.Licensed(LicenseMode.Internal))
            {
                var definition = s.Define();
                // MakeAccessFree reports success only because the session runs in internal mode.
                Assert.True(ApeDefinitionTable.GetFromIDefIndex(definition.Index).ElementBase.MakeAccessFree(SoltavexApePlugIn.Instance));
                var block = s.Place(definition, 10);
                s.Type("apeEditBlocks", block.Id.ToString(), "");
                var edit = s.Doc.Objects.Single(o => o.Attributes.Name == "Edit Circle");
                // The profile is centred at the origin in the definition and the block sits at x
                // 10, so the edit circle appears at (10,0,0) in world coordinates.
                Assert.Equal(new Point3d(10, 0, 0), ((ArcCurve)edit.Geometry).Arc.Center);

                s.Type("Move", edit.Id.ToString(), "10,0,0", "12,0,0");
                block = Assert.Single(Blocks(s));
                // The edit circle moved from 10 to 12, and 12 - 10 = 2 is the new local centre of
                // the definition's profile.
                Assert.Equal(new Point3d(2, 0, 0), ProfileOf(block).Center);
                // The block itself did not move; the definition was re-solved instead.
                Assert.Equal(new Point3d(10, 0, 0), block.InstanceXform * Point3d.Origin);

                // a grip moved so that no circle is left is put back
                s.Type("PointsOn", edit.Id.ToString());
                var grip = s.Doc.Objects.FindId(edit.Id).GetGrips()[0];
                // (an empty line: Rhino's idle passes again, when the edit sees the change)
                Assert.Contains("Some geometries have been reverted as a result of invalid Input", s.Type("Move", grip.Id.ToString(), "13,0,0", "17,0,0", ""));
                // The edit object is still a circle within 0.01, and its centre is back at 12,
                // where it was before the grip moved.
                Assert.True(((Curve)s.Doc.Objects.FindId(edit.Id).Geometry).TryGetCircle(out var reverted, 0.01));
                Assert.Equal(new Point3d(12, 0, 0), reverted.Center);
                // The rejected grip move left the block's profile at local x 2.
                Assert.Equal(new Point3d(2, 0, 0), ProfileOf(Assert.Single(Blocks(s))).Center);

                // run again on the block, the edit ends and its objects go
                s.Type("apeEditBlocks", block.Id.ToString(), "");
                Assert.DoesNotContain(s.Doc.Objects, o => o.Attributes.Name == "Edit Circle");
            }
        }

        [Fact]
        public void EditFeaturesPutsTheCuttersBackWhereTheEditorLeftThem()
        {
            using (var s = PartsSession.Licensed())
            {
                var definition = s.Define();
                var element = ApeDefinitionTable.GetFromIDefIndex(definition.Index).ElementBase;
                // The hole's plane is centred at (1,0,0) in the definition's coordinates, before
                // any block is placed.
                element.AddFeature(new ClearanceHole(new Plane(new Point3d(1, 0, 0), Vector3d.ZAxis), 0.5, 2, false));
                var block = s.Place(definition, 10);

                // Each run selects the block and ends the selection with an empty line. The first
                // is closed with 2 and the second with 1.
                var output = s.Type("apeEditFeatures", block.Id.ToString(), "", "2", "apeEditFeatures", block.Id.ToString(), "", "1");
                Assert.Contains("== Edit Mode ==", output);
                var edited = ElementOf(Assert.Single(Blocks(s)));
                Assert.NotSame(element, edited); // cancelled first, then applied as a new state
                // The hole is back at local (1,0,0), although the block sits at x 10.
                Assert.Equal(new Point3d(1, 0, 0), edited.Features.OfType<ClearanceHole>().Single().Plane.Origin);
                // The block is unlocked again after the edit ends.
                Assert.False(Blocks(s)[0].IsLocked);
            }
        }

        [Fact]
        public void EditFeaturesTakesACutterMovedBesideItsWindowBeforeApply()
        {
            using (var s = PartsSession.Licensed())
            {
                var definition = s.Define();
                ApeDefinitionTable.GetFromIDefIndex(definition.Index).ElementBase.AddFeature(new ClearanceHole(new Plane(new Point3d(1, 0, 0), Vector3d.ZAxis), 0.5, 2, false));
                var block = s.Place(definition, 10);

                // the cutter (the one object not locked for the edit) moved on the command line, then "Apply Changes" (1)
                s.Type("apeEditFeatures", block.Id.ToString(), "", "Move", "all", "0,0,0", "0,3,0", "1");
                var edited = ElementOf(Assert.Single(Blocks(s)));
                // The block is a pure translation, so the world move carries over unchanged:
                // (1,0,0) + (0,3,0) = (1,3,0) in the definition.
                Assert.Equal(new Point3d(1, 3, 0), edited.Features.OfType<ClearanceHole>().Single().Plane.Origin);
            }
        }

        [Fact]
        public void ExportPartWritesAPartFileThatReadsBackAsTheElement()
        {
            using (var s = PartsSession.Licensed())
            {
                var block = s.Place(s.Define(), 0);
                string path = Path.Combine(s.Folder, "ring.apt");
                // There are five runs: a cancelled dialog, one given an empty name, one given the
                // path, a scripted run with an uppercase .APT extension, and a scripted run with
                // the path.
                var output = s.Type("apeExportPart", "cancel", "apeExportPart", block.Id.ToString(), "", "apeExportPart", block.Id.ToString(), path,
                    "-apeExportPart", block.Id.ToString(), Path.ChangeExtension(path, ".APT"), "-apeExportPart", block.Id.ToString(), path);

                // the cancelled dialog and the scripted run with another extension wrote nothing
                Assert.Equal(new[] { path }, Directory.GetFiles(s.Folder));
                Assert.Contains("Invalid extension used. Please use .apt to save files", output);
                // The expected text is matched exactly as the command prints it.
                Assert.Contains("Sucessfully saved!", output);
                var element = Assert.IsType<GHElement>(ApePartFile.Read(path).ElementBase);
                Assert.Equal(new[] { "Radius", "Profile" }, element.Inputs.Select(i => i.Name));
                // The part file read back keeps the element's Id and its two inputs in order.
                Assert.Equal(ElementOf(block).Id, element.Id);
            }
        }

        [Fact]
        public void ExportDefinitionWritesTheGrasshopperSourceOfTheBlock()
        {
            using (var s = PartsSession.Licensed())
            {
                var block = s.Place(s.Define(), 0);
                // The path is given without an extension, and the file is then read from
                // ring.adef.
                s.Type("apeExportDefinition", block.Id.ToString(), Path.Combine(s.Folder, "ring"));

                var file = ApeDefFile.Read(Path.Combine(s.Folder, "ring.adef"));
                Assert.Equal(((GHElement)ElementOf(block)).SourceDefinition.DocumentID, file.SourceDefinition.DocumentID);
            }
        }

        [Fact]
        public void ScaleToUnitsRescalesAPartMadeInOtherUnits()
        {
            using (var s = PartsSession.Licensed())
            {
                var definition = s.Define(); // in millimetres
                // The model switches to metres without scaling existing geometry, so the
                // definition's millimetre sizes stay as they are.
                s.Doc.AdjustModelUnitSystem(UnitSystem.Meters, false);
                var wrong = s.Place(definition, 1000);
                // This block already carries a 0.001 scale about the origin, so it fits metres.
                var right = s.Doc.Objects.FindId(s.Doc.Objects.AddInstanceObject(definition.Index, Transform.Scale(Point3d.Origin, 0.001))) as InstanceObject;
                s.Type("apeScaleToUnits", wrong.Id + " " + right.Id, "");

                var blocks = Blocks(s).OrderBy(b => b.InsertionPoint.X).ToArray();
                // The pre-scaled block maps 500 to 0.5, the same as before, so the command left it
                // untouched.
                Assert.Equal(new Point3d(0.5, 0, 0), blocks[0].InstanceXform * new Point3d(500, 0, 0)); // untouched
                // The block placed at x 1000 now sits at 1, because its translation was scaled by
                // 0.001 too.
                Assert.Equal(new Point3d(1, 0, 0), blocks[1].InstanceXform * Point3d.Origin);
                // One local unit now spans 0.001: 1 + 0.001 = 1.001.
                Assert.Equal(new Point3d(1.001, 0, 0), blocks[1].InstanceXform * new Point3d(1, 0, 0));
            }
        }

        [Fact]
        public void LabelShowsItsDialog()
        {
            using (var s = new PartsSession())
                Assert.Contains("-- closed \"\"", s.Type("apeLabel", "cancel"));
        }

        [Fact]
        public void TestExtrusionExtrudesAPickedProfile()
        {
            using (var s = new PartsSession())
            {
                var profile = s.Doc.Objects.AddCircle(new Circle(2));
                // Two sets of three points are given, the second set 10 higher in z, followed by
                // the profile's id.
                s.Type("apeTestExtrusion", "0,0,0", "1,0,0", "0,1,0", "0,0,10", "1,0,10", "0,1,10", profile.ToString());
                var extrusion = s.Doc.Objects.Select(o => o.Geometry).OfType<Extrusion>().Single();
                // The extrusion's path spans the 10 units between the two sets of points.
                Assert.Equal(10, extrusion.PathLineCurve().Line.Length, 6);
            }
        }

        [Fact]
        public void BlocksWithGlobalInputsAddedTogetherAreAllKeptInTheTable()
        {
            using (var s = new PartsSession())
            {
                var definition = s.Define();
                var element = (GHElement)ApeDefinitionTable.GetFromIDefIndex(definition.Index).ElementBase;
                element.Inputs[0].GlobalParameter = true;
                // Load is called after the input becomes global.
                element.Load();
                var onBase = s.Place(definition, 0); // on the definition's base plane: deleted and restored while the other is re-anchored
                s.Place(definition, 10);
                // An empty line lets the host's idle pass run, during which the blocks with global
                // inputs are processed.
                s.Type("");
                // The block on the definition's base plane is still in the object table after that
                // processing.
                Assert.NotNull(ApeObjectTable.GetFromBlockId(onBase.Id));

                // The tables outlive this document in the test process: its blocks and definitions are taken out of them.
                s.Type("Delete", "all", "");
                foreach (var idef in s.Doc.InstanceDefinitions.ToList())
                    s.Doc.InstanceDefinitions.Delete(idef.Index, true, true);
                s.Type("");
            }
        }

        [Fact]
        public void CustomCurveIsAddedAndCarriesItsGeometryAlongAMove()
        {
            using (var s = new PartsSession())
            {
                s.Type("testCustomCurve");
                var curve = s.Doc.Objects.OfType<ApeCustomCurve>().Single();
                // The test command adds a single ApeCustomCurve that starts at (0,0,200).
                Assert.Equal(new Point3d(0, 0, 200), ((Curve)curve.Geometry).PointAtStart);
                s.Type("Move", curve.Id.ToString(), "0,0,0", "0,0,-100");
                // The move replaces the object with a moved copy; the original keeps its own curve.
                Assert.Equal(new Point3d(0, 0, 200), ((Curve)curve.Geometry).PointAtStart);
                // The document now holds the moved copy, 100 lower in z.
                curve = s.Doc.Objects.OfType<ApeCustomCurve>().Single();
                Assert.Equal(new Point3d(0, 0, 100), ((Curve)curve.Geometry).PointAtStart);

                var mesh = Mesh.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1)), 1, 1, 1);
                // The binder holds the box mesh as its value, so its contents show what happens to
                // it after a move.
                var binder = new global::ApeCommon.Adapters.MeshPickerBinder("Mesh", "Inputs", new System.Collections.Generic.List<Mesh> { mesh }, false, 0, false, null, false, null, null);
                var custom = new Soltavex.Ape.BlockEdit.CustomObjects.ApeCustomMesh(mesh, binder);
                s.Doc.Objects.AddRhinoObject(custom);
                s.Type("Move", custom.Id.ToString(), "0,0,0", "0,0,5");
                Assert.Equal(0, custom.geomMesh.GetBoundingBox(true).Min.Z, 9); // the original keeps its own mesh
                // The binder's value is the mesh moved up by 5, so the move writes into the
                // binder, not into the original object.
                Assert.Equal(5, binder.Value.Single().GetBoundingBox(true).Min.Z, 9);
            }
        }
    }
}
