/*
 * Creates a Rhino linear dimension between two points and outputs it wrapped in
 * DimensionObjectGoo. When no plane is given, SolveInstance builds one from A toward B and marks
 * the dimension as aligned; otherwise it uses the given plane unaligned. Both points are projected
 * to 2D coordinates on that plane. The label point sits at A's coordinates shifted by the offset
 * along the plane's Y axis.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Drawing;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class LinearDimensionComponent : DimObjectComponentBase
    {
        public LinearDimensionComponent() : base("Linear Dimension", "LDim", "Create a linear dimension", "Dimension")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("2A04F578-87E5-4D9E-9376-B96680AA653A"); }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam("Adaptive Parts", "Dimension"), "Linear Dimension", "LD", "The created dimension", GH_ParamAccess.item);
        }

        protected override Bitmap Icon => Resources.release_linearDim;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point a", "A", "The first point to dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Point b", "B", "The second point to dimension", GH_ParamAccess.item);

            var dimPlaneIndex = pManager.AddPlaneParameter("Plane", "P", "The (optional) plane of the dimension", GH_ParamAccess.item);
            // Offset is not marked optional, so the component returns without output until it is
            // supplied.
            pManager.AddNumberParameter("Offset", "O", "The distance between the dimension and the dimensioned points", GH_ParamAccess.item);
            var textIndex = pManager.AddTextParameter("Text override", "T", "The (optional) overriden text to use for the dimension", GH_ParamAccess.item);

            pManager[dimPlaneIndex].Optional = true;
            pManager[textIndex].Optional = true;

            base.RegisterInputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d ptA = Point3d.Unset;
            Point3d ptB = Point3d.Unset;
            // Plane.Unset marks a missing plane input; the check below relies on GetData leaving
            // it untouched when the input is empty.
            Plane dimPlane = Plane.Unset;
            double offset = 0.0;
            string text = null;
            bool textOverride = false;
            DimensionStyle dimStyle = null;

            if (!DA.GetData(0, ref ptA)) { return; }
            if (!DA.GetData(1, ref ptB)) { return; }

            DA.GetData(2, ref dimPlane);

            if (!DA.GetData(3, ref offset)) { return; }

            if (DA.GetData(4, ref text))
            {
                textOverride = true;
            }

            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle))
            {
                dimStyle = GetDefaultDimensionStyle();
            }

            LinearDimension dim = null;
            var autoAlign = false;
            if (dimPlane == Plane.Unset)
            {
                autoAlign = true;
                // X runs from A to B and Y is perpendicular to it and world Z (world X when the
                // points are vertically aligned), so the measured line lies on the X axis of this plane.
                var yDir = Vector3d.CrossProduct(ptB - ptA, Vector3d.ZAxis);
                if (yDir.IsTiny()) { yDir = Vector3d.XAxis; }
                dimPlane = new Plane(ptA, ptB - ptA, yDir);
            }

            // Projects each point onto the plane as (u, v). Example: with the derived plane for A
            // (0,0,0) and B (4,0,0), the Y axis is (0,-1,0), so A maps to (0,0) and B to (4,0).
            dimPlane.ClosestParameter(ptA, out var aParamU, out var aParamV);
            dimPlane.ClosestParameter(ptB, out var bParamU, out var bParamV);

            var dimPtA = new Point2d(aParamU, aParamV);
            var dimPtB = new Point2d(bParamU, bParamV);

            // Continuing the example, an offset of 1 puts the label at (0,1), which is world
            // (0,-1,0); a negative offset moves it to the other side of the measured line.
            var dimPtLabel = new Point2d(aParamU, aParamV + offset);

            dim = new LinearDimension(dimPlane, dimPtA, dimPtB, dimPtLabel);

            dim.ParentDimensionStyle = dimStyle;

            if (textOverride)
            {
                dim.PlainText = text;
            }

            // Only a derived plane produces an aligned dimension; a supplied plane keeps the
            // dimension unaligned.
            dim.Aligned = autoAlign;

            DA.SetData(0, new DimensionObjectGoo(dim));
        }
    }
}
