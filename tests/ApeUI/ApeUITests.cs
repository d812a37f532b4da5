/*
 * Drives the plug-in's UI controls through a text platform and checks both the printed listing and
 * the values written back. Each job builds a control bound either to a placed block's adapter or
 * to a property of this class. It shows the control through Show with typed lines, then reads the
 * result from ApeDefinitionTable or from the bound property. Insert places an element in the
 * shared document so that an adapter can be built over the block. Show swaps TextUi's Output and
 * Input for the one call and restores the console streams in finally, so a control that throws
 * does not leave later jobs reading a finished reader. The remaining jobs check string formatting
 * across cultures, colour conversion and style application.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Eto.Forms;
using EtoText;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.UI;
using Soltavex.Tests.ApeCommon;
using Xunit;

namespace Soltavex.Tests.ApeUI
{
    /// <summary>Jobs of 012 (Soltavex.Ape.UI): bricks bound to the adapters of placed blocks, shown and typed into as the
    /// panel shows them on the Eto text platform; the string, colour and style helpers.</summary>
    public class ApeUITests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each fact, so the text platform is
        /// initialized before every job.
        /// </summary>
        public ApeUITests() => TextPlatform.Initialize();

        /// <summary>Shows the control as a panel (as Rhino.UI.Panels does) and types the lines; returns what was printed.</summary>
        internal static string Show(Control control, params string[] typed)
        {
            var output = new StringWriter();
            TextUi.Output = output;
            // Each typed entry becomes one input line, and the trailing newline ends the last one
            // too: ("1", "5=12") becomes "1\n5=12\n". The form "n=value" addresses the control
            // printed as [n].
            TextUi.Input = new StringReader(string.Join("\n", typed) + "\n");
            try { TextUi.Show(control, "A.P.E."); }
            finally { TextUi.Output = Console.Out; TextUi.Input = Console.In; }
            return output.ToString();
        }

        internal static InstanceObject Insert(ElementBase element, Transform xform)
        {
            var doc = ApeCommonTests.Doc();
            // Places the element as a block with default attributes and the table's
            // definition-index lookup, then finds it by the returned id; the cast expects that id
            // to name an instance object.
            return (InstanceObject)doc.Objects.FindId(element.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex));
        }

        [Fact]
        public void HoleBrickShowsItsCutterAndATypedDepthReshapesTheBlock()
        {
            var proxy = ApeCommonTests.HoleCutter();
            var block = Insert(proxy, Transform.Translation(10, 0, 0));
            var adapter = new ApeDocObject(ApeDefinitionTable.GetFromGeometryID(proxy.Id), block).UIAdapter;
            // Re-fetches the element from the table on every call, so the Z extent of its first
            // geometry's bounding box reflects what the typed depth rebuilt.
            double Height() => ApeDefinitionTable.GetFromGeometryID(proxy.Id).ElementBase.GetCurrentGeometry()[0].GetBoundingBox(true).Diagonal.Z;
            double before = Height();

            // Expanded (1), the depth box (5) typed 12.
            var shown = Show(new EtoFeatBrickClearanceHole(adapter, 0), "1", "5=12");
            Assert.Contains("[3] MaskedTextBox = \"5\"", shown);   // diameter
            Assert.Contains("[5] MaskedTextBox = \"10\"", shown);  // depth
            // The depth shown as 10 and typed as 12 grows the block's height by 2, compared to six
            // decimal places.
            Assert.Equal(before + 2, Height(), 6);
        }

        [Fact]
        public void PanelStringsRoundToThePanelsPlacesAndKeepTheirOrder()
        {
            // The culture is thread-wide, so it is restored in finally; a failed assertion would
            // otherwise leave de-DE in force for the code that runs after it.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // The single coordinate is written in the invariant culture; the listed points in the current one.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE this still writes 1.235 with a point, rounded to three places, so
                // GetCoordinateString does not follow the current culture; the list form below
                // writes 1,235.
                Assert.Equal("1.235 , 0 , -2", UIStringOperations.GetCoordinateString(new Point3d(1.23456, 0, -2)));
                Assert.Equal("0. Point3d { 1,235 ,0 ,-2 }", UIStringOperations.GetPointCoordinateStrings(new List<Point3d> { new Point3d(1.23456, 0, -2) })[0]);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            var plane = Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1)));
            var sphere = new Sphere(Point3d.Origin, 1).ToBrep();
            // Planarity is judged per surface: the unit square on WorldXY is planar and the sphere
            // is not, and each string carries the surface's type name.
            Assert.Equal(new[] { "0. Planar PlaneSurface", "1. Non-Planar SphereSurface" }, UIStringOperations.GetSurfaceListStrings(new List<Brep> { plane, sphere }));
            Assert.Equal(new[] { "0. Closed Brep", "1. Open Brep" },
                UIStringOperations.GetBrepListStrings(new List<Brep> { Brep.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(1, 1, 1))), plane }));
            // Meshes are listed last first, each with its own index.
            Assert.Equal(new[] { "1. Open Mesh", "0. Open Mesh" }, UIStringOperations.GetMeshListStrings(new List<Mesh> { new Mesh(), new Mesh() }));
            Assert.Equal("0. Circle R: 2.5", UIStringOperations.GetCircleListStrings(new List<Circle> { new Circle(2.5) })[0]);
        }

        /// <summary>
        /// The text boxes below bind to Hex and Red by reflection on this instance, so both must
        /// stay public with setters.
        /// </summary>
        public string Hex { get; set; } = "#000000";
        public int Red { get; set; }

        [Fact]
        public void ColoursKeepTheirAlphaAndTheBoxesTakeOnlyWhatTheyAccept()
        {
            var colour = System.Drawing.Color.FromArgb(10, 255, 128, 0);
            // The alpha of 10 is dropped from the upper-case #RRGGBB form, while the round trip
            // through the Eto colour keeps the full ARGB value.
            Assert.Equal("#FF8000", ColorConversions.ConvertToHex(colour));
            Assert.Equal(colour.ToArgb(), ColorConversions.ConvertToSystem(ColorConversions.ConvertToEto(colour)).ToArgb());

            var hexBox = new EtoHEXTextbox(this, GetType().GetProperty(nameof(Hex)));
            Show(hexBox, "1=#abc");
            Assert.Equal("#abc", Hex);
            // A five-digit hex is refused: Hex keeps #abc and the box's text turns red.
            Show(hexBox, "1=#12345");
            Assert.Equal("#abc", Hex);
            Assert.Equal(Eto.Drawing.Colors.Red, ((TextBox)hexBox.Content).TextColor);

            // 300 does not fit a channel, so the RGB box stores 255 instead of refusing it.
            Show(new ApeEtoRGBTextbox(this, GetType().GetProperty(nameof(Red))), "1=300");
            Assert.Equal(255, Red);
        }

        [Fact]
        public void InputsStartFromTheValuesTheyAreGiven()
        {
            var listBox = new ApeEtoCustomListBox(new List<string> { "0. Line", "1. Line" });
            // The list box's data store holds exactly the two strings it was given.
            Assert.Equal(2, ((IEnumerable<object>)((ListBox)listBox.Content).DataStore).Count());
            Assert.Equal(2320, new EtoProfileToolPropertiesBrick().AxisLength); // the axis length box's own value
        }

        [Fact]
        public void StylesReachTheControlsThatNameThem()
        {
            // The styles are registered first, so the controls created afterwards pick them up
            // when their Style is set.
            UIStyles.InitializeStyles();
            var button = new Button { Style = UIStyles.APEBUTTON_STYLE };
            var label = new Label { Style = UIStyles.APEMETADATALABEL_STYLE };
            var slider = new Slider();
            Assert.Equal(UIStyles.button_Height, button.Height);
            Assert.Equal(WrapMode.Word, label.Wrap);
            Assert.Equal(UIStyles.CONTENT_FONT_HEIGHT + 1, label.Font.Size);
            Assert.Equal(100, slider.MaxValue);
            // The colour drop-down's swatch image for a solid colour is 32 pixels wide.
            Assert.Equal(32, Soltavex.Ape.UI.Widgets.ColorDropDown.GetEtoSolidColorImage(System.Drawing.Color.Red).Width);
        }
    }
}
