/*
 * Puts two custom grips on an ApeCustomCurve, one at its start and one at its end, and turns a
 * drag of either grip into a new straight line. ApeCustomGripsEnabler builds an
 * ApeCustomCurveGrips for the curve and hands it to the curve through EnableCustomGrips. When
 * Rhino asks the grips for new geometry, UpdateGrips joins the moved grip to the opposite endpoint
 * of the curve captured at construction and writes that line into the curve's CurvePickerBinder.
 * While Rhino draws grips, each grip is drawn as a point in the shared grip style and color.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using ApeCommon.Adapters;
using Soltavex.Ape.BlockEdit.CustomObjects;


namespace Soltavex.Ape.DynamicEdit
{
    /// <summary>
    /// Used to turn on the custom start and end grips of an ApeCustomCurve
    /// </summary>
    internal class ApeCustomGripsEnabler
    {
        /// <summary>
        /// Does nothing for null input or for objects that are not an ApeCustomCurve. CreateGrips
        /// runs here a second time after the constructor; because the grips were already added,
        /// this call only resets their locations and Active flags.
        /// </summary>
        public void TurnOnGripsCurve(RhinoObject rhinoObject)
        {
            if (rhinoObject == null)
                return;
            if (!(rhinoObject is ApeCustomCurve apeCurve))
                return;

            // add the custom grips
            ApeCustomCurveGrips grips = new ApeCustomCurveGrips(apeCurve);
            if (!grips.CreateGrips(apeCurve))
                return;

            // enable the cutom grips
            apeCurve.EnableCustomGrips(grips);
        }
    }

    /// <summary>
    /// Used when dynamically editing a curve through its start and end grips
    /// </summary>
    public class ApeCustomCurveGrips : CustomObjectGrips
    {
        /// <summary>
        /// Index 0 is the start grip and index 1 the end grip, the same order AddGrip receives them
        /// in CreateGrips.
        /// </summary>
        public readonly ApeCustomGrip[] activeGrips;
        private CurvePickerBinder ctrlBinder { get; set; }
        private ApeCustomCurve customCurve { get; set; }
        /// <summary>
        /// Set once in the constructor; UpdateGrips takes the fixed endpoint of the new line from
        /// this curve.
        /// </summary>
        private Curve oldCurve;
        private Curve newCurve;
        private Plane transformPlane;
        /// <summary>
        /// Set after the first AddGrip pass, so later CreateGrips calls do not register the same
        /// two grips again.
        /// </summary>
        private bool gripsAdded;
        public ApeCustomCurveGrips(ApeCustomCurve inputCurve)
        {

            oldCurve = inputCurve.geomCurve;
            activeGrips = new ApeCustomGrip[2];
            for (int i = 0; i < 2; i++)
            {
                activeGrips[i] = new ApeCustomGrip();
            }
            ctrlBinder = inputCurve.ctrlBinder;
            customCurve = inputCurve;
            this.CreateGrips(inputCurve);
        }
        /// <summary>
        /// Places grip 0 on the curve's start point and grip 1 on its end point and reactivates
        /// both. Both points are also printed to the Rhino command line.
        /// </summary>
        public bool CreateGrips(ApeCustomCurve inputCurve)
        {
            RhinoApp.WriteLine(inputCurve.geomCurve.PointAtStart.ToString());
            RhinoApp.WriteLine(inputCurve.geomCurve.PointAtEnd.ToString());
            activeGrips[0].OriginalLocation = inputCurve.geomCurve.PointAtStart;
            activeGrips[1].OriginalLocation = inputCurve.geomCurve.PointAtEnd;
            activeGrips[0].Active = true;
            activeGrips[1].Active = true;
            if (!gripsAdded)
            {
                foreach (ApeCustomGrip grip in activeGrips)
                {
                    AddGrip(grip);
                }
                gripsAdded = true;
            }
            return true;
        }
        private void UpdateGrips()
        {
            // Example: the old curve runs from (0,0,0) to (10,0,0) and grip 0 is dragged to
            // (5,0,0). The binder then receives one NURBS line from (5,0,0) to (10,0,0).
            if (NewLocation)
            {
                foreach (ApeCustomGrip grip in activeGrips)
                {
                    if (grip.Moved)
                    {

                        if (grip.Index == 0)
                        {
                            var l = new Line(grip.CurrentLocation, oldCurve.PointAtEnd);
                            ctrlBinder.Value = new List<Curve>() { l.ToNurbsCurve() };
                            newCurve = l.ToNurbsCurve();
                        }
                        else
                        {
                            var l = new Line(oldCurve.PointAtStart, grip.CurrentLocation);
                            ctrlBinder.Value = new List<Curve>() { l.ToNurbsCurve() };
                            newCurve = l.ToNurbsCurve();
                        }
                    }
                }
            }
        }

        protected override void OnReset() => base.OnReset();

        /// <summary>
        /// Called by Rhino after grips move. It pushes the new line to the binder first and then
        /// returns the curve object's current geometry as it stands.
        /// </summary>
        protected override GeometryBase NewGeometry()
        {
            UpdateGrips();
            return customCurve.Geometry;
        }

        protected override void OnDraw(GripsDrawEventArgs e)
        {
            base.OnDraw(e);

            // Every grip is drawn, whatever its Active flag, using the point style, size and grip
            // color from dynedProperties.
            if (e.Display.DrawingGrips)
            {
                for (int i = 0; i < activeGrips.Length; i++)
                {
                    Point geomP = (Point)activeGrips[i].DuplicateGeometry();
                    e.Display.DrawPoint(geomP.Location,
                        ApeDynamicEditDisplayPipeline.dynedProperties.pointStyle,
                        ApeDynamicEditDisplayPipeline.dynedProperties.pointGripSize,
                        ApeDynamicEditDisplayPipeline.dynedProperties.gripColor);
                }
            }
        }
    }
    /// <summary>
    /// A Grip object customized for the APE project
    /// </summary>
    public class ApeCustomGrip : CustomGripObject
    {
        public bool Active { get; set; }
        public ApeCustomGrip() : base()
        {
            Active = true;
        }
    }
}
