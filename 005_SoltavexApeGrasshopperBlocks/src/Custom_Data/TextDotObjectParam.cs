/*
 * Defines the Grasshopper parameter that holds TextDotObjectGoo items and draws them as dots in
 * the Rhino viewports. The mesh and wire preview passes both draw every non-null, valid dot with
 * the same colors. The parameter's selection state chooses between the selected and normal shading
 * colors.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;


namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
    public class TextDotObjectParam : GH_Param<TextDotObjectGoo>, IGH_PreviewObject
    {
        /// <summary>
        /// Backs Hidden, which Grasshopper reads to decide whether to draw this parameter's
        /// preview.
        /// </summary>
        private bool m_hidden;

        public TextDotObjectParam(string category, string subcategory) : base(new GH_InstanceDescription("TextDot Object", "TDO", "A text dot object", category, subcategory))
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("33AFE8EA-8963-420B-A20A-06BAB00FCDE4"); }
        }


        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        public bool IsPreviewCapable
        {
            get { return true; }
        }

        public BoundingBox ClippingBox
        {
            get
            {
                return Preview_ComputeClippingBox();
            }
        }

        /// <summary>
        /// Uses the diffuse color of the selected shade material while the parameter is selected,
        /// otherwise that of the normal one.
        /// </summary>
        private Color GetPreviewColor(IGH_PreviewArgs args)
        {
            Color color;
            if (Attributes.Selected)
            {
                color = args.ShadeMaterial_Selected.Diffuse;
            }
            else
            {
                color = args.ShadeMaterial.Diffuse;
            }
            return color;
        }

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            var objColor = GetPreviewColor(args);

            foreach (var dot in m_data.FlattenData().Where(d => d != null))
            {
                if (dot.IsValid)
                {
                    // The dot is filled and outlined with the preview color, with black text.
                    args.Display.DrawDot(dot.Value, objColor, Color.Black, objColor);
                }
            }
        }

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            var objColor = GetPreviewColor(args);

            foreach (var dot in m_data.FlattenData().Where(d => d != null))
            {
                if (dot.IsValid)
                {
                    args.Display.DrawDot(dot.Value, objColor, Color.Black, objColor);
                }
            }
        }
    }
}
