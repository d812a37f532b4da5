/*
 * Lists every dimension style in the active Rhino document as generic data. The list can feed the
 * optional dimension style input of the other dimension components, which read each item as a
 * DimensionStyle.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;
using Rhino;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class ReadDimStylesComponent : GH_Component
    {
        public override Guid ComponentGuid
        {
            get { return new Guid("3D7F2391-426B-49DD-A704-F2AD42CFB7ED"); }
        }

        public ReadDimStylesComponent() : base("Read Dimension Styles", "RDMST", "Read the dimension styles of the current open rhino doc", "Adaptive Parts", "Dimension")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Dimension Styles", "DS", "The dimension styles stored in the currently open rhino file", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var currentDoc = RhinoDoc.ActiveDoc;
            // With no active document the output is left empty and no message is raised.
            if (currentDoc == null)
            {
                return;
            }

            // The style table is enumerated straight into the output list, one item per style.
            DA.SetDataList(0, currentDoc.DimStyles);
        }

        protected override Bitmap Icon => Resources.release_findDimStyles;
    }
}
