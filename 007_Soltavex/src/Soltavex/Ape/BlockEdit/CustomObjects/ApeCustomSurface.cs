/*
 * Wraps a Surface as a custom brep object linked to a SurfacePickerBinder and to a parent object
 * id. The constructor builds attributes that carry the parent id as a user string and a
 * CustomApeData user-data entry for the binder. It also subscribes to the document's static add
 * and delete events. Each document transform is applied in place to geomSurface, after which the
 * surface is converted to a brep and pushed to the binder, setting needsUpdate; ReplaceBinder
 * installs another SurfacePickerBinder and clears the flag.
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
    public class ApeCustomSurface : CustomBrepObject, ICustomApeObject
    {
        public Guid parentID { get; set; }
        public SurfacePickerBinder ctrlBinder { get; set; }
        public Surface geomSurface { get; set; }
        public bool needsUpdate { get; set; }
        
        /// <summary>
        /// Key under which the parent id is stored as a user string in the object's attributes.
        /// </summary>
        string geomKey { get; } = "surfaceTest";
        GripObject[] geomGrips { get; set; }
        public CustomApeData customSurfaceData { get; set; }

        public ApeCustomSurface() : base()
        {
        }

        /// <summary>
        /// Attributes are set on the object itself, so they are carried when it is added to the
        /// document.
        /// </summary>
        public ApeCustomSurface(Surface binderSurface, SurfacePickerBinder binderSrf, Guid guidParent) : base(binderSurface.ToBrep())
        {
            parentID = guidParent;
            geomSurface = binderSurface;
            ctrlBinder = binderSrf;
            GripsOn = true;
            needsUpdate = false;
            geomGrips = GetGrips();

            // The user data is built after ctrlBinder is assigned, so it is made from the binder
            // passed in.
            customSurfaceData = new CustomApeData(ctrlBinder);

            ObjectAttributes newAttrib = new ObjectAttributes();
            newAttrib.SetUserString(geomKey, parentID.ToString());
            newAttrib.UserData.Add(customSurfaceData);

            Attributes = newAttrib;

            // These are static RhinoDoc events, so each constructed instance adds its own pair of
            // handlers, which fire for objects in any open document.
            RhinoDoc.DeleteRhinoObject += OnDeletionTest;
            RhinoDoc.AddRhinoObject += OnCreationTest;
        }

        void OnDeletionTest(object source, RhinoObjectEventArgs e)
        {
            var del_obj_id = e.TheObject.Id;

            // Logs only for objects whose customTest user string is exactly true.
            if (e.TheObject.Attributes.GetUserString("customTest") == "true")
            {
                RhinoApp.WriteLine("Object Deleted " + del_obj_id.ToString());
            }
        }

        void OnCreationTest(object source, RhinoObjectEventArgs e)
        {
            var del_obj_id = e.TheObject.Id;
        }

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
        }

        void UpdateBinder()
        {
            // The binder works with breps, so the surface is converted with ToBrep each time it is
            // pushed.
            ctrlBinder.Value = new List<Brep>() { geomSurface.ToBrep() };
            needsUpdate = true;
        }

        protected override void OnTransform(Transform transform)
        {
            base.OnTransform(transform);

            geomSurface.Transform(transform);

            UpdateBinder();
        }

        protected override void OnDeleteFromDocument(RhinoDoc doc)
        {
            
            base.OnDeleteFromDocument(doc);
        }

        /// <summary>
        /// Copies share the binder and get their own copy of the surface; parentID and the custom data are not
        /// copied here.
        /// </summary>
        protected override void OnDuplicate(RhinoObject source)
        {
            if (source is ApeCustomSurface srcPtOb)
            {
                ctrlBinder = srcPtOb.ctrlBinder;
                geomSurface = srcPtOb.geomSurface?.Duplicate() as Surface;
            }

            base.OnDuplicate(source);
        }

        protected override void OnDraw(DrawEventArgs e)
        {
            base.OnDraw(e);

            if (e.Display.DrawingWires)
            {
                e.Display.DrawSurface(geomSurface, ApeDynamicEditDisplayPipeline.dynedProperties.hightlightColor, ApeDynamicEditDisplayPipeline.dynedProperties.curveThickness);
            }
        }

        public void ReplaceBinder(IControlBinder binder)
        {
            // Any binder other than a SurfacePickerBinder throws ArgumentException.
            if (binder is SurfacePickerBinder binderSrf)
                ctrlBinder = binderSrf;
            else
                throw new ArgumentException("Wrong binder type for CustomCurve");

            needsUpdate = false;
        }
    }
}
