/*
 * Keeps a Circle in step with a CirclePickerBinder while showing it as an arc curve object. Each
 * document transform is applied to the stored circle, and the result is handed to the binder as a
 * one-circle list with needsUpdate set. ReplaceBinder takes a new CirclePickerBinder and clears
 * the flag.
 */
using System;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;
using Rhino.Geometry;

using ApeCommon.Adapters;
using Soltavex.Ape.DynamicEdit;
using System.Collections.Generic;

namespace Soltavex.Ape.BlockEdit.CustomObjects
{
    public class ApeCustomCircle : CustomCurveObject, ICustomApeObject
    {
        public CirclePickerBinder ctrlBinder { get; set; }
        public Circle geomCircle { get; set; }
        public bool needsUpdate { get; set; }

        public ApeCustomCircle() : base()
        {
            
        }

        /// <summary>
        /// The base object gets an ArcCurve built from the circle, while geomCircle keeps the
        /// circle itself for transforms and drawing.
        /// </summary>
        public ApeCustomCircle(Circle inputCirc, CirclePickerBinder binderCirc) : base(new ArcCurve(inputCirc))
        {
            geomCircle = inputCirc;
            ctrlBinder = binderCirc;
            GripsOn = true;
            needsUpdate = false;
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
        }

        void UpdateBinder()
        {
            ctrlBinder.Value = new List<Circle>() { geomCircle };
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Circle is a struct, so it is copied out, transformed and assigned back; transforming
            // the property value directly would alter only a temporary.
            var circle = geomCircle;
            circle.Transform(transform);
            geomCircle = circle;

            UpdateBinder();
        }

        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomCircle srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                // This is a struct assignment, so the copy gets its own circle while sharing the
                // source's binder.
                geomCircle = srcPtOb.geomCircle;
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawCircle(geomCircle, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            if (binder is CirclePickerBinder binderCirc)
                ctrlBinder = binderCirc;
            else
                throw new ArgumentException("Wrong binder type for CustomCircle");

            needsUpdate = false;
        }
    }
}
