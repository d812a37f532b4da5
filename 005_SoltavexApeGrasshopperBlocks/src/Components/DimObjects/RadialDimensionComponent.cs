/*
 * Creates a Rhino radial or diameter dimension from a center point, a point on the circle and a
 * label location, and outputs it wrapped in DimensionObjectGoo. The Use Diameter flag picks the
 * annotation type, an optional text input replaces the measured text, and the dimension style
 * falls back to the document default. When no plane is connected, SolveInstance derives one from
 * the center toward the radius point before calling RadialDimension.Create.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using Rhino.DocObjects;
using System.Collections.Generic;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class RadialDimensionComponent : DimObjectComponentBase
    {
        public RadialDimensionComponent() : base("Radial Dimension", "RDim", "Create a radial dimension", "Dimension")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5717C644-BBCD-4142-93FA-286AFFCCD958"); }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam("Adaptive Parts", "Dimension"), "Radial Dimension", "RD", "The created dimension", GH_ParamAccess.item);
        }

        protected override Bitmap Icon => Resources.release_radialDim;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            var optionalIndicies = new List<int>();

            pManager.AddPointParameter("Center", "C", "The center point to dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Radius", "R", "A point on the perimeter of the circle / arc to dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Dimension Location", "L", "The location where to place the dimension", GH_ParamAccess.item);

            optionalIndicies.Add(pManager.AddPlaneParameter("Plane", "P", "The (optional) plane of the dimension", GH_ParamAccess.item));
            optionalIndicies.Add(pManager.AddBooleanParameter("Use Diameter", "D", "Display diameter instead of radius", GH_ParamAccess.item));
            optionalIndicies.Add(pManager.AddTextParameter("Text override", "T", "The (optional) overriden text to use for the dimension", GH_ParamAccess.item));

            foreach (var idx in optionalIndicies)
            {
                pManager[idx].Optional = true;
            }

            base.RegisterInputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var ptA = Point3d.Unset;
            var ptB = Point3d.Unset;
            var ptLocation = Point3d.Unset;
            // Plane.Unset marks a missing plane input, unlike the world XY default used by the
            // leader and ordinate components.
            Plane dimPlane = Plane.Unset;
            // Stays false when the flag is not connected, which gives a radius dimension.
            bool useDiameter = false;
            string text = null;
            bool textOverride = false;
            DimensionStyle dimStyle = null;

            // All three points are required; a missing one ends the solve with no output and no
            // message.
            if (!DA.GetData(0, ref ptA)) { return; }
            if (!DA.GetData(1, ref ptB)) { return; }
            if (!DA.GetData(2, ref ptLocation)) { return; }

            DA.GetData(3, ref dimPlane);

            DA.GetData(4, ref useDiameter);

            if (DA.GetData(5, ref text))
            {
                textOverride = true;
            }

            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle))
            {
                dimStyle = GetDefaultDimensionStyle();
            }

            var dimType = useDiameter ? AnnotationType.Diameter : AnnotationType.Radius;

            if (dimPlane == Plane.Unset)
            {
                // X runs from the center to the radius point and Y is perpendicular to it and
                // world Z (world X when the points are vertically aligned), giving a vertical plane
                // that contains both points.
                var yDir = Vector3d.CrossProduct(ptB - ptA, Vector3d.ZAxis);
                // Example: center (0,0,0) and radius point (0,0,5) give a zero cross product, so
                // the plane's X axis is world Z and its Y axis world X.
                if (yDir.IsTiny()) { yDir = Vector3d.XAxis; }
                dimPlane = new Plane(ptA, ptB - ptA, yDir);
            }

            // ptA is the center, ptB the point on the circle and ptLocation the label position,
            // all passed as 3D points alongside the plane.
            var dim = RadialDimension.Create(dimStyle, dimType, dimPlane, ptA, ptB, ptLocation);

            // The override is set after creation and only when the text input held a value.
            if (textOverride)
            {
                dim.PlainText = text;
            }

            DA.SetData(0, new DimensionObjectGoo(dim));
        }
    }
}
