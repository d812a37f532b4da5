using System;
using System.IO;
using System.Linq;
using ApeCommon.Data.Tables;
using EtoText;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.Core.Elements.Hopper;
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
        protected override void RegisterInputParams(GH_InputParamManager pManager) => pManager.AddNumberParameter("Radius", "R", "", GH_ParamAccess.item, 1);
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) => pManager.AddCircleParameter("Circle", "C", "", GH_ParamAccess.item);
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double r = 0;
            DA.GetData(0, ref r);
            DA.SetData(0, new Circle(r));
        }
    }

    /// <summary>apeShowPanel in the host: the A.P.E. panel following the selected blocks, its bricks typed into.</summary>
    public class ApePanelTests
    {
        /// <summary>A part whose circle takes its radius from the slider Radius (2, of 0 to 10).</summary>
        static GHElement Part()
        {
            var doc = new GH_Document();
            var slider = new GH_NumberSlider { NickName = "Radius" };
            slider.Slider.Minimum = 0; slider.Slider.Maximum = 10; slider.SetSliderValue(2);
            var circle = new TestCircleComponent();
            var input = new TestApeInputComponent();
            var output = new TestApeOutputComponent();
            foreach (var o in new IGH_DocumentObject[] { slider, circle, input, output }) doc.AddObject(o, false);
            circle.Params.Input[0].AddSource(slider);
            input.Params.Input[0].AddSource(slider);
            ((Param_String)input.Params.Input[1]).SetPersistentData("Radius");
            output.Params.Input[0].AddSource(circle.Params.Output[0]);
            doc.NewSolution(false);
            return GHElement.Create(doc);
        }

        static InstanceObject Place(RhinoDoc doc, GHElement element, Transform xform)
        {
            element.BaseBlockPlane = Plane.WorldXY;
            element.ElementUnitSystem = doc.ModelUnitSystem;
            return (InstanceObject)doc.Objects.FindId(element.AddToDocument(doc, xform, doc.CreateDefaultAttributes(), ApeDefinitionTable.GetIDefIndex));
        }

        static double Radius(RhinoDoc doc, Guid blockId)
        {
            var block = (InstanceObject)doc.Objects.FindId(blockId);
            return ((ArcCurve)block.InstanceDefinition.GetObjects().Single().Geometry).Radius;
        }

        static string Typed(ApeStart start, params string[] lines)
        {
            int before = start.Output.ToString().Length;
            RhinoApp.InputSource = TextUi.Input = new StringReader(string.Join("\n", lines) + "\n");
            start.Run();
            return start.Output.ToString().Substring(before);
        }

        [Fact]
        public void ValueTypedInTheSelectedBlocksBrickReSolvesItsGeometry()
        {
            using (var start = new ApeStart().Load("5", "7", "11"))
            {
                var doc = start.Host.Document;
                var block = Place(doc, Part(), Transform.Identity);
                Assert.Equal(2, Radius(doc, block.Id), 6);
                var shown = Typed(start, "SelID", block.Id.ToString(), "apeShowPanel", "11=5", "16", "21", "20.0.0=Material", "20.0.1=Steel", "cancel", "Exit");
                Assert.True(false, shown);
                Assert.Equal(5, Radius(doc, block.Id), 6);
                Assert.True(false, shown);
            }
        }
    }
}
