/*
 * Builds Grasshopper definitions and turns them into GHElement blocks placed in the shared
 * document. It then drives the bricks bound to their adapters through ApeUITests.Show. Element
 * wires four sources, in order, into the first input of the input component and names them through
 * its second input, so brick indices 0 to 3 select Visible, Label, Size and Colour. Stored
 * re-reads the element from the definition table, because typed values are checked there and not
 * on the local object. The last two jobs build circle bricks from a list of circles and a document
 * object id, with no adapter.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ApeCommon.Data.Tables;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Params;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Special;
using Soltavex.Ape.UI;
using Soltavex.Tests.ApeCommon;
using Soltavex.Tests.CoreElements;
using Xunit;

namespace Soltavex.Tests.ApeUI
{
    /// <summary>Bricks of a placed A.P.E. block made from a Grasshopper definition, bound to its element's adapter.</summary>
    public class GrasshopperBrickTests
    {
        /// <summary>
        /// Runs once per job, because xUnit makes a new instance for each fact.
        /// </summary>
        public GrasshopperBrickTests() => EtoText.TextPlatform.Initialize();

        /// <summary>A toggle (Visible), a panel (Label), a value list (Size) and a swatch (Colour) wired into the input
        /// component; a circle into the output component.</summary>
        static GHElement Element()
        {
            var doc = new GH_Document();
            var toggle = new GH_BooleanToggle { NickName = "Visible", Value = true };
            var text = new GH_Panel { NickName = "Label" };
            text.SetUserText("Part");
            var list = new GH_ValueList { NickName = "Size" };
            list.ListItems.Add(new GH_ValueListItem("Small", "1"));
            list.ListItems.Add(new GH_ValueListItem("Large", "2"));
            // The list starts on Small (index 0); the brick's pick of Large later moves it to 1.
            list.SelectItem(0);
            var swatch = new GH_ColourSwatch { NickName = "Colour", SwatchColour = Color.Red };
            var circle = new Param_Circle { NickName = "Profile" };
            circle.SetPersistentData(new GH_Circle(new Circle(1)));
            var input = new TestApeInputComponent();
            var output = new TestApeOutputComponent();
            foreach (var o in new IGH_DocumentObject[] { toggle, text, list, swatch, circle, input, output }) doc.AddObject(o, false);
            // The order of sources fixes the order of the element's inputs, so the brick indices
            // in the job follow this array.
            foreach (var source in new IGH_Param[] { toggle, text, list, swatch }) input.Params.Input[0].AddSource(source);
            ((Param_String)input.Params.Input[1]).SetPersistentData("Visible", "Label", "Size", "Colour");
            output.Params.Input[0].AddSource(circle);
            doc.NewSolution(false);
            var element = GHElement.Create(doc);
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = ApeCommonTests.Doc().ModelUnitSystem;
            return element;
        }

        static GHElement Stored(GHElement element) => (GHElement)ApeDefinitionTable.GetFromGeometryID(element.Id).ElementBase;

        [Fact]
        public void BricksShowTheirInputsAndTypedValuesReachThem()
        {
            var element = Element();
            // The adapter is bound to the block inserted without a transform, so the typed values
            // land on the stored element.
            var adapter = element.CreateAdapter(ApeCommonTests.Doc(), ApeUITests.Insert(element, Transform.Identity).Id);

            // Picking control [2] on the toggle, which shows True, flips it; the stored false
            // below confirms the flip.
            Assert.Contains("[2] Button \"True\"", ApeUITests.Show(new EtoBooleanBrick(adapter, 0), "2"));
            // Text typed into the box is stored as a one-item list of strings.
            Assert.Contains("[2] TextBox = \"Part\"", ApeUITests.Show(new EtoTextBoxBrick(adapter, 1), "2=Bracket"));
            // This brick takes the index before the adapter, unlike the other bricks.
            Assert.Contains("[2] DropDown = \"Small\" (Small|Large)", ApeUITests.Show(new EtoValueListBrick(2, adapter), "2=Large"));
            // Expanded, the blue box typed 255.
            Assert.Contains("[11] TextBox = \"#FF0000\"", ApeUITests.Show(new EtoColorBrick(adapter, 3), "1", "9=255"));

            var inputs = Stored(element).Inputs;
            Assert.Equal(false, inputs[0].Value);
            Assert.Equal(new List<string> { "Bracket" }, inputs[1].Value);
            Assert.Equal(1, ((GHValueListInput)inputs[2]).GetSelectedItemIndex());
            // Setting blue to 255 on red (255,0,0) gives (255,0,255); the listing above still
            // shows the starting #FF0000.
            Assert.Equal(Color.FromArgb(255, 0, 255).ToArgb(), ((List<Color>)inputs[3].Value).Single().ToArgb());
            // A brick made again shows the value now held.
            Assert.Contains("[2] TextBox = \"Bracket\"", ApeUITests.Show(new EtoTextBoxBrick(adapter, 1)));
        }

        [Fact]
        public void CircleBrickShowsTheCircleWhereTheBlockPutsItAndWritesItBackInTheDefinitionsSpace()
        {
            var element = GHElement.Create(Definition.Make());
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = ApeCommonTests.Doc().ModelUnitSystem;
            var adapter = element.CreateAdapter(ApeCommonTests.Doc(), ApeUITests.Insert(element, Transform.Translation(10, 0, 0)).Id);

            // Expanded, centre (5) and radius (7) typed.
            var shown = ApeUITests.Show(new EtoCircleBrick(adapter, 1), "1", "5=12 , 0 , 0", "7=3");
            // The definition's circle sits at the origin, but it shows at 10,0,0 because the block
            // was inserted translated 10 in X.
            Assert.Contains("[5] TextBox = \"10 , 0 , 0\"", shown);
            Assert.Contains("[7] MaskedTextBox = \"1\"", shown);
            var circle = ((GHCircleParamInput)Stored(element).Inputs[1]).ParamValue.Single();
            // The typed centre 12,0,0 is written back less the block's 10 in X, giving 2,0,0; the
            // radius 3 is kept as typed.
            Assert.Equal(new Point3d(2, 0, 0), circle.Center);
            Assert.Equal(3, circle.Radius, 6);
        }

        [Fact]
        public void QuickEditCircleBrickReloadsTheCircleWhenItsCustomCurveMoves()
        {
            var id = ApeCommonTests.Doc().Objects.AddCircle(new Circle(2));
            // This brick is built from a circle list and the id of a document curve instead of an
            // adapter.
            var brick = new EtoCircleBrick(new List<Circle> { new Circle(2) }, id);
            var curve = new Soltavex.Ape.RhinoUtils.ApeCustomCurve(new ArcCurve(new Circle(2)));
            brick.CustomCurve = curve;
            curve.Geometry = new ArcCurve(new Circle(new Plane(new Point3d(5, 0, 0), Vector3d.ZAxis), 2));
            // Once the curve is marked as needing a refresh, reading Value reloads from its new
            // geometry, now centred at 5,0,0.
            curve.NeedsRefresh = true;
            Assert.Equal(new Point3d(5, 0, 0), brick.Value[0].Center);
        }

        [Fact]
        public void CreateArrayCopiesTheObjectAsItsBrickLeftIt()
        {
            var doc = ApeCommonTests.Doc();
            var id = doc.Objects.AddCircle(new Circle(2));
            // The circle's own id is left out of this list, so the count below includes the
            // original circle along with its copies, and all four must carry radius 5.
            var before = doc.Objects.Select(o => o.Id).Where(i => i != id).ToList();
            // The radius (4) typed 5, then Create Array (27): four in X, 10 apart.
            ApeUITests.Show(new EtoCircleBrick(new List<Circle> { new Circle(2) }, id), "4=5", "27");
            // Only arc curves among the objects absent from the earlier list are counted.
            var circles = doc.Objects.Where(o => !before.Contains(o.Id)).Select(o => o.Geometry).OfType<ArcCurve>().ToList();
            Assert.Equal(4, circles.Count);
            Assert.All(circles, c => Assert.Equal(5, c.Radius, 6));
        }
    }
}
