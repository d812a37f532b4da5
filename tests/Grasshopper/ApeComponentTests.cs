/*
 * Places plug-in components by name in a host-driven Grasshopper session opened by GhStart. It
 * checks the text each placement or command prints, along with the objects and data left behind.
 * Place takes the component name followed by its inputs; "#n" refers to the n-th placed object,
 * and semicolons separate list items. Command sends host commands such as GhSet, GhMenu,
 * GhAddInput, GhUpgrade and GhBake to a placed object. Each job opens its own session in a using
 * block so it is disposed at the end, and Temp supplies fresh paths for the file jobs.
 */
using System;
using System.IO;
using System.Linq;
using ApeCommon.ApeIO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Grasshopper.Components;
using Xunit;

namespace Soltavex.Tests.Grasshopper
{
    /// <summary>The components of 001 placed and solved from the host, on good input and on the mistake each checks for.</summary>
    public class ApeComponentTests
    {
        /// <summary>
        /// A new GUID in N format makes every path distinct, so one job's file never collides with
        /// another's.
        /// </summary>
        static string Temp(string extension) => Path.Combine(Path.GetTempPath(), "gh-" + Guid.NewGuid().ToString("N") + extension);

        [Fact]
        public void ApeInputTakesSlidersAndRefusesWhatItCannotShow()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Number Slider", "0<4<10");
                // The slider (#1), as the input's only source, named Width, raises no warning.
                Assert.DoesNotContain("Warning", gh.Place("Ape Input", "#1", "Width"));
                gh.Place("Text Dot", "0,0,0", "8", "T");
                // GhSet replaces the input's sources with the slider and the text dot, and the
                // dot, an annotation, is refused with a warning.
                Assert.Contains("Warning: Annotation from Text Dot is currently not supported as Input", gh.Command("GhSet", "#2", "#1;#3"));
            }
        }

        [Fact]
        public void ApeBakeChecksTheDefinitionAndBakesOnlyWithALicence()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Text Dot", "0,0,0", "8", "T");
                gh.Place("ApeObjectAttributesComponent");
                gh.Place("Ape Object", "#1", "#2");
                var output = gh.Place("Ape Bake", "#3", "Part");
                // With no input component in the definition, the bake reports an error on
                // placement.
                Assert.Contains("Error: Definition should contain at least one Adaptive Parts Environment Input Component", output);
                // Without a licence, GhBake only warns, and no block definition is created.
                Assert.Contains("[Warning] No Adaptive Parts Environment license found", gh.Command("GhBake", "#4"));
                Assert.Equal(0, gh.Doc.InstanceDefinitions.Count);
            }
        }

        [Fact]
        public void ApeBakeNamesTheComponentsOfItsFindings()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Text Dot", "0,0,0", "8", "T");
                gh.Place("Ape Input", "#1", "Label");
                gh.Place("Ape Object", "1,1,1");
                var output = gh.Place("Ape Bake", "#3", "Part");
                // The input fed a text dot carries warnings, so the bake reports an error naming
                // it as well as a general warning.
                Assert.Contains("Error: Adaptive Parts Environment Input Component 'Ape Input' has warnings", output);
                Assert.Contains("Warning: Component 'Ape Input' has warnings", output);
            }
        }

        [Fact]
        public void ApeBakeSolvedAgainKeepsItsGeometryOnThePlane()
        {
            using (var gh = new GhStart())
            {
                gh.Place("ApeObjectAttributesComponent");
                gh.Place("Ape Object", "1,1,1", "#1");
                gh.Place("Ape Bake", "#2", "Part", "10,0,0");
                // Reads the single item on output 1 of the third placed component and takes the
                // location of its point.
                Point3d Placed() => ((Point)((ApeGeometryObjectGoo)gh.Get<IGH_Component>(3).Params.Output[1].VolatileData.AllData(true).Single()).Value.Geometry).Location;
                // The point at 1,1,1, baked with base point 10,0,0, comes out at -9,1,1: shifted
                // by the negated base point.
                Assert.Equal(new Point3d(-9, 1, 1), Placed());
                // Solving the bake again with empty values must not shift the point a second time.
                gh.Command("GhSet", "#3", "", "", "", "");
                Assert.Equal(new Point3d(-9, 1, 1), Placed());
            }
        }

        [Fact]
        public void ApeObjectKeepsTheBranchesOfItsGeometryTree()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Ape Object", "1,1,1");
                var component = gh.Get<IGH_Component>(1);
                var tree = new GH_Structure<IGH_GeometricGoo>();
                tree.Append(new GH_Point(new Point3d(1, 1, 1)), new GH_Path(2, 5));
                ((Param_Geometry)component.Params.Input[0]).SetPersistentData(tree);
                gh.Command("GhSet", "#1", "", "");
                // The point set on branch {2;5} comes out on that same single branch.
                Assert.Equal("{2;5}", component.Params.Output[0].VolatileData.Paths.Single().ToString());
            }
        }

        [Fact]
        public void ApePlaceWantsADefinition()
        {
            using (var gh = new GhStart())
                Assert.Contains("Warning: No A.P.E. definition defined for this component", gh.Place("Ape Place"));
        }

        [Fact]
        public void ApeImportWantsAFile()
        {
            using (var gh = new GhStart())
            {
                Assert.Contains("Warning: Please import an A.p.e definition", gh.Place("Ape Import"));
                var junk = Temp(".apt");
                File.WriteAllText(junk, "not a part file");
                // GhMenu item 1 takes the path, and a file that is not a part file is refused with
                // a message.
                Assert.Contains("Couldnt read given path", gh.Command("GhMenu", "#1", "1", junk));
            }
        }

        [Fact]
        public void ApeImportGivesADropdownInputItsPickAndItems()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Panel", "1,2,3");
                gh.Place("Point", "#1");
                gh.Place("Ape Input", "#1", "Location");
                gh.Place("Ape Object", "#2");
                gh.Place("Ape Bake", "#4", "Pin");
                gh.Place("Ape Dropdown", "a;b;c", "Pick");
                // Menu item 3 picks c, index 2, as DropdownGivesTheItemPickedFromItsMenu shows.
                gh.Command("GhMenu", "#6", "3");
                var part = Temp(".apt");
                // The part file is written from an element made of the whole definition, dropdown
                // pick included.
                Assert.True(new ApePartFile(GHElement.Create(gh.Gh)).Write(part));
                gh.Place("Ape Import");
                Assert.DoesNotContain("failed", gh.Command("GhMenu", "#7", "1", part));
                var pick = gh.Get<IGH_Component>().Params.Input.Single(p => p.Name == "Pick");
                // The imported input named Pick carries the picked index 2 as an integer.
                Assert.Equal(2, ((GH_Integer)pick.VolatileData.AllData(true).Single()).Value);
                // Its description lists the items numbered from 0.
                Assert.Contains("Pick value list \n\n0: ", pick.Description);
                Assert.Contains("\n2: ", pick.Description);
            }
        }

        [Fact]
        public void DefinitionLockIsOneOfAKind()
        {
            using (var gh = new GhStart())
            {
                // A single lock with its third input set raises no warning; the second lock makes
                // the bake report an error.
                Assert.DoesNotContain("Warning", gh.Place("AD Lock", "", "", "someone"));
                gh.Place("AD Lock");
                gh.Place("Ape Object", "1,1,1");
                Assert.Contains("Error: Document contains more than one AD Lock Component", gh.Place("Ape Bake", "#3"));
            }
        }

        [Fact]
        public void DropdownGivesTheItemPickedFromItsMenu()
        {
            using (var gh = new GhStart())
            {
                Assert.Contains("Output: a", gh.Place("Ape Dropdown", "a;b;c", "Pick"));
                var picked = gh.Command("GhMenu", "#1", "3");
                Assert.Contains("Output: c", picked);
                Assert.Contains("Index: 2", picked);
                // With no items given, the dropdown's O input fails to collect data.
                Assert.Contains("Input parameter O failed to collect data", gh.Place("Ape Dropdown"));
            }
        }

        [Fact]
        public void DropdownSwitchGivesTheSetOfTheIndex()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Ape Dropdown Switch", "0", "x;y");
                // GhAddInput adds a second set at index 1 holding p and q.
                var second = gh.Command("GhAddInput", "#1", "1", "", "p;q");
                Assert.Contains("Options: p; q", second);
                Assert.Contains("Set Name: Set 1", second);
                // Index 5 names no set, so the options print empty.
                Assert.Contains("Options: \r\n".Replace("\r\n", Environment.NewLine), gh.Command("GhSet", "#1", "5"));
            }
        }

        [Fact]
        public void AuthorGivesItsMetaDataAndIsTheOnlyAuthor()
        {
            using (var gh = new GhStart())
            {
                Assert.Contains("[Publisher] = Me", gh.Place("ApeAuthorComponent", "Me"));
                // A second author component makes the first placement's check fail with an error.
                Assert.Contains("Error: Definition should contain only one Adaptive Parts Environment Author Component", gh.Place("ApeAuthorComponent", "You"));
            }
        }

        [Fact]
        public void UpgradersMoveTheObsoleteParametersWithTheirWiresAndValues()
        {
            using (var gh = new GhStart())
            {
                gh.Place("Panel", "Street 1");
                gh.Place("ApeAuthorComponent_OBSOLETE", "Me", "#1", "Nowhere");
                gh.Place("ApeObjectAttributesComponent_OBSOLETE", "Door");
                // GhUpgrade replaces each obsolete component in place and reports each
                // replacement.
                var output = gh.Command("GhUpgrade");
                Assert.Contains("#2 Ape Author (ApeAuthorComponent_OBSOLETE) upgraded to ApeAuthorComponent.", output);
                Assert.Contains("[Publisher] = Me", output);
                // Objects is zero-based, so Objects[1] is the second placed object, #2.
                var author = Assert.IsType<ApeAuthorComponent>(gh.Gh.Objects[1]);
                Assert.Equal(new[] { "Publisher", "Company", "Copyright", "Address", "Website", "E-Mail", "Phone" }, author.Params.Input.Select(p => p.Name));
                // The panel wired to the obsolete author's second input is now the source of
                // Address, index 3.
                Assert.Equal(gh.Gh.Objects[0], author.Params.Input[3].Sources.Single());
                var attributes = Assert.IsType<ApeObjectAttributesComponent>(gh.Gh.Objects[2]);
                // The upgraded attributes component has eight inputs, the last being the user-data
                // values.
                Assert.Equal(8, attributes.Params.Input.Count);
                Assert.Equal("UserData Values", attributes.Params.Input[7].Name);
            }
        }

        [Fact]
        public void LicenseGivesItsMetaData()
        {
            using (var gh = new GhStart())
            {
                var output = gh.Place("Ape License", "MIT", "LibA;LibB", "Apache;BSD");
                Assert.Contains("= MIT", output);
                Assert.Contains("LibA", output);
                // With no inputs, the licence's E input fails to collect data.
                Assert.Contains("Input parameter E failed to collect data", gh.Place("Ape License"));
            }
        }

        [Fact]
        public void ApeObjectPairsGeometryWithAttributes()
        {
            using (var gh = new GhStart())
            {
                gh.Place("ApeObjectAttributesComponent", "Door");
                // Each of the two points is paired with the attributes, giving two objects.
                Assert.Contains("Objects: Rhino.Geometry.Point Object; Rhino.Geometry.Point Object", gh.Place("Ape Object", "1,1,1;2,2,2", "#1"));
                Assert.Contains("Input parameter G failed to collect data", gh.Place("Ape Object"));
            }
        }

        [Fact]
        public void ApeAttributesMakeTheLayerAndWantAValueForEachKey()
        {
            using (var gh = new GhStart())
            {
                // The seventh and eighth inputs are the user-string keys and values, one of each.
                Assert.Contains("Attributes: A.p.e. ObjectAttribute", gh.Place("ApeObjectAttributesComponent", "Door", "Parts::Doors", "", "", "", "", "k", "v"));
                // The layer named by the full path Parts::Doors exists in the host document after
                // the placement.
                Assert.NotNull(gh.Doc.Layers.FindByFullPath("Parts::Doors", -1) >= 0 ? "" : null);
                // Two keys with one value warns.
                Assert.Contains("Warning: The number of UserString Keys should match the number of UserString Values", gh.Place("ApeObjectAttributesComponent", "", "", "", "", "", "", "k1;k2", "v"));
            }
        }

        [Fact]
        public void PublisherStampsTheVersion()
        {
            using (var gh = new GhStart())
            {
                var output = gh.Place("Ape Publisher", "1.0", "A door");
                Assert.Contains("[Version] = 1.0", output);
                Assert.Contains("[Description] = A door", output);
                // Only the presence of the publishing date is checked, since its value changes.
                Assert.Contains("[Publishing Date]", output);
                Assert.Contains("Input parameter V failed to collect data", gh.Place("Ape Publisher"));
            }
        }

        [Fact]
        public void CalculatedMetaDataConvertsToTheTypeChosenInItsMenu()
        {
            using (var gh = new GhStart())
            {
                Assert.Contains("[Weight] = 12", gh.Place("Ape Calculated MetaData", "Weight", "12"));
                // Menu item 4 sets the output type to Integer, so converting 'heavy' fails with an
                // error.
                gh.Command("GhMenu", "#1", "4");
                Assert.Contains("Error: Failed to convert 'heavy' to type Integer", gh.Command("GhSet", "#1", "", "heavy"));
            }
        }

        [Fact]
        public void SparkBakeTriggersABakeOfItsGeometry()
        {
            using (var gh = new GhStart())
            {
                gh.Place("ApeObjectAttributesComponent", "Door");
                gh.Place("Spark Bake", "Bake", "", "1,1,1", "#1");
                var log = ((ISparkComponent)gh.Get<IGH_Component>()).Execute();
                // Executing the spark bakes the single point into the host document.
                Assert.Single(gh.Doc.Objects);
                Assert.Contains("Input parameter G failed to collect data", gh.Place("Spark Bake"));
            }
        }

        [Fact]
        public void SparkCsvExportWritesItsFileAndWantsItsExtension()
        {
            using (var gh = new GhStart())
            {
                var path = Temp(".csv");
                gh.Place("Spark export .csv", "Csv", "", path, "a;b", "1;2");
                ((ISparkComponent)gh.Get<IGH_Component>()).Execute();
                // The keys a;b form the header row a,b.
                Assert.Equal("a,b", File.ReadAllLines(path)[0]);
                // GhSet's third value changes the path to a .txt file, which the component
                // refuses.
                Assert.Contains("Error: Wrong file extension! Expected '.csv', but got .txt", gh.Command("GhSet", "#1", "", "", Temp(".txt")));
            }
        }

        [Fact]
        public void SparkTxtExportWritesItsFile()
        {
            using (var gh = new GhStart())
            {
                var path = Temp(".txt");
                gh.Place("Spark export .txt", "Txt", "", path, "hello");
                ((ISparkComponent)gh.Get<IGH_Component>()).Execute();
                Assert.Contains("hello", File.ReadAllText(path));
                Assert.Contains("Input parameter P failed to collect data", gh.Place("Spark export .txt"));
            }
        }

        [Fact]
        public void SparkVoxExportWritesVoxelsAndChecksItsResolution()
        {
            using (var gh = new GhStart())
            {
                var path = Temp(".vox");
                gh.Place("Spark export .vox", "Vox", "", path, "0,0,0;1,0,0;1,1,1", "255,0,0");
                ((ISparkComponent)gh.Get<IGH_Component>()).Execute();
                // The written file starts with the four bytes "VOX ".
                Assert.Equal("VOX ", new string(File.ReadAllBytes(path).Take(4).Select(b => (char)b).ToArray()));
                // A resolution of 2 is outside the accepted range and is reported as an error.
                Assert.Contains("Error: Resolution must be greater than 0 and less than or equal to 1.", gh.Place("Spark export .vox", "Vox", "", path, "0,0,0;1,1,1", "", "2"));
            }
        }

        [Fact]
        public void SparkVoxExportKeepsPointsOneStepApartInCellsOfTheirOwn()
        {
            using (var gh = new GhStart())
            {
                // The resolution is formatted in the invariant culture so its decimal separator is
                // a point.
                var output = gh.Place("Spark export .vox", "Vox", "", Temp(".vox"), "0,0,0;1,0,0;2,0,0;3,0,0", "255,0,0", (3 / 254.0).ToString(System.Globalization.CultureInfo.InvariantCulture));
                // Points one unit apart along X must each land in their own cell, so no
                // duplicate-voxel message appears.
                Assert.DoesNotContain("Duplicate voxels", output);
            }
        }

        [Fact]
        public void ColorSourceTakesItsValueByName()
        {
            using (var gh = new GhStart())
            {
                // With no value the param gives ColorFromLayer, and the name ColorFromObject is
                // parsed to that value.
                Assert.Contains("Ape ColorSource: ColorFromLayer", gh.Place("ColorSourceParam"));
                Assert.Contains("Ape ColorSource: ColorFromObject", gh.Place("ColorSourceParam", "ColorFromObject"));
                // The second colour param (#2) feeds the sixth input of the attributes component,
                // whose output then carries ColorFromObject.
                gh.Place("ApeObjectAttributesComponent", "", "", "", "", "", "#2");
                Assert.Equal(Rhino.DocObjects.ObjectColorSource.ColorFromObject, ((Soltavex.Ape.Core.Elements.Hopper.CustomData.ApeObjectAttributesGoo)gh.Get<IGH_Component>().Params.Output[0].VolatileData.AllData(true).First()).Value.ColorSource);
            }
        }
    }
}
