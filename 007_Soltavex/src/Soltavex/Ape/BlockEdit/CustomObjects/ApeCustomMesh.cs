/*
 * Ties a Mesh to a MeshPickerBinder as a custom mesh object. After the document transforms the
 * object, the same transform is applied in place to geomMesh, and the mesh is pushed to the binder
 * as a one-item list with needsUpdate raised. ReplaceBinder installs a new MeshPickerBinder and
 * clears the flag. Mesh wires are redrawn in the highlight color when the viewport draws wires.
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
    public class ApeCustomMesh : CustomMeshObject, ICustomApeObject
    {
        public MeshPickerBinder ctrlBinder { get; set; }

        public Mesh geomMesh { get; set; }
        public bool needsUpdate { get; set; }
        GripObject[] geomGrips { get; set; }

        public ApeCustomMesh() : base()
        {
        }

        public ApeCustomMesh(Mesh meshBinder, MeshPickerBinder binderMesh) : base(meshBinder)
        {
            geomMesh = meshBinder;
            ctrlBinder = binderMesh;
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
            ctrlBinder.Value = new List<Mesh>() { geomMesh };
            // needsUpdate stays true until ReplaceBinder runs, showing the binder was last fed
            // from the document.
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            // Mesh.Transform changes the held instance, which is also the object sent to the
            // binder next.
            geomMesh.Transform(transform);

            UpdateBinder();
        }
        
        protected override void OnDeleteFromDocument(RhinoDoc doc)
        {          
            base.OnDeleteFromDocument(doc);
        }

        /// <summary>
        /// Copies share the binder with the source and take their own copy of its mesh, so a later
        /// transform of either leaves the other's mesh as it was.
        /// </summary>
        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomMesh srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                // The null-conditional leaves geomMesh null when the source has no mesh.
                geomMesh = srcPtOb.geomMesh?.DuplicateMesh();
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawMeshWires(geomMesh, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            // A binder of any other type throws ArgumentException, and the current binder and flag
            // are left as they were.
            if (binder is MeshPickerBinder binderMesh)
                ctrlBinder = binderMesh;
            else
                throw new ArgumentException("Wrong binder type for CustomCurve");

            needsUpdate = false;
        }
    }
}
