/*
 * Holds a Brep as a custom brep object linked to a BrepPickerBinder. Document transforms are
 * applied in place to geomBrep, then pushed to the binder as a single-item list, which sets
 * needsUpdate; ReplaceBinder installs another BrepPickerBinder and clears the flag. When the
 * viewport draws wires, the brep's wires are drawn again in the pipeline's highlight color and
 * curve thickness.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Display;
using Rhino.Geometry;

using ApeCommon.Adapters;
using Soltavex.Ape.DynamicEdit;

namespace Soltavex.Ape.BlockEdit.CustomObjects
{
    public class ApeCustomBrep : CustomBrepObject, ICustomApeObject
    {
        public BrepPickerBinder ctrlBinder { get; set; }

        public Brep geomBrep { get; set; }
        public bool needsUpdate { get; set; }
        GripObject[] geomGrips { get; set; }

        public ApeCustomBrep() : base()
        {
        }

        public ApeCustomBrep(Brep binderBrep, BrepPickerBinder binderBrepPicker) : base(binderBrep)
        {
            geomBrep = binderBrep;
            ctrlBinder = binderBrepPicker;
            GripsOn = true;
            needsUpdate = false;
            geomGrips = GetGrips();
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
        }

        void UpdateBinder()
        {
            ctrlBinder.Value = new List<Brep>() { geomBrep };
            // Stays true until ReplaceBinder is called, signalling that the binder's value came
            // from a document edit.
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Brep is a reference type, so Transform changes the instance held by geomBrep itself,
            // and anything else holding that same instance sees the change too.
            geomBrep.Transform(transform);

            UpdateBinder();
        }

        protected override void OnDeleteFromDocument(RhinoDoc doc)
        {
            base.OnDeleteFromDocument(doc);
        }

        /// <summary>
        /// Copies share the binder with the source but get their own copy of the brep instance.
        /// </summary>
        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomBrep srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                geomBrep = srcPtOb.geomBrep?.DuplicateBrep();
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawBrepWires(geomBrep, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            // Any binder that is not a BrepPickerBinder throws ArgumentException before the flag
            // is touched.
            if (binder is BrepPickerBinder binderBrepPicker)
                ctrlBinder = binderBrepPicker;
            else
                throw new ArgumentException("Wrong binder type for CustomCurve");

            needsUpdate = false;
        }
    }
}
