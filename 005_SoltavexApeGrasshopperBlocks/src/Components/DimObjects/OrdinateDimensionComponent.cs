/*
 * Creates a Rhino ordinate dimension for one point and outputs it wrapped in DimensionObjectGoo.
 * The plane defaults to world XY, its origin is used as the base point, and the measured direction
 * is always the plane's X axis. The leader location and two optional kink offsets shape the
 * leader, and an optional text input replaces the measured text.
 */
using Grasshopper.Kernel;
using System;
using System.Drawing;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Blocks.Custom_Data;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Soltavex.Ape.Grasshopper.Blocks.Components.DimObjects
{
    public class OrdinateDimensionComponent : DimObjectComponentBase
    {
        public OrdinateDimensionComponent() : base("Ordinate Dimension", "ODim","Create a ordinate dimension", "Dimension")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("616DC67B-AF41-4723-9E9C-6394CC0C5748"); }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new DimensionObjectParam("Adaptive Parts", "Dimension"), "Ordinate Dimension", "OD", "The created dimension", GH_ParamAccess.item);
        }

        protected override Bitmap Icon => Resources.release_ordinate;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Indices of the four optional inputs, flagged together in the loop below.
            var optionalIndicies = new List<int>();

            pManager.AddPointParameter("Dimension Point", "D", "The point to dimension", GH_ParamAccess.item);
            pManager.AddPointParameter("Leader", "L", "The location where to place the leader", GH_ParamAccess.item);

            optionalIndicies.Add(pManager.AddPlaneParameter("Plane", "P", "The (optional) plane of the dimension", GH_ParamAccess.item));
            optionalIndicies.Add(pManager.AddTextParameter("Text override", "T", "The (optional) overriden text to use for the dimension", GH_ParamAccess.item));
            optionalIndicies.Add(pManager.AddNumberParameter("Dimension Point Kink Offset", "K1", "Offset along dimension point direction", GH_ParamAccess.item));
            optionalIndicies.Add(pManager.AddNumberParameter("Leader Point Kink Offset", "K2", "Offset along leader direction", GH_ParamAccess.item));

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
            var dimPlane = Plane.WorldXY;
            string text = null;
            var textOverride = false;
            // Both kink offsets stay 0 when their inputs are empty, since GetData leaves the
            // variables unchanged.
            var dimPtOffset = 0.0;
            var leaderPtOffset = 0.0;
            DimensionStyle dimStyle = null;

            if (!DA.GetData(0, ref ptA)) { return; }
            if (!DA.GetData(1, ref ptB)) { return; }

            DA.GetData(2, ref dimPlane);

            if (DA.GetData(3, ref text))
            {
                textOverride = true;
            }

            DA.GetData(4, ref dimPtOffset);

            DA.GetData(5, ref leaderPtOffset);

            if (!DA.GetData(DIMSTYLE_INPUT_NAME, ref dimStyle))
            {
                dimStyle = GetDefaultDimensionStyle();
            }

            // The ordinate is measured from the plane origin along the plane X axis, so a Y
            // ordinate needs a plane whose X axis points in the wanted direction. ptA is the
            // dimensioned point and ptB the leader point. dimPtOffset sets the kink near the
            // dimensioned point and leaderPtOffset the kink near the leader point.
            var dim = OrdinateDimension.Create(
                dimStyle,
                dimPlane,
                OrdinateDimension.MeasuredDirection.Xaxis,
                dimPlane.Origin,
                ptA,
                ptB,
                dimPtOffset,
                leaderPtOffset
            );

            // The override is applied only when the text input held a value, so the measured text
            // is kept otherwise.
            if (textOverride)
            {
                dim.PlainText = text;
            }

            DA.SetData(0, new DimensionObjectGoo(dim));
        }
    }
}
