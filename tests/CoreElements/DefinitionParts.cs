using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Trigger;

namespace Soltavex.Tests.CoreElements
{
    // The input and output components of 001 (not yet in the build), with the ids and the
    // parameter layout GHElement looks for: the sources wired into Input become the element's
    // inputs; output 1 carries the geometry and input 3 the metadata.
    public class TestApeInputComponent : GH_Component
    {
        public TestApeInputComponent() : base("Ape Input", "In", "", "Ape", "Test") { }
        public override Guid ComponentGuid => GHElement.InputComponentID;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "I", "", GH_ParamAccess.list);
            pManager.AddTextParameter("Name", "N", "", GH_ParamAccess.list, "");
            pManager.AddBooleanParameter("Anchored", "A", "", GH_ParamAccess.list, false);
            pManager.AddBooleanParameter("Multiple", "M", "", GH_ParamAccess.list, false);
            pManager.AddTextParameter("Category", "C", "", GH_ParamAccess.list, "");
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { }
    }

    public class TestApeOutputComponent : GH_Component
    {
        public TestApeOutputComponent() : base("Ape Output", "Out", "", "Ape", "Test") { }
        public override Guid ComponentGuid => GHElement.OutputComponentID;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new ApeGeometryObjectParam("Ape", "Test"), "Objects", "O", "", GH_ParamAccess.tree);
            pManager.AddTextParameter("Name", "N", "", GH_ParamAccess.item, "");
            pManager.AddPlaneParameter("Plane", "P", "", GH_ParamAccess.item, Plane.WorldXY);
            pManager[pManager.AddParameter(new ApeMetaDataObjectParam("Ape", "Test"), "MetaData", "M", "", GH_ParamAccess.tree)].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "", GH_ParamAccess.list);
            pManager.AddParameter(new ApeGeometryObjectParam("Ape", "Test"), "Element", "E", "", GH_ParamAccess.tree);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DA.GetDataTree(0, out GH_Structure<ApeGeometryObjectGoo> objects);
            DA.SetDataTree(1, objects);
        }
    }

    /// <summary>A spark component as 001's export components are: Execute runs its spark.</summary>
    public class TestSparkComponent : GH_Component, ISparkComponent
    {
        // Kept static: the element works on a copy of the document made through its archive.
        public static string Text = "", File;
        public TestSparkComponent() : base("Spark", "S", "", "Ape", "Test") { }
        public override Guid ComponentGuid => new Guid("6f0e27c1-3a55-4d8e-9b7e-1f5c2d7a9e01");
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { }
        public string Execute() => new ApeSparkTxtExport { FileName = File, Data = Text }.Execute();
        public string GetControlName() => "Export";
        public string GetGroupName() => "Files";
        public bool IsValid() => true;
    }

    /// <summary>Carries the id of Grasshopper's C# script component, which GHElement treats as untrusted code.</summary>
    public class TestScriptComponent : GH_Component
    {
        public TestScriptComponent() : base("C# Script", "C#", "", "Maths", "Script") { }
        public override Guid ComponentGuid => new Guid("a9a8ebd2-fff5-4c44-a8f5-739736d129ba");
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { }
        /// <summary>The code the script verifier reads, as from the real component.</summary>
        public Source ScriptSource { get; } = new Source();
        public class Source { public string ScriptCode => "A = x;"; public string AdditionalCode => ""; }
    }

    static class Definition
    {
        /// <summary>
        /// A definition: a slider (Radius) and a circle (Profile) wired into the input component;
        /// the circle, and so the part's geometry, into the output component; a spark or a script
        /// component if asked for.
        /// </summary>
        public static GH_Document Make(bool withSpark = false, bool withScript = false)
        {
            var doc = new GH_Document();
            var slider = new GH_NumberSlider { NickName = "Radius" };
            slider.Slider.Minimum = 0; slider.Slider.Maximum = 10; slider.SetSliderValue(2);
            var circle = new Param_Circle { NickName = "Profile" };
            circle.SetPersistentData(new GH_Circle(new Circle(1)));
            var input = new TestApeInputComponent();
            var output = new TestApeOutputComponent();
            foreach (var o in new IGH_DocumentObject[] { slider, circle, input, output }) doc.AddObject(o, false);
            input.Params.Input[0].AddSource(slider);
            input.Params.Input[0].AddSource(circle);
            ((Param_String)input.Params.Input[1]).SetPersistentData("Radius", "Profile");
            output.Params.Input[0].AddSource(circle);
            if (withSpark) doc.AddObject(new TestSparkComponent(), false);
            if (withScript) doc.AddObject(new TestScriptComponent(), false);
            doc.NewSolution(false);
            return doc;
        }
    }
}
