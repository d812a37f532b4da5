/*
 * Tests drive the A.P.E. panel and options page through a text host. Part builds a Grasshopper
 * document where a slider named Radius feeds both a circle component and an A.P.E. input, and the
 * circle feeds an A.P.E. output. Part turns that document into a GHElement, and Place adds it to
 * the Rhino document as a block. Typed feeds scripted command lines to the host and returns only
 * the text printed during that run. Radius reads the block's circle back, and the tests check it
 * alongside the printed panel, the block's user text and the plug-in settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ApeCommon.Data.Tables;
using EtoText;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.Data;
using Soltavex.Ape.UIStatic.Views;
using Soltavex.Tests.Ape;
using Soltavex.Tests.CoreElements;
using Xunit;

namespace Soltavex.Tests.ApePanel
{
    /// <summary>A circle of the given radius, so the part's geometry follows its Radius input.</summary>
    public class TestCircleComponent : GH_Component
    {
        public TestCircleComponent() : base("Circle", "Cir", "", "Curve", "Primitive") { }
        public override Guid ComponentGuid => new Guid("0c3a5e71-8d2b-4f6a-9e14-2b7d6c1f0a35");
        /// <summary>
        /// The Radius input defaults to 1 when nothing is connected; Part connects the slider, so
        /// the circle takes the slider's value of 2 instead.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) => pManager.AddNumberParameter("Radius", "R", "", GH_ParamAccess.item, 1);
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) => pManager.AddCircleParameter("Circle", "C", "", GH_ParamAccess.item);
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // r starts at 0, so if GetData finds no value the output is a circle of radius 0 about
            // the world origin.
            double r = 0;
            DA.GetData(0, ref r);
            DA.SetData(0, new Circle(r));
        }
    }

    /// <summary>apeShowPanel in the host: the A.P.E. panel following the selected blocks, its bricks typed into.</summary>
    public class ApePanelTests
    {
        /// <summary>A part whose circle takes its radius from the slider Radius (2, of 0 to 10).</summary>
        static GHElement Part(bool withScript = false)
        {
            var doc = new GH_Document();
            var slider = new GH_NumberSlider { NickName = "Radius" };
            // Minimum and maximum are set before SetSliderValue so that the value 2 lies inside
            // the 0 to 10 range.
            slider.Slider.Minimum = 0; slider.Slider.Maximum = 10; slider.SetSliderValue(2);
            var circle = new TestCircleComponent();
            var input = new TestApeInputComponent();
            var output = new TestApeOutputComponent();
            foreach (var o in new IGH_DocumentObject[] { slider, circle, input, output }) doc.AddObject(o, false);
            // The one slider drives both the circle's radius and the A.P.E. input, so a value
            // typed into the panel's Radius box reaches the geometry.
            circle.Params.Input[0].AddSource(slider);
            input.Params.Input[0].AddSource(slider);
            ((Param_String)input.Params.Input[1]).SetPersistentData("Radius");
            // The output collects the circle, which becomes the single curve that Radius later
            // reads from the block definition.
            output.Params.Input[0].AddSource(circle.Params.Output[0]);
            // The extra script component is left unconnected; the permission test uses it to make
            // a block whose bricks give way to a warning when there is no licence.
            if (withScript) doc.AddObject(new TestScriptComponent(), false);
            // The document is solved before GHElement.Create reads it.
            doc.NewSolution(false);
            return GHElement.Create(doc);
        }

        /// <summary>
        /// The base plane and the unit system must be set before AddToDocument, which places the
        /// element with the given transform and returns the id that is resolved to the block.
        /// </summary>
        static InstanceObject Place(RhinoDoc doc, GHElement element, Transform xform)
        {
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = doc.ModelUnitSystem;
            return (InstanceObject)doc.Objects.FindId(element.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex));
        }

        /// <summary>
        /// Single throws unless the block definition holds exactly one object, so each call also
        /// checks that the block carries only its circle.
        /// </summary>
        static double Radius(RhinoDoc doc, Guid blockId)
        {
            var block = (InstanceObject)doc.Objects.FindId(blockId);
            return ((ArcCurve)block.InstanceDefinition.GetObjects().Single().Geometry).Radius;
        }

        /// <summary>
        /// The output length is taken before the run, so only the new text is returned. The lines
        /// are given to both RhinoApp and TextUi, and the trailing newline ends the last line
        /// (usually "Exit").
        /// </summary>
        static string Typed(ApeStart start, params string[] lines)
        {
            int before = start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", lines) + "\n");
            start.Run();
            return start.Output.ToString().Substring(before);
        }

        // The agreement accepted and the plug-in run in free mode (ApeStart.AgreeAndRunFree once w007's update lands).
        static ApeStart Start() => new ApeStart().Load("5", "7", "11");

        [Fact]
        public void ValueTypedInTheSelectedBlocksBrickReSolvesItsGeometry()
        {
            using (var start = Start())
            {
                // Each test gets a fresh host in a using block, so its document and panel are
                // disposed at the end of the test.
                var doc = start.Host.Document;
                var block = Place(doc, Part(), Transform.Identity);
                // The slider starts at 2, so the block's circle starts with radius 2.
                Assert.Equal(2, Radius(doc, block.Id), 6);
                // The Radius box (11) typed.
                var shown = Typed(start, "SelID", block.Id.ToString(), "apeShowPanel", "11=5", "cancel", "Exit");
                Assert.Contains("[10] Label: Radius", shown);
                Assert.Contains("[11] MaskedTextBox = \"5\"", shown);
                // The radius is read again after "11=5": the block's geometry has been re-solved
                // to radius 5, not just the text in the box.
                Assert.Equal(5, Radius(doc, block.Id), 6);
                // The slider binder of the part's UI adapter holds the typed value too, so the
                // panel and the part's data agree.
                Assert.Equal(5.0, ApeObjectTable.GetFromBlockId(block.Id).UIAdapter.ControlBinders.OfType<SliderBinder>().Single().Value);
            }
        }

        [Fact]
        public void MetaDataTableEditsReachTheBlocksUserText()
        {
            using (var start = Start())
            {
                var doc = start.Host.Document;
                var block = Place(doc, Part(), Transform.Identity);
                // The metadata brick (16) opened; two entries added (21), the first renamed and given a value in the grid (20),
                // the second selected and removed (22).
                var shown = Typed(start, "SelID", block.Id.ToString(), "apeShowPanel", "16", "21", "21", "20.0.0=Material", "20.0.1=Steel",
                    "20=1", "22", "cancel", "Exit");
                // After "20.0.0" and "20.0.1" set the name and value cells of row 0, the grid
                // shows that row as Material with the value Steel.
                Assert.Contains("0: Label: Material | TextBox = \"Steel\"", shown);
                // Two entries were added and one was removed, which leaves a count of 1.
                Assert.Contains("[18] Label: Count: 1", shown);
                var attributes = doc.Objects.FindId(block.Id).Attributes;
                Assert.Equal("Steel", attributes.GetUserString("Material"));
                // Material is the only key left in the user text, so removing the second entry
                // left nothing behind.
                Assert.Equal(new[] { "Material" }, attributes.GetUserStrings().AllKeys);
                Assert.True(ApeObjectTable.GetFromBlockId(block.Id).MetaData.TryGetValue("Material", out string value) && value == "Steel");

                // The read-only pop-up lists the same table.
                var popUp = new StringWriter();
                // The pop-up's output goes to its own writer, and "cancel" closes the modal dialog
                // so that ShowModal returns.
                TextUi.Output = popUp;
                TextUi.Input = new StringReader("cancel\n");
                new ApeMetaDataPopUp(ApeObjectTable.GetFromBlockId(block.Id)).ShowModal();
                Assert.Contains("0: Material | Steel", popUp.ToString());

                Assert.NotNull(new Soltavex.Ape.UIStatic.Bricks.ApeMetaDataBrickNew(null).Content); // no block: an empty table
            }
        }

        [Fact]
        public void PanelFollowsTheSelectionFromNoneToOneToSeveral()
        {
            using (var start = Start())
            {
                var doc = start.Host.Document;
                var first = Place(doc, Part(), Transform.Identity);
                var second = Place(doc, Part(), Transform.Translation(20, 0, 0));
                var shown = Typed(start, "apeShowPanel", "cancel", "SelID", first.Id.ToString(), "apeShowPanel", "cancel",
                    "SelID", second.Id.ToString(), "apeShowPanel", "cancel", "SelNone", "apeShowPanel", "cancel", "Exit");
                // The text is split on the panel's header, and Skip(1) drops whatever came before
                // the first header. That leaves one view for each of the four apeShowPanel runs.
                var views = shown.Split(new[] { "== Ape ==" }, StringSplitOptions.None).Skip(1).ToArray();
                Assert.Equal(4, views.Length);
                // No block is selected yet, so item 8 is the "No selection" label.
                Assert.Contains("[8] Label: No selection", views[0]);
                // With one block selected, the Radius box shows the slider's value of 2.
                Assert.Contains("[11] MaskedTextBox = \"2\"", views[1]);
                // Carriage returns are removed so that the trailing "\n" in the expected text
                // matches on any line ending.
                Assert.Contains("[19] CheckBox \"Update All\" = false\n", views[1].Replace("\r", ""));
                // Several: the blocks in a drop-down, the first one's bricks, "Update All" off.
                Assert.Contains("[8] DropDown = \"GHElement\" (GHElement|GHElement 01)", views[2]);
                // With several blocks selected, "Update All" is both off and disabled.
                Assert.Contains("[19] CheckBox \"Update All\" = false (disabled)", views[2]);
                Assert.Contains("[8] Label: No selection", views[3]);
                // The no-selection toolbar once, however often the selection was cleared.
                Assert.Single(Regex.Matches(views[3], "-- Adaptive Profiles --").Cast<Match>());
            }
        }

        [Fact]
        public void ToolbarAndHeaderButtonsRunTheirCommands()
        {
            using (var start = Start())
            {
                // The toolbar's dynamic editing button (14) runs apeEditBlocks, which asks for blocks (Enter ends it);
                // the header's settings button (1) opens the options page, where the scripting policy is set and OK'd.
                var shown = Typed(start, "apeShowPanel", "14", "", "1", "8=Always open dialog", "10", "23", "cancel", "Exit");
                // Item 14 printed apeEditBlocks' selection prompt, and the empty line that follows
                // ends it.
                Assert.Contains("Please select Adaptive Parts Block(s):", shown);
                Assert.Contains("== Options - AdaptiveParts ==", shown);
                var settings = SoltavexApePlugIn.Instance.Settings;
                // Choosing "Always open dialog" in item 8 and pressing OK (23) stores the
                // AlwaysAsk scripting policy.
                Assert.Equal(ApeScriptingPolicy.AlwaysAsk, settings.GetEnumValue<ApeScriptingPolicy>("ScriptingPolicy"));
                // Item 10 is chosen before OK, and ChecksAndStatistics is read back as true.
                Assert.True(settings.GetBool("ChecksAndStatistics"));
            }
        }

        [Fact]
        public void OptionsPageAppliesItsViewModelOnOkOnly()
        {
            using (var start = Start())
            {
                // Changed and cancelled, then changed and OK'd; the language change is told in a notice (closed).
                var shown = Typed(start, "Options", "4=Deutsch", "8=Always open dialog", "24", "Options", "4=Deutsch", "23", "cancel", "Exit");
                Assert.Contains("== Language Settings ==", shown);
                var settings = SoltavexApePlugIn.Instance.Settings;
                // German comes from the OK'd visit, while NeverAllow shows that the cancelled
                // policy change was dropped.
                Assert.Equal(ApeLanguagePreference.German, settings.GetEnumValue<ApeLanguagePreference>("LanguagePreference"));
                Assert.Equal(ApeScriptingPolicy.NeverAllow, settings.GetEnumValue<ApeScriptingPolicy>("ScriptingPolicy"));
            }
        }

        [Fact]
        public void WithoutALicenceABlockWithScriptsShowsItsPermissionWarningInPlaceOfItsBricks()
        {
            using (var start = Start())
            {
                var doc = start.Host.Document;
                // The test runs in free mode with no licence, on a part that holds a script
                // component.
                var block = Place(doc, Part(withScript: true), Transform.Identity);
                var shown = Typed(start, "SelID", block.Id.ToString(), "apeShowPanel", "cancel", "Exit");
                Assert.Contains("[9] Label: Permissions", shown);
                Assert.Contains("Button \"More Info\"", shown);
                // "Radius" appears nowhere in the output, so the part's bricks were left out of
                // the panel entirely, not just hidden behind the warning.
                Assert.DoesNotContain("Radius", shown);
            }
        }
    }
}
