/*
 * Watches document events and undoes replacements of objects that carry cutter user data. Before a
 * transform, the affected ids are recorded and then cleared at the next idle, so replacements
 * caused by that transform are let through. Any other replacement of a cutter-tagged object stores
 * the old RhinoObject, and at the next idle its geometry is written back through the
 * type-dispatching Replace extension. The replace handler is detached while this happens so the
 * restorations are not captured again. Dispose or PauseWatching detach every handler, and
 * ResumeWatching attaches the document handlers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

using ApeCommon.Data;

namespace Soltavex.Ape.EditMode
{
    class ObjectReplacementBlocker : IDisposable
    {
        RhinoDoc Doc { get; set; }
        /// <summary>
        /// Maps a replaced object's id to the RhinoObject it had before replacement; the replace
        /// handler fills it and it is emptied after restoring.
        /// </summary>
        Dictionary<Guid, RhinoObject> ReplacedOldObjectsLookup { get; set; } = new Dictionary<Guid, RhinoObject>();
        /// <summary>
        /// Holds the ids seen in BeforeTransformObjects since the last idle; it may hold duplicates
        /// when several transforms happen before idle.
        /// </summary>
        List<Guid> TransformedObjectIds { get; set; } = new List<Guid>();
        List<Guid> ForbiddenObjectsToDelete { get; set; } = new List<Guid>();

        internal ObjectReplacementBlocker(RhinoDoc doc)
        {
            Doc = doc;
            RegisterEvents();
        }

        void RegisterEvents()
        {
            RhinoDoc.BeforeTransformObjects += RhinoDoc_BeforeTransformObjects;
            RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
        }

        void RhinoDoc_BeforeTransformObjects(object sender, RhinoTransformObjectsEventArgs e)
        {
            // Removing the handler before adding it keeps a single idle subscription, however many
            // transforms happen before the next idle.
            RhinoApp.Idle -= OnIdle_TransformFlagHandle;
            TransformedObjectIds.AddRange(e.Objects.Select(x => x.Id));
            RhinoApp.Idle += OnIdle_TransformFlagHandle;
        }

        void RhinoDoc_ReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {
            // Handlers are detached for the body and reattached at the end; the idle handler is
            // re-added the same way so it runs once at the next idle.
            RhinoDoc.ReplaceRhinoObject -= RhinoDoc_ReplaceRhinoObject;
            RhinoApp.Idle -= OnIdle_ReplacementFlagHandle;

            // Keeps only the first old object seen per id, skips ids that are being transformed,
            // and requires cutter data on the old object. For example, a second replace of the
            // same id before idle leaves the first geometry stored.
            if (!ReplacedOldObjectsLookup.ContainsKey(e.ObjectId) && !TransformedObjectIds.Contains(e.ObjectId) && CutterUserDictionary.GetFromRhinoObject(e.OldRhinoObject) != null)
            {
                ReplacedOldObjectsLookup.Add(e.ObjectId, e.OldRhinoObject);
            }

            RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            RhinoApp.Idle += OnIdle_ReplacementFlagHandle;
        }

        void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
        }

        void OnIdle_ReplacementFlagHandle(object sender, EventArgs e)
        {
            HandleReplacedObjects();
            RhinoApp.Idle -= OnIdle_ReplacementFlagHandle;
        }

        void OnIdle_TransformFlagHandle(object sender, EventArgs e)
        {
            TransformedObjectIds.Clear();
            RhinoApp.Idle -= OnIdle_TransformFlagHandle;
        }

        void OnIdle_AddObjectFlagHandle(object sender, EventArgs e)
        {
        }

        void HandleReplacedObjects()
        {
            if(ReplacedOldObjectsLookup.Count > 0)
            {
                RhinoDoc.ReplaceRhinoObject -= RhinoDoc_ReplaceRhinoObject;

                foreach (var kvp in ReplacedOldObjectsLookup)
                {

                    if (Doc.Objects.Find(kvp.Key) != null)
                    {
                        // If the first replace fails, selection is cleared and the replace is
                        // tried once more.
                        if (!Doc.Objects.Replace(kvp.Key, kvp.Value.Geometry))
                        {
                            Doc.Objects.UnselectAll();
                            Doc.Objects.Replace(kvp.Key, kvp.Value.Geometry);
                        }
                    }
                }

                ReplacedOldObjectsLookup.Clear();
                RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            }
        }

        void HandleTransformedObjects()
        {

        }

        void DeregisterEvents()
        {
            RhinoDoc.BeforeTransformObjects -= RhinoDoc_BeforeTransformObjects;
            RhinoDoc.ReplaceRhinoObject -= RhinoDoc_ReplaceRhinoObject;
            RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
            RhinoApp.Idle -= OnIdle_ReplacementFlagHandle;
            RhinoApp.Idle -= OnIdle_TransformFlagHandle;
            RhinoApp.Idle -= OnIdle_AddObjectFlagHandle;
        }

        /// <summary>
        /// Returns true from a BeforeTransformObjects event until the next idle clears the list.
        /// </summary>
        internal bool IsObjectBeingTransformed(Guid id) => TransformedObjectIds.Contains(id);

        internal bool IsObjectBeingReplaced(Guid id) => ReplacedOldObjectsLookup.ContainsKey(id);

        internal void PauseWatching()
        {
            DeregisterEvents();
        }

        internal void ResumeWatching()
        {
            RegisterEvents();
        }

        public void Dispose()
        {
            DeregisterEvents();
        }
    }

    static class ReplacementHelperExtension
    {
        public static bool Replace(this Rhino.DocObjects.Tables.ObjectTable objectTable, Guid id, GeometryBase geometryBase)
        {
            // Dispatches on the runtime type to the typed ObjectTable.Replace overloads. Extrusion
            // is tested before Surface because Extrusion derives from Surface, and types not
            // listed return false.
            if (geometryBase is Curve curve) { return objectTable.Replace(id, curve); }

            if (geometryBase is Extrusion extrusion) { return objectTable.Replace(id, extrusion); }

            if (geometryBase is Mesh mesh) { return objectTable.Replace(id, mesh); }

            if (geometryBase is Point point) { return objectTable.Replace(id, point); }

            if (geometryBase is Surface surface) { return objectTable.Replace(id, surface); }

            if (geometryBase is Brep brep) { return objectTable.Replace(id, brep); }

            if (geometryBase is PointCloud pointCloud) { return objectTable.Replace(id, pointCloud); }

            if (geometryBase is TextDot textDot) { return objectTable.Replace(id, textDot); }

            if (geometryBase is TextEntity textEnt) { return objectTable.Replace(id, textEnt); }

            return false;
        }
    }
}
