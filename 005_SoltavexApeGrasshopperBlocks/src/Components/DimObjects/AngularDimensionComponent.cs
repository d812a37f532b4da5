/*
 * Builds a Rhino angular dimension from a center point and two points, with an optional reflex
 * flip, text override and dimension style, and outputs it wrapped in DimensionObjectGoo.
 * SolveInstance reads the inputs and asks TryCalculateDimHelper for an arc that starts at the
 * first point and sweeps around the center to the second. It then passes that arc and the offset
 * to AngularDimension. When the helper fails it leaves the arc unset, which SolveInstance turns
 * into a warning and no output.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class AngularDimensionComponent : DimObjectComponentBase
    {
        public AngularDimensionComponent() : base("Angular Dimension", "ADim", "Create an angular dimension", "Dimension")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("36988E14-5D77-472D-82B3-E2A901840910"); }
        }

        protected override Bitmap Icon => Resources.release_angularDim;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam("Adaptive Parts", "Dimension"), "Angular Dimension", "AD", "The created dimension", GH_ParamAccess.item);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Center", "C", "The center point of the angular dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Point A", "A", "The first point to dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "The second point to dimension", GH_ParamAccess.item);
            pManager.AddNumberParameter("Offset", "O", "The distance between the dimension and the dimensioned points", GH_ParamAccess.item);

            var flipAngleIndex = pManager.AddBooleanParameter("Flip Angle", "F", "Flip the angle calculation to use the reflex (optional)", GH_ParamAccess.item);
            var textIndex = pManager.AddTextParameter("Text override", "T", "The (optional) overriden text to use for the dimension", GH_ParamAccess.item);

            pManager[flipAngleIndex].Optional = true;
            pManager[textIndex].Optional = true;

            // The base class appends the optional dimension style input after these six, and
            // SolveInstance reads it by name rather than by index.
            base.RegisterInputParams(pManager);
        }

        /// <summary>
        /// Returns an arc on the circle through A centered on center, running from A (parameter 0)
        /// to the angle of B's closest point on that circle. Example: center at the origin and A at
        /// (2,0,0) give a plane Y axis of (0,-1,0), so B at (0,-2,0) gives t = π/2, a quarter arc,
        /// while B at (0,2,0) gives 3π/2.
        /// </summary>
        private bool TryCalculateDimHelper(Point3d center, Point3d a, Point3d b, out Arc helper)
        {
            helper = Arc.Unset;

            // Calculate the circle center, dimplane and closest point
            var dimPlane = new Plane(center, a - center, Vector3d.CrossProduct(a - center, Vector3d.ZAxis));

            Circle c1 = new Circle(dimPlane, (a - center).Length);

            if (!c1.ClosestParameter(b, out var t))
            {
                return false;
            }
            helper = new Arc(c1, t);
            return true;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var centerPt = Point3d.Unset;
            var ptA = Point3d.Unset;
            var ptB = Point3d.Unset;
            double dimOffset = 0.0;
            var reflex = false;
            string text = null;
            bool textOverride = false;
            DimensionStyle dimStyle = null;

            if (!DA.GetData(0, ref centerPt)) { return; }
            if (!DA.GetData(1, ref ptA)) { return; }
            if (!DA.GetData(2, ref ptB)) { return; }
            if (!DA.GetData(3, ref dimOffset)) { return; }

            DA.GetData(4, ref reflex);

            if (DA.GetData(5, ref text))
            {
                textOverride = true;
            }

            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle))
            {
                dimStyle = GetDefaultDimensionStyle();
            }
  
            Arc helper;

            // Swapping A and B makes the arc start at B and sweep to A, so it measures the
            // complementary angle.
            if (!reflex)
            {
                TryCalculateDimHelper(centerPt, ptA, ptB, out helper);
            }
            else
            {
                TryCalculateDimHelper(centerPt, ptB, ptA, out helper);
            }

            // The helper's return value is ignored here; a failed call is detected because helper
            // is still Arc.Unset.
            if (helper == Arc.Unset)
            {
                this.AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Warning,
                    "Invalid point input");

                return;
            }

            var dim = new AngularDimension(helper, dimOffset);
            dim.ParentDimensionStyle = dimStyle;

            if (textOverride)
            {
                dim.PlainText = text;
            }

            DA.SetData(0, new DimensionObjectGoo(dim));
        }
    }
}
