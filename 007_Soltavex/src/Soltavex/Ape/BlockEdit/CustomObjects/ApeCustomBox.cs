/*
 * Wraps a Rhino Box as a custom brep object tied to a BoxPickerBinder. When the document
 * transforms the object, the stored box gets the same transform and is written back to the binder
 * as a one-item list, which raises needsUpdate. Drawing adds a highlighted wire box, duplication
 * copies the binder reference and the box, and ReplaceBinder swaps in a new binder and clears
 * needsUpdate.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Display;

using ApeCommon.Adapters;
using Soltavex.Ape.DynamicEdit;

namespace Soltavex.Ape.BlockEdit.CustomObjects
{
    public class ApeCustomBox : CustomBrepObject, ICustomApeObject
    {
        public BoxPickerBinder ctrlBinder { get; set; }
        public Box geomBox { get; set; }
        public bool needsUpdate { get; set; }

        GripObject[] geomGrips { get; set; }

        public ApeCustomBox() : base()
        {
        }

        public ApeCustomBox(Box binderBox, BoxPickerBinder binderBoxPicker) : base(binderBox.ToBrep())
        {
            geomBox = binderBox;
            ctrlBinder = binderBoxPicker;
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
            ctrlBinder.Value = new List<Box>() { geomBox };
            // Stays true until ReplaceBinder resets it, showing that the binder's value was last
            // pushed from a document edit.
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Box is a struct, so it is copied to a local, transformed and stored back; calling
            // Transform on the property directly would change only a temporary copy.
            var box = geomBox;
            box.Transform(transform);
            geomBox = box;

            UpdateBinder();
        }

        protected override void OnDeleteFromDocument(RhinoDoc doc)
        {
            base.OnDeleteFromDocument(doc);
        }

        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomBox srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                geomBox = srcPtOb.geomBox;
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawBox(geomBox, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            // Only a BoxPickerBinder is accepted; any other binder type throws ArgumentException
            // and leaves the current binder and flag as they were.
            if (binder is BoxPickerBinder binderBoxPicker)
                ctrlBinder = binderBoxPicker;
            else
                throw new ArgumentException("Wrong binder type for CustomCurve");

            needsUpdate = false;
        }
    }
}
