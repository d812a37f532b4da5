/*
 * Grasshopper component that turns a point, text and optional secondary text and height into a
 * Rhino TextDot, wrapped in TextDotObjectGoo as its single output. Point and text are required;
 * height and secondary text may be left empty.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class TextDotComponent : GH_Component
    {
        public override Guid ComponentGuid => new Guid("2D59B281-A4DA-4BAE-BED1-3540089DE984");
        protected override Bitmap Icon => Resources.release_textDot;

        public TextDotComponent()
            : base("Text Dot", "TDot", "Create a text dot", Settings.CATEGORY, Settings.SUBCATEGORY_DIMENSION)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "The point at which to place the text dot", GH_ParamAccess.item);
            // The index returned on registration is kept so that this input can be marked optional
            // once all inputs exist.
            var heightIdx = pManager.AddIntegerParameter("Text Height", "H", "The height of text inside the dot", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "The text to display inside of the dot", GH_ParamAccess.item);
            var secIdx = pManager.AddTextParameter("Secondary Text", "S", "The secondary text of the dot", GH_ParamAccess.item);

            pManager[heightIdx].Optional = true;
            pManager[secIdx].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new TextDotObjectParam(Settings.CATEGORY, Settings.SUBCATEGORY_DIMENSION), "Text Dot", "D", "The generated text dot", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d point = Point3d.Unset;
            // When the optional height input is empty, GetData does not assign, so this default of
            // 5 is used.
            int height = 5;
            string text = null;
            string secondaryText = null;

            // Without a point or a text the method returns early, and no dot is produced for this
            // iteration.
            if (!DA.GetData(0, ref point))
                return;

            DA.GetData(1, ref height);

            if (!DA.GetData(2, ref text))
                return;

            DA.GetData(3, ref secondaryText);


            // Heights below 5 are raised to 5 with a warning. For example, an input of 3 gives a
            // dot of height 5, while 5 and above pass through unchanged.
            if (height < 5)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Minimum font height is 5");
                height = 5;
            }

            TextDot imr = new TextDot(text, point);
            imr.FontHeight = height;
            // This stays null when the secondary text input is empty.
            imr.SecondaryText = secondaryText;

            DA.SetData(0, new TextDotObjectGoo(imr));
        }
    }
}
