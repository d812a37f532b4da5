using System;
using System.IO;
using System.Linq;
using ApeCommon.ApeIO;
using ApeCommon.Data.Tables;
using ApeCommon.MetaData;
using EtoText;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Soltavex.Ape.Grasshopper;
using Soltavex.Ape.Grasshopper.Blocks;
using Soltavex.Tests.Ape;
using Xunit;

namespace Soltavex.Tests.GrasshopperFlow
{
    /// <summary>
    /// The whole A.P.E. flow from the start (A.P.E. and the two Grasshopper libraries loaded, as the README's start
    /// command loads them): a definition authored with the host's Grasshopper commands, saved and baked by its output
    /// component, inserted with apeInsert, placed back in Grasshopper by the definition component, and an input typed
    /// in the A.P.E. panel re-solving the block.
    /// </summary>
    public class GrasshopperFlowTests
    {
        // #1 a panel "1,2,3" is the A.P.E. input Location (#3) and, through a point parameter (#2), the part's geometry
        // (#4); the publisher's metadata (#5) goes to the bake (#6) with the part's name.
        static readonly string[][] Authoring =
        {
            new[] { "Panel", "1,2,3" },
            new[] { "Point", "#1" },
            new[] { "Ape Input", "#1", "Location" },
            new[] { "Ape Object", "#2" },
            new[] { "Ape Publisher", "1.0", "A pin" },
            new[] { "Ape Bake", "#4", "Pin", "", "#5" },
        };

        /// <summary>Runs a command with typed answers (as GhStart does); returns what it printed.</summary>
        static string Command(ApeStart start, RhinoHost.Host host, string name, params string[] answers)
        {
            int before = start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", answers) + "\n");
            host.RunCommand(name);
            return start.Output.ToString().Substring(before);
        }

        static Point3d PointOf(InstanceObject block) => block.InstanceXform * ((Rhino.Geometry.Point)block.InstanceDefinition.GetObjects().Single().Geometry).Location;

        /// <summary>The host as the start command starts it, the agreement accepted and the plug-in run in free mode, as on a first start.</summary>
        static RhinoHost.Host Host(ApeStart start)
        {
            var host = new RhinoHost.Host(new StringReader(string.Join("\n", ApeStart.AgreeAndRunFree) + "\n"), start.Output);
            host.Load(typeof(SoltavexApePlugIn).Assembly.Location, typeof(SoltavexApeGrasshopperInfo).Assembly.Location,
                typeof(Soltavex_Ape_Grasshopper_Blocks_Info).Assembly.Location);
            return host;
        }

        /// <summary>Runs the flow behind a creator licence held in the test alone, taken up as apeValidateLicense does.</summary>
        static void Licensed(ApeStart start, RhinoHost.Host host, Action flow)
        {
            const string key = "AP1C-FLOW-0000-0000-0000-0001";
            Licensing.GetAllLicenses().Add(new SoltavexLicense
            {
                Key = key, ProductId = "15608752-1e6b-4673-a6ce-6eb2aff6e09f", Edition = "Test", Remark = "OK",
                LeaseExpiry = DateTime.Today.AddDays(30), Expiry = DateTime.Today.AddDays(100),
            });
            try
            {
                SoltavexApePlugIn.Instance.Settings.SetEnumValue("LicenseMode", LicenseMode.Creator);
                Command(start, host, "apeValidateLicense");
                flow();
            }
            finally
            {
                Licensing.GetAllLicenses().RemoveAll(l => l.Key == key);
            }
        }

        /// <summary>Types lines on the command line until "Exit" (idle between them, panels shown when it waits); returns what it printed.</summary>
        static string Typed(ApeStart start, RhinoHost.Host host, params string[] lines)
        {
            int before = start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", lines) + "\n");
            host.Run();
            return start.Output.ToString().Substring(before);
        }

        /// <summary>Places the objects in order, each with its typed inputs (as in Authoring).</summary>
        static void Author(ApeStart start, RhinoHost.Host host, params string[][] objects)
        {
            foreach (var place in objects) Command(start, host, "GhPlace", place);
        }

        [Fact]
        public void DefinitionBakedOnlyWithALicenceThenInsertedAndReSolvedFromThePanel()
        {
            using (var start = new ApeStart())
            {
                var host = Host(start);
                var doc = host.Document;
                var file = Path.Combine(start.SettingsFolder, "pin.gh");
                Author(start, host, Authoring);
                Assert.Contains("Saved " + file, Command(start, host, "GhSave", file));
                Assert.Contains("[Warning] No Adaptive Parts Environment license found", Command(start, host, "GhBake", "#6"));
                Assert.Equal(0, doc.InstanceDefinitions.Count);

                Licensed(start, host, () =>
                {
                    Assert.Contains("1 block definition(s) added", Command(start, host, "GhBake", "#6"));
                    foreach (var baked in doc.Objects.OfType<InstanceObject>().ToList()) doc.Objects.Delete(baked, true);

                    Command(start, host, "apeInsert", "Pin", "10,0,0");
                    var block = doc.Objects.OfType<InstanceObject>().Single();
                    Assert.Equal(new Point3d(11, 2, 3), PointOf(block));
                    Assert.True(ApeMetaDataTable.ReadFrom(block.InstanceDefinition).TryGetValue("Version", out string version) && version == "1.0");

                    // The definition component (#7) takes the block's definition from its menu and solves it on its own input.
                    Command(start, host, "GhPlace", "Ape Place");
                    Assert.Contains("Output: {1, 2, 3}", Command(start, host, "GhMenu", "#7", "1", block.Id.ToString()));
                    Assert.Contains("Output: {7, 8, 9}", Command(start, host, "GhSet", "#7", "", "7,8,9"));

                    // The panel follows the selection (shown when the command line waits); its Location box (10) typed.
                    RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", "SelID", block.Id.ToString(), "apeShowPanel", "10=4,5,6", "cancel", "SelNone") + "\n");
                    host.Run(end: false);
                    Assert.Equal(new Point3d(14, 5, 6), PointOf(doc.Objects.OfType<InstanceObject>().Single()));

                    // Baked by the definition component with no input wired, the block is another of its definition: the
                    // first value typed in the panel gives it a definition of its own, and the panel follows it there.
                    Assert.Contains("Baked: 1 object(s), 0 block definition(s) added", Command(start, host, "GhBake", "#7"));
                    var placed = doc.Objects.OfType<InstanceObject>().Single(b => b.Id != block.Id);
                    var shown = Typed(start, host, "SelID", placed.Id.ToString(), "apeShowPanel", "10=1,1,1", "10=2,2,2", "cancel", "Exit");
                    Assert.DoesNotContain("Exception", shown);
                    Assert.Equal(new Point3d(2, 2, 2), PointOf(doc.Objects.OfType<InstanceObject>().Single(b => b.Id != block.Id)));
                });
            }
        }

        [Fact]
        public void RhinoCircleAsTheProfileIsBakedInsertedAndEditedTwiceInOnePanelSession()
        {
            using (var start = new ApeStart())
            {
                var host = Host(start);
                var doc = host.Document;
                Licensed(start, host, () =>
                {
                    // A Rhino circle in a circle parameter (#1) is the part's input Profile (#2) and its geometry (#3, baked by #4).
                    Command(start, host, "Circle", "0,0,0", "3");
                    Assert.Contains("Circle: Circle (R:3)", Command(start, host, "GhPlace", "Param_Circle", doc.Objects.Single().Id.ToString()));
                    Author(start, host, new[] { "Ape Input", "#1", "Profile" }, new[] { "Ape Object", "#1" }, new[] { "Ape Bake", "#3", "Ring", "", "" });
                    Assert.Contains("1 block definition(s) added", Command(start, host, "GhBake", "#4"));
                    Command(start, host, "apeInsert", "Ring", "10,0,0");
                    var block = doc.Objects.OfType<InstanceObject>().Last();

                    // The Profile brick expanded (9) and its radius (15) typed; the edited block, re-bound on idle, is
                    // shown anew, so it is expanded again for the second value.
                    Typed(start, host, "SelID", block.Id.ToString(), "apeShowPanel", "9", "15=5", "9", "15=7", "cancel", "Exit");
                    var radii = doc.Objects.OfType<InstanceObject>().Select(b => ((ArcCurve)b.InstanceDefinition.GetObjects().Single().Geometry).Radius);
                    Assert.Equal(new[] { 3.0, 7.0 }, radii.OrderBy(r => r)); // the baked block as it was
                });
            }
        }

        [Fact]
        public void ReferencedCurveAndTypedDropdownOptionsAreKeptInTheBakedPart()
        {
            using (var start = new ApeStart())
            {
                var host = Host(start);
                var doc = host.Document;
                Licensed(start, host, () =>
                {
                    // A Rhino curve in a curve parameter (#1) is the input Profile (#3) and the geometry (#4, baked by #5);
                    // an A.P.E. dropdown (#2) offers typed options.
                    Command(start, host, "Circle", "0,0,0", "3");
                    Command(start, host, "GhPlace", "Param_Curve", doc.Objects.Single().Id.ToString());
                    Author(start, host, new[] { "Ape Dropdown", "a;b;c", "Size", "" }, new[] { "Ape Input", "#1", "Profile" }, new[] { "Ape Object", "#1" },
                        new[] { "Ape Bake", "#4", "Ring", "", "" });
                    Command(start, host, "GhBake", "#5");

                    var shown = Typed(start, host, "SelID", doc.Objects.OfType<InstanceObject>().Single().Id.ToString(), "apeShowPanel", "cancel", "Exit");
                    Assert.Contains("DropDown = \"a\" (a|b|c)", shown);
                    Assert.Contains("Button \"Pick a Curve\"", shown);
                });
            }
        }

        [Fact]
        public void IndexWiredToAPlacedDropdownSelectsItsItemInTheBakedBlock()
        {
            using (var start = new ApeStart())
            {
                var host = Host(start);
                var doc = host.Document;
                Licensed(start, host, () =>
                {
                    // A part with an A.P.E. dropdown (#4), placed by the definition component (#7) with index 1 from a panel (#8).
                    Author(start, host, Authoring.Take(3).Concat(new[] { new[] { "Ape Dropdown", "red;green;blue", "Tint", "" },
                        new[] { "Ape Object", "#2" }, new[] { "Ape Bake", "#5", "Tinted", "", "" } }).ToArray());
                    Command(start, host, "GhBake", "#6");
                    var block = doc.Objects.OfType<InstanceObject>().Single();
                    Author(start, host, new[] { "Ape Place" }, new[] { "Panel", "1" });
                    Command(start, host, "GhMenu", "#7", "1", block.Id.ToString());
                    Command(start, host, "GhSet", "#7", "", "#8");
                    Command(start, host, "GhBake", "#7");
                    var placed = doc.Objects.OfType<InstanceObject>().Single(b => b.Id != block.Id);
                    Assert.Contains("DropDown = \"green\"", Typed(start, host, "SelID", placed.Id.ToString(), "apeShowPanel", "cancel", "Exit"));
                });
            }
        }

        [Fact]
        public void ScriptsTrustedAtImportAreTrustedByThePlugIn()
        {
            using (var start = new ApeStart())
            {
                var host = Host(start);
                Author(start, host, Authoring);
                Command(start, host, "GhPlace", "C# Script");
                var part = Path.Combine(start.SettingsFolder, "scripted.apt");
                Assert.True(new ApePartFile(GHElement.Create(global::Grasshopper.Instances.DocumentServer.Last())).Write(part));

                // Trusting the scripts at the import records them with the plug-in's script verifier.
                var verifier = (GHScriptUserValidation)ApeDefinitionTable.GetVerifier(typeof(GHElement));
                Command(start, host, "GhPlace", "Ape Import");
                Assert.Contains("This definition contains unverified script components", Command(start, host, "GhMenu", "#8", "1", part, "Yes"));
                Assert.NotEmpty(verifier.ScriptItems);
            }
        }
    }
}
