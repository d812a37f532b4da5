/*
 * Places Grasshopper components by name through the host's typed commands, then checks each
 * component's printed result or the warning or error it gives on bad input. Every test opens its
 * own GhStart, whose Place and Command return only what that one command printed, so each
 * assertion reads a single solve. Objects are referred to as "#n", numbered from 1 in the order
 * they were placed, and list inputs are typed with semicolons between the items. Annotation and
 * the text dot test look past the printout into the last placed component's first output to
 * inspect the Rhino object itself.
 */
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Xunit;

namespace Soltavex.Tests.Grasshopper
{
    /// <summary>The components of 005 placed and solved from the host, on good input and on the mistake each checks for.</summary>
    public class BlocksComponentTests
    {
        /// <summary>
        /// Takes the component placed last, flattens all the data on its first output, and unwraps
        /// the first item. It therefore works only right after placing a component whose first
        /// output holds this goo; the leader and text tests rely on the same goo type.
        /// </summary>
        static AnnotationBase Annotation(GhStart gh) => ((DimensionObjectGoo)gh.Get<global::Grasshopper.Kernel.IGH_Component>().Params.Output[0].VolatileData.AllData(true).First()).Value;

        [Fact]
        public void LinearDimensionMeasuresAlongItsPlane()
        {
            using (var gh = new GhStart())
            {
                // The points are 10 apart in X and 5 in Y, so with the third input empty the
                // reading is the straight distance √(10² + 5²) = √125 ≈ 11.18.
                Assert.Contains("LinearDimension \"11.18\"", gh.Place("LDim", "0,0,0", "10,5,0", "", "2"));
                // With the third input typed as 0,0,0, the expected reading drops to 10.00: the X
                // run alone, with the Y offset no longer counted.
                Assert.Contains("LinearDimension \"10.00\"", gh.Place("LDim", "0,0,0", "10,5,0", "0,0,0", "2"));
                // With only A typed, B gets no data and the component reports that instead of
                // giving a dimension.
                Assert.Contains("Input parameter B failed to collect data", gh.Place("LDim", "0,0,0"));
            }
        }

        [Fact]
        public void AngularDimensionMeasuresFromAToBOrTheOtherWayWhenFlipped()
        {
            using (var gh = new GhStart())
            {
                // The centre is at 0,0,0 with A on +X and B on +Y. Unflipped, the expected angle
                // is 270°, the long way round; with the fifth input true it is the 90° between
                // them.
                Assert.Contains("AngularDimension \"270°\"", gh.Place("ADim", "0,0,0", "10,0,0", "0,10,0", "2"));
                Assert.Contains("AngularDimension \"90°\"", gh.Place("ADim", "0,0,0", "10,0,0", "0,10,0", "2", "true"));
                // A placed on the centre gives no direction to measure from, and a warning is
                // expected.
                Assert.Contains("Warning: Invalid point input", gh.Place("ADim", "0,0,0", "0,0,0", "0,10,0", "2"));
            }
        }

        [Fact]
        public void RadialDimensionShowsRadiusOrDiameter()
        {
            using (var gh = new GhStart())
            {
                // The radius is the 5 from the centre to the second point, printed with an R
                // prefix.
                Assert.Contains("RadialDimension \"R5.00\"", gh.Place("RDim", "0,0,0", "5,0,0", "8,0,0"));
                // With the fifth input true, the same circle is shown as a diameter, 2 × 5 = 10,
                // with a Ø prefix.
                Assert.Contains("RadialDimension \"Ø10.00\"", gh.Place("RDim", "0,0,0", "5,0,0", "8,0,0", "", "true"));
                Assert.Contains("Input parameter L failed to collect data", gh.Place("RDim", "0,0,0", "5,0,0"));
            }
        }

        [Fact]
        public void OrdinateDimensionMeasuresXFromThePlaneOrigin()
        {
            using (var gh = new GhStart())
            {
                // With the third input empty, the point 3,4,0 reads 3.00, its own X.
                Assert.Contains("OrdinateDimension \"3.00\"", gh.Place("ODim", "3,4,0", "3,8,0"));
                // With the third input at 1,0,0, the reading is 3 − 1 = 2.00, the X measured from
                // that origin.
                Assert.Contains("OrdinateDimension \"2.00\"", gh.Place("ODim", "3,4,0", "3,8,0", "1,0,0"));
                Assert.Contains("Input parameter L failed to collect data", gh.Place("ODim", "3,4,0"));
            }
        }

        [Fact]
        public void LeaderNeedsTwoPoints()
        {
            using (var gh = new GhStart())
            {
                // Two points in one list input, split at the semicolon; the second point has Z 3.
                Assert.Contains("Leader \"note\"", gh.Place("LDR", "0,0,0;5,5,3", "note"));
                // The second point is expected to come back with Z 0, so the 3 is dropped.
                Assert.Equal(0, ((Leader)Annotation(gh)).Points3D[1].Z);
                // A single point is one short of the two a leader needs.
                Assert.Contains("Warning: Need at least 2 points to define a leader", gh.Place("LDR", "0,0,0", "note"));
            }
        }

        [Fact]
        public void TextObjectTakesHeightAndWrapsTheJustificationIndex()
        {
            using (var gh = new GhStart())
            {
                // Height 2 and justification index -1 are typed, and the empty inputs between them
                // are left unset.
                Assert.Contains("TextEntity \"Hi\"", gh.Place("Text Object", "Hi", "", "", "2", "-1"));
                var text = (TextEntity)Annotation(gh);
                Assert.Equal(2, text.TextHeight);
                // The index -1 is expected to come out as TopRight, wrapped round below zero
                // rather than refused.
                Assert.Equal(TextJustification.TopRight, text.Justification);
                Assert.Contains("Input parameter T failed to collect data", gh.Place("Text Object"));
            }
        }

        [Fact]
        public void TextDotRaisesASmallFontHeightToFive()
        {
            using (var gh = new GhStart())
            {
                // A font height of 8 passes with no warning.
                Assert.DoesNotContain("Warning", gh.Place("Text Dot", "1,2,3", "8", "Dot", "second"));
                Assert.Contains("Warning: Minimum font height is 5", gh.Place("Text Dot", "1,2,3", "2", "Dot"));
                // The dot is read from the first output the same way Annotation reads it, so the
                // raised height can be checked on the object itself.
                var dot = ((TextDotObjectGoo)gh.Get<global::Grasshopper.Kernel.IGH_Component>().Params.Output[0].VolatileData.AllData(true).First()).Value;
                Assert.Equal(5, dot.FontHeight);
            }
        }

        [Fact]
        public void DimensionStylesOfTheDocumentFeedTheDimensions()
        {
            using (var gh = new GhStart())
            {
                // The style reader's printout is expected to name the Default style.
                Assert.Contains("Dimension Styles: Default", gh.Place("Read Dimension Styles"));
                // The sixth input "#1" wires in the style reader placed just before.
                gh.Place("LDim", "0,0,0", "10,0,0", "", "1", "", "#1");
                // The parent style is expected to be the document's own style object, not a copy
                // with equal values.
                Assert.Same(gh.Doc.DimStyles[0], Annotation(gh).ParentDimensionStyle);
            }
        }

        [Fact]
        public void DefineBlockBakesADefinitionAndKeepsAnExistingOneUnlessOverwritten()
        {
            using (var gh = new GhStart())
            {
                // Each point of the list becomes one object of the block named Door.
                Assert.Contains("Block: Door BlockObject", gh.Place("Define Block", "1,1,1;2,2,2", "", "Door"));
                // The bake adds the definition to the document, with one object per point: 2 here.
                Assert.Contains("1 block definition(s) added", gh.Command("GhBake", "#1"));
                Assert.Equal(2, gh.Doc.InstanceDefinitions.Find("Door").ObjectCount);
                // A second Door made from one point, with the fifth input false so that an
                // existing name is not replaced.
                gh.Place("Define Block", "3,3,3", "", "Door", "", "false");
                Assert.Contains("Warning: You are trying to define a block with a name that already exists", gh.Command("GhBake", "#2"));
                // The empty answers leave the first four inputs as they are, and the fifth is set
                // to true.
                gh.Command("GhSet", "#2", "", "", "", "", "true");
                gh.Command("GhBake", "#2");
                // After the overwrite, the definition holds the single point of the second block.
                Assert.Equal(1, gh.Doc.InstanceDefinitions.Find("Door").ObjectCount);
            }
        }

        [Fact]
        public void BlockListNamesTheDefinitionsAfterTheirLastColon()
        {
            using (var gh = new GhStart())
            {
                // The definition name carries a prefix and a colon in front of the block's own
                // name.
                gh.Doc.InstanceDefinitions.Add("Lib : Door", "", Point3d.Origin, new GeometryBase[] { new Point(Point3d.Origin) }, null);
                // Only what follows the last colon is expected to appear, without the space after
                // it.
                Assert.Contains("Name: Door", gh.Place("Block List"));
            }
        }

        [Fact]
        public void InsertBlockFindsBlocksByNameAndDeconstructBlockTakesThemApart()
        {
            using (var gh = new GhStart())
            {
                gh.Doc.InstanceDefinitions.Add("Door", "", Point3d.Origin, new GeometryBase[] { new Point(new Point3d(1, 1, 1)) }, null);
                // Two names are given in one list, but only Door exists in the document.
                var output = gh.Place("Insert Block", "Door;Window");
                // Both names still yield an item, while Window also brings a warning.
                Assert.Contains("Block: Door BlockObject; Window BlockObject", output);
                Assert.Contains("Warning: Block 'Window' could not be found.", output);
                var parts = gh.Place("Deconstruct Block", "#1");
                // The point at 1,1,1 is the only geometry: the line is expected to end right after
                // it.
                Assert.Contains("Geometry: {1, 1, 1}" + System.Environment.NewLine, parts);
                // The names output keeps both names, in input order.
                Assert.Contains("Name: Door; Window", parts);
            }
        }

        [Fact]
        public void InsertBlockPlacesTheBlockOnItsPlaneAndLeavesTheDefinitionAsItIs()
        {
            using (var gh = new GhStart())
            {
                gh.Doc.InstanceDefinitions.Add("Gate", "", Point3d.Origin, new GeometryBase[] { new Point(new Point3d(1, 0, 0)) }, null);
                // Placed on a plane at 10,0,0, the definition's point 1,0,0 is expected at 10 + 1
                // = 11 in X.
                gh.Place("Insert Block", "Gate", "10,0,0");
                Assert.Contains("Geometry: {11, 0, 0}", gh.Place("Deconstruct Block", "#1"));
                gh.Command("GhBake", "#1");
                // Baked, the instance sits at the plane origin while the definition keeps its own
                // point.
                Assert.Equal(new Point3d(10, 0, 0), gh.Doc.Objects.OfType<InstanceObject>().Single().InsertionPoint);
                // With no plane given, the block stays at the world origin and its point stays
                // where the definition put it.
                gh.Place("Insert Block", "Gate");
                Assert.Contains("Geometry: {1, 0, 0}", gh.Place("Deconstruct Block", "#3"));

                gh.Command("GhMenu", "#3", "2"); // Linked: the blocks come from a file, here a folder that is none
                // The third input is given a folder; reading it as a file fails with an error that
                // names the path.
                Assert.Contains("Error: File '" + System.IO.Path.GetTempPath() + "' could not be read.", gh.Command("GhSet", "#3", "", "", System.IO.Path.GetTempPath()));

                // From a file: a name it lacks is skipped and the next block bakes on its own plane, turned once.
                var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid() + ".3dm");
                // Reads the location of the definition's only object, which is a point.
                Point3d Point(InstanceDefinition definition) => ((Point)definition.GetObjects().Single().Geometry).Location;
                // Writes a new file at path with one layer and a Door definition holding one point
                // at (x, 0, 0).
                void WriteDoor(double x)
                {
                    var file = new Rhino.FileIO.File3dm();
                    file.AllLayers.Add(new Layer { Name = "Doors" });
                    file.AllInstanceDefinitions.Add("Door", "", Point3d.Origin, new GeometryBase[] { new Point(new Point3d(x, 0, 0)) }, null);
                    file.Write(path, 7);
                }
                WriteDoor(1);
                // Names and planes pair up by index. Missing takes 0,0,0 and is skipped, while
                // Door takes the plane through 10,0,0 whose X axis points toward 10,1,0.
                gh.Command("GhSet", "#3", "Missing;Door", "0,0,0;10,0,0 10,1,0 9,0,0", path);
                gh.Command("GhBake", "#3");
                var door = gh.Doc.Objects.OfType<InstanceObject>().Single(o => o.InstanceDefinition.Name == "Door");
                // That plane turns X onto +Y, so the file's point 1,0,0 lands at (10, 0, 0) + 1 ×
                // (0, 1, 0) = (10, 1, 0).
                Assert.Equal(0, (door.InstanceXform * Point(door.InstanceDefinition)).DistanceTo(new Point3d(10, 1, 0)), 6);
                // The file changed: solved again, the document's definition takes it.
                WriteDoor(2);
                // Empty answers keep every input and solve again, which reads the rewritten file.
                gh.Command("GhSet", "#3", "", "", "");
                Assert.Equal(new Point3d(2, 0, 0), Point(gh.Doc.InstanceDefinitions.Find("Door")));
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void ExplodeAttributesReadsARhinoObjectsAttributesFromTheDocument()
        {
            using (var gh = new GhStart())
            {
                // The first layer's plot colour is set before the object is added to the document.
                gh.Doc.Layers[0].PlotColor = System.Drawing.Color.Blue;
                var line = gh.Doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(5, 0, 0)), new ObjectAttributes { Name = "Rail" });
                // The object is handed to the component by its id, typed as text.
                var parts = gh.Place("Explode Attributes", line.ToString());
                Assert.Contains("Name: Rail", parts);
                Assert.Contains("Plot Color: 0,0,255", parts); // the plot colour comes from the layer, as the object's does by default
            }
        }

        [Fact]
        public void CreateAttributesFindsLayerMaterialAndLinetypeAndExplodeAttributesReadsThemBack()
        {
            using (var gh = new GhStart())
            {
                gh.Doc.Materials.Add(new Material { Name = "Steel" });
                gh.Doc.Linetypes.Add(new Linetype { Name = "Dashed" });
                // Inputs in order: name, layer, colour, material, linetype, group indices, plot
                // weight, one left empty, visibility, then user data keys and values.
                gh.Place("Create Attributes", "Door", "Default", "255,0,0", "Steel", "Dashed", "0;2", "0.5", "", "false", "k1;k2", "v1;v2");
                // "#1" is the attributes just created; exploding them should read each value back.
                var parts = gh.Place("Explode Attributes", "#1");
                foreach (var line in new[] { "Name: Door", "Layer Name: Default", "Color: 255,0,0", "Material Name: Steel", "Linetype Name: Dashed", "Group Indices: 0; 2", "Plot Weight: 0.5", "Visibility: False", "UserData Keys: k1; k2", "UserData Values: v1; v2" })
                    Assert.Contains(line, parts);
                // Group indices 0 and 2 are expected to leave the document with 3 groups.
                Assert.Equal(3, gh.Doc.Groups.Count);
                // A layer, material and linetype that do not exist, and one key against two
                // values.
                var missing = gh.Place("Create Attributes", "", "Nowhere", "", "Wood", "Dots", "", "", "", "", "k1", "a;b");
                Assert.Contains("Warning: Specified Layer not found.", missing);
                Assert.Contains("Warning: Specified Material not found.", missing);
                Assert.Contains("Warning: Specified Linetype not found.", missing);
                Assert.Contains("Warning: The user data keys and values must have the same number of items", missing);
            }
        }
    }
}
