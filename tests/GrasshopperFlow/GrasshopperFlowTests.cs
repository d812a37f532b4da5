using System;
using System.IO;
using System.Linq;
using ApeCommon.MetaData;
using EtoText;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Grasshopper;
using Soltavex.Ape.Grasshopper.Blocks;
using Soltavex.Tests.Ape;
using Xunit;

namespace Soltavex.Tests.GrasshopperFlow
{
    /// <summary>
    /// The whole A.P.E. flow from the start (A.P.E. and the two Grasshopper libraries loaded): a definition authored
    /// with the host's Grasshopper commands, saved and baked by its output component, inserted with apeInsert, and
    /// an input typed in the A.P.E. panel re-solving the block.
    /// </summary>
    public class GrasshopperFlowTests
    {
        // A panel "1,2,3" gives the A.P.E. input Location and, through a point parameter, the part's geometry; the
        // publisher's metadata goes to the bake with the part's name.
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

        /// <summary>Types lines on the command line, idle between commands, to "Exit"; returns what it printed.</summary>
        static string Run(ApeStart start, RhinoHost.Host host, params string[] lines)
        {
            int before = start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", lines) + "\n");
            host.Run();
            return start.Output.ToString().Substring(before);
        }

        static RhinoHost.Host Host(ApeStart start) => new RhinoHost.Host(new StringReader(string.Join("\n", ApeStart.AgreeAndRunFree) + "\n"), start.Output);

        static readonly string[] Libraries = { typeof(SoltavexApePlugIn).Assembly.Location, typeof(SoltavexApeGrasshopperInfo).Assembly.Location, typeof(Soltavex_Ape_Grasshopper_Blocks_Info).Assembly.Location };

        [Fact]
        public void DefinitionBakedInsertedAndReSolvedFromThePanel()
        {
            const string key = "AP1C-FLOW-0000-0000-0000-0001";
            using (var start = new ApeStart())
            {
                var host = Host(start);
                host.Load(Libraries);
                // A creator licence held in the test alone, taken up as apeValidateLicense does.
                Licensing.GetAllLicenses().Add(new SoltavexLicense
                {
                    Key = key, ProductId = "15608752-1e6b-4673-a6ce-6eb2aff6e09f", Edition = "Test", Remark = "OK",
                    LeaseExpiry = DateTime.Today.AddDays(30), Expiry = DateTime.Today.AddDays(100),
                });
                try
                {
                    SoltavexApePlugIn.Instance.Settings.SetEnumValue("LicenseMode", LicenseMode.Creator);
                    var file = Path.Combine(start.SettingsFolder, "pin.gh");
                    Command(start, host, "apeValidateLicense");
                    foreach (var place in Authoring) Command(start, host, "GhPlace", place);
                    Command(start, host, "GhSave", file);
                    Assert.Contains("1 block definition(s) added", Command(start, host, "GhBake", "#6"));
                    Assert.True(File.Exists(file));
                    var doc = host.Document;
                    foreach (var o in doc.Objects.OfType<InstanceObject>().ToList()) doc.Objects.Delete(o, true);

                    Command(start, host, "apeInsert", "Pin", "10,0,0");
                    var block = doc.Objects.OfType<InstanceObject>().Single();
                    Assert.Equal(new Point3d(1, 2, 3), ((Rhino.Geometry.Point)block.InstanceDefinition.GetObjects().Single().Geometry).Location);
                    Assert.True(ApeMetaDataTable.ReadFrom(block.InstanceDefinition).TryGetValue("Version", out string version) && version == "1.0");

                    var shown = Run(start, host, "SelID", block.Id.ToString(), "apeShowPanel", "10=4,5,6", "cancel", "Exit");
                    Assert.Contains("[9] Label: Location", shown);
                    block = doc.Objects.OfType<InstanceObject>().Single();
                    Assert.Equal(new Point3d(14, 5, 6), block.InstanceXform * ((Rhino.Geometry.Point)block.InstanceDefinition.GetObjects().Single().Geometry).Location);
                }
                finally
                {
                    Licensing.GetAllLicenses().RemoveAll(l => l.Key == key);
                }
            }
        }
    }
}
