/*
 * Creates a Rhino leader through a list of points with a text label, on an optional plane that
 * defaults to world XY, and outputs it wrapped in DimensionObjectGoo. The dimension style comes
 * from the optional base-class input or from the document default.
 */
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class LeaderComponent : DimObjectComponentBase
    {
        public LeaderComponent() : base("Leader", "LDR", "Create a leader", "Dimension")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("B7EDDB6C-AC6E-4A53-A134-BA0A5C9F7019"); }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam("Adaptive Parts", "Dimension"), "Leader", "L", "The created leader", GH_ParamAccess.item);
        }

        protected override Bitmap Icon => Resources.release_leader;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Collects the indices of the optional inputs so they can be flagged in one loop.
            var optionalIndicies = new List<int>();

            pManager.AddPointParameter("Points", "P", "The center point to dimension", GH_ParamAccess.list);
            pManager.AddTextParameter("Text", "T", "The text to display at the leader", GH_ParamAccess.item);

            optionalIndicies.Add(pManager.AddPlaneParameter("Plane", "P", "The (optional) plane of the dimension", GH_ParamAccess.item));
            
            foreach (var idx in optionalIndicies)
            {
                pManager[idx].Optional = true;
            }

            base.RegisterInputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            // World XY stays in effect when the plane input is empty, because GetData leaves the
            // variable unchanged when it returns false.
            Plane dimPlane = Plane.WorldXY;
            string text = "";
            DimensionStyle dimStyle = null;

            if (!DA.GetDataList(0, pts)) { return; }
            if (!DA.GetData(1, ref text)) { return; }

            DA.GetData(2, ref dimPlane);

            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle))
            {
                dimStyle = GetDefaultDimensionStyle();
            }

            // An empty point list already ended the solve silently at GetDataList, so this warning
            // is raised for a list with exactly one point.
            if (pts.Count < 2)
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Warning,
                    "Need at least 2 points to define a leader");

                return;
            }

            // The points are handed to Leader.Create in their input order, together with the plane
            // and the resolved style.
            var dim = Leader.Create(text, dimPlane, dimStyle, pts.ToArray());

            DA.SetData(0, new DimensionObjectGoo(dim));
        }
    }
}
