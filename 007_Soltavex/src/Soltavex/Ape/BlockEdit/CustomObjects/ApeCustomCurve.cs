/*
 * Links a Curve to a CurvePickerBinder as a custom curve object. A document transform changes
 * geomCurve in place, then the curve is sent to the binder as a one-item list and needsUpdate is
 * set. ReplaceBinder swaps in another CurvePickerBinder and resets the flag. Wire drawing overlays
 * the curve in the pipeline's highlight color and thickness.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;

using ApeCommon.Adapters;
using Soltavex.Ape.DynamicEdit;

namespace Soltavex.Ape.BlockEdit.CustomObjects
{
    public class ApeCustomCurve : CustomCurveObject, ICustomApeObject
    {
        public CurvePickerBinder ctrlBinder { get; set; }
        public Curve geomCurve { get; set; }
        public bool needsUpdate { get; set; }
        public GripObject[] geomGrips { get; set; }

        public ApeCustomCurve() : base()
        {
        }

        /// <summary>
        /// Grips are not turned on here and geomGrips is left unset.
        /// </summary>
        public ApeCustomCurve(Curve binderCurve, CurvePickerBinder binderCrv) : base(binderCurve)
        {
            geomCurve = binderCurve;
            ctrlBinder = binderCrv;
            needsUpdate = false;

            // Writes a line to the command window only if grips are already selected when the
            // object is built.
            if (GripsSelected)
            {
                RhinoApp.WriteLine("Selection Working");
            }
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
        }

        void UpdateBinder()
        {
            ctrlBinder.Value = new List<Curve>() { geomCurve };
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Transforms the held curve instance in place; the binder then receives this same
            // instance.
            geomCurve.Transform(transform);

            UpdateBinder();
        }

        /// <summary>
        /// Copies share the binder with the source and hold their own copy of the curve.
        /// </summary>
        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomCurve srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                geomCurve = srcPtOb.geomCurve?.DuplicateCurve();
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawCurve(geomCurve, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            // Only a CurvePickerBinder is accepted; anything else throws ArgumentException.
            if (binder is CurvePickerBinder binderCrv)
                ctrlBinder = binderCrv;
            else
                throw new ArgumentException("Wrong binder type for CustomCurve");

            needsUpdate = false;
        }
    }
}
