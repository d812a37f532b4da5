/*
 * Grasshopper component that builds a Rhino TextEntity from required text plus an optional plane,
 * wrap width, height, justification and dimension style. It outputs the entity wrapped in
 * DimensionObjectGoo. When the style input is empty, GetDefaultDimensionStyle supplies one. Height
 * and justification are applied only when supplied, so otherwise the entity keeps what
 * TextEntity.Create derived from the style.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class TextObjectComponent : DimObjectComponentBase
    {
        public TextObjectComponent()
            : base("Text Object", "Text", "Create a text object", Settings.SUBCATEGORY_DIMENSION)
        {
        }


        public override Guid ComponentGuid => new Guid("BF4F7505-DADD-44F0-8FD7-11A60097145F");
        protected override System.Drawing.Bitmap Icon => Resources.release_text;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam(Settings.CATEGORY, Settings.SUBCATEGORY_DIMENSION), "Text Object", "T", "The created text object", GH_ParamAccess.item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The indices are collected so that each of the four extra inputs can be flagged
            // optional in one loop, while the text at index 0 stays required.
            List<int> optionalIndices = new List<int>();

            pManager.AddTextParameter("Text", "T", "The text content", GH_ParamAccess.item);
            optionalIndices.Add(pManager.AddPlaneParameter("Plane", "P", "The plane of the text", GH_ParamAccess.item));
            optionalIndices.Add(pManager.AddNumberParameter("Max width", "W", "The (optional) maximum width of the text before it gets wrapped", GH_ParamAccess.item));
            optionalIndices.Add(pManager.AddIntegerParameter("Text height", "H", "The height of the text", GH_ParamAccess.item));
            optionalIndices.Add(pManager.AddIntegerParameter("Justification", "J", "The justification of the text, default is bottom-left", GH_ParamAccess.item));

            foreach (int i in optionalIndices)
            {
                pManager[i].Optional = true;
            }

            // Calling the base last puts the inputs it registers after index 4, so the fixed
            // indices 0 to 4 read in SolveInstance stay correct.
            base.RegisterInputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // When the plane input is empty, the text lies on the world XY plane.
            Plane textPlane = Plane.WorldXY;
            double maxWidth = 0;
            int textHeight = 5;
            // These flags record whether a value was actually supplied, so the defaults here never
            // overwrite what the style gives the entity.
            bool doHeight = false;
            bool doWrap = true;
            string text = null;
            int justificationIdx = 0;
            bool doJustification = false;
            DimensionStyle dimStyle = null;

            if (!DA.GetData(0, ref text))
                return;

            DA.GetData(1, ref textPlane);

            // Optional: max wrap cutoff
            if (!DA.GetData(2, ref maxWidth))
            {
                // If there is no value, unwrapped text object
                doWrap = false;
            }

            // Optional: text height
            if (DA.GetData(3, ref textHeight))
            {
                doHeight = true;
            }

            // Optional: justification
            if (DA.GetData(4, ref justificationIdx))
            {
                doJustification = true;
            }

            // In case there is no dimension style input use default style
            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle)) dimStyle = GetDefaultDimensionStyle();

            // An integer input selects a TextJustification value by its position in enum
            // declaration order.
            var justifications = Enum.GetValues(typeof(TextJustification)).Cast<TextJustification>().ToList();
            // In C#, % keeps the sign of the dividend, so negative inputs are shifted up into
            // range. With N values, -1 becomes N-1 (the last value), and N+2 wraps to 2.
            justificationIdx = justificationIdx % justifications.Count;
            if (justificationIdx < 0)
                justificationIdx += justifications.Count;

            var justification = justifications[justificationIdx];

            // The wrap flag and width are applied at creation, and when no width is given wrapping
            // is off. Height and justification are set afterwards.
            var txtEnt = TextEntity.Create(text, textPlane, dimStyle, doWrap, maxWidth, 0);

            if (doHeight)
            {
                // The integer input is assigned to the entity's text height, replacing the style
                // value.
                txtEnt.TextHeight = textHeight;
            }
            if (doJustification)
            {
                txtEnt.Justification = justification;
            }

            DA.SetData(0, new DimensionObjectGoo(txtEnt));
        }
    }
}
