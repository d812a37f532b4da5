/*
 * Adds selected document objects to the definition of a chosen block instance. RunCommand picks
 * the target instance and the objects, drops instances that would nest the definition inside
 * itself, then makes temporary copies mapped through the inverse of the instance transform so they
 * sit in the definition's own coordinates. UpdateBlock reads those copies back and hands their
 * geometry and attributes to the definition, after which the copies are deleted.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.RhinoUtils;
using Soltavex.RhinoUtils.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Acapulco.Commands
{
    public class AddObjectToBlock : Command
    {
        /// <summary>
        /// Set by the constructor to whichever object Rhino creates, backing the static Instance
        /// property.
        /// </summary>
        static AddObjectToBlock _instance;
        public AddObjectToBlock()
        {
            _instance = this;
        }

        ///<summary>The only instance of the AddObjectToBlock command.</summary>
        public static AddObjectToBlock Instance => _instance;

        public override string EnglishName => "acAddObjectToBlock";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Pick base block to add objects to
            ObjRef baseBlockRef = Get.GetObject(doc, "Select block instance to add objects to", ObjectType.InstanceReference,
                true, false, false, null);
            if (baseBlockRef == null)
            {
                RhinoApp.WriteLine("No base block selected... Aborting command");
                // Cancelling the selection ends the command as Success, so no error result is
                // reported.
                return Result.Success;
            }

            // The InstanceReference filter on the pick means the object is expected to be an
            // InstanceObject here.
            InstanceObject baseInstance = baseBlockRef.Object() as InstanceObject;

            // Pick objects to add
            List<ObjRef> objRefs = Get.GetObjects(doc, "Select objects to add to block", ObjectType.AnyObject, true, true, false, null);
            if (objRefs == null)
            {
                RhinoApp.WriteLine("No objects selected... Aborting command");
                return Result.Success;
            }

            // Replaces objRefs with a new list, so every later step sees only the accepted
            // objects.
            FilterInvalidObjects(baseInstance, doc, ref objRefs);

            // Transform objects into same space as base block
            List<Guid> transformedObjects = new List<Guid>();
            if (!baseInstance.InstanceXform.IsZeroTransformation) // Check if block is transformed
            {
                // The inverse maps world coordinates into the block definition's space; a singular
                // matrix has no inverse and the command stops.
                if (!baseInstance.InstanceXform.TryGetInverse(out Transform transform))
                {
                    RhinoApp.WriteLine("Could not invert transformation");
                    return Result.Success;
                }
                foreach (ObjRef objRef in objRefs) // iterate through all objects
                {
                    RhinoObject rhObject = objRef.Object();

                    if (rhObject.ObjectType == ObjectType.InstanceReference) // if is block, add transformed version
                    {
                        InstanceObject instance = rhObject as InstanceObject;

                        // A nested block's placement combines first its own
                        // transform, then the inverse of the base instance.
                        Transform t = transform * instance.InstanceXform;

                        // A new instance is added with a copy of the attributes, leaving the
                        // selected one untouched; its id is collected for later deletion.
                        Guid guid = doc.Objects.AddInstanceObject(instance.InstanceDefinition.Index, t, rhObject.Attributes.Duplicate());

                        transformedObjects.Add(guid);
                    }
                    else // else just transform the geometry
                    {
                        // With deleteOriginal false this adds a transformed copy and returns its
                        // new id, keeping the original object in place.
                        Guid guid = doc.Objects.Transform(objRef.ObjectId, transform, false);
                        transformedObjects.Add(guid);
                    }
                }
            }

            // UpdateBlock reads the copies from the document, so it has to run before they are
            // deleted below.
            bool success = UpdateBlock(transformedObjects, baseInstance, doc);

            // Delete transformed object
            doc.Objects.Delete(transformedObjects, true);

            if (!success)
            {
                return Result.Failure;
            }

            doc.Views.Redraw();
            return Result.Success;
        }

        // Filters objRefs in place
        void FilterInvalidObjects(InstanceObject baseInstance, RhinoDoc doc, ref List<ObjRef> objects)
        {
            // Drops any selected instance whose definition is the base definition or contains it,
            // since adding it would make the definition nest itself; for example if A contains B
            // and B is the base, an instance of A is skipped.
            List<ObjRef> filteredObjRefs = new List<ObjRef>();

            // Create list of instance names for nested instance check
            List<string> nestedInstanceNames = new List<string>();
            var containingInstanceDefinitions = doc.InstanceDefinitions[baseInstance.InstanceDefinition.Index].GetContainers();
            foreach (InstanceDefinition instanceDefinition in containingInstanceDefinitions)
            {
                nestedInstanceNames.Add(instanceDefinition.Name);
            }
            nestedInstanceNames.Add(baseInstance.InstanceDefinition.Name);

            // Filter objRefs for nested blocks
            for (int i = 0; i < objects.Count; i++) 
            {
                ObjRef objectRef = objects[i];
                if (objectRef.Object().ObjectType == ObjectType.InstanceReference)
                {
                    InstanceObject refInstance = objectRef.Object() as InstanceObject;
                    // Definitions are matched by name; objects that are not instances bypass this
                    // check and are kept.
                    if (nestedInstanceNames.Contains(refInstance.InstanceDefinition.Name))
                    {
                        continue;
                    }
                }
                filteredObjRefs.Add(objectRef);
            }
            objects = filteredObjRefs;
        }

        bool UpdateBlock(List<Guid> transformedObjects, InstanceObject instance, RhinoDoc doc)
        {
            // Geometry and attributes are kept in parallel lists so index i of both describes the
            // same copy.
            List<GeometryBase> geometries = new List<GeometryBase>();
            List<ObjectAttributes> attributes = new List<ObjectAttributes>();
            foreach (Guid guid in transformedObjects)
            {
                RhinoObject rhObject = doc.Objects.FindId(guid);

                geometries.Add(rhObject.Geometry);
                attributes.Add(rhObject.Attributes);
            }

            // The helper's boolean result becomes RunCommand's success flag.
            return Blocks.AddGeometryToInstanceDefinition(instance.InstanceDefinition, geometries, attributes, doc);
        }
    }
}
