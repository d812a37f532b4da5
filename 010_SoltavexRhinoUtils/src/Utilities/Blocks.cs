/*
 * Appends geometry to an existing block definition by rebuilding its full geometry list. The
 * list-based method copies the definition's current objects, appends the new geometry and
 * attributes in order, and passes everything to ModifyGeometry. The other two overloads wrap a
 * single item, or a document object's geometry and attributes, into one-element lists and call it.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Soltavex.RhinoUtils.Utilities
{
    public static class Blocks
    {
        /// <summary>Adds geometry to an existing Instance definition</summary>
        /// <param name="instanceDefinition"></param>
        /// <param name="geometryBase"></param>
        /// <returns>True if the geometry was successfully added</returns>
        public static bool AddGeometryToInstanceDefinition(InstanceDefinition instanceDefinition, List<GeometryBase> geometryBase, List<ObjectAttributes> objectAttributes, RhinoDoc doc)
        {
            // Geometry and attributes are paired by index, so unequal counts are rejected before
            // anything changes.
            if (geometryBase.Count != objectAttributes.Count)
            {
                return false;
            }

            RhinoObject[] instanceDefGeom = instanceDefinition.GetObjects();
            List<GeometryBase> oldGeometryBases = new List<GeometryBase>();
            List<ObjectAttributes> oldObjectAttributes = new List<ObjectAttributes>();
            List<GeometryBase> newGeometryBases = new List<GeometryBase>();
            List<ObjectAttributes> newObjectAttributes = new List<ObjectAttributes>();

            // Existing items are copied into both the restore lists and the new lists, ahead of
            // the added items.
            foreach (RhinoObject rhinoObject in instanceDefGeom)
            {
                oldGeometryBases.Add(rhinoObject.Geometry);
                newGeometryBases.Add(rhinoObject.Geometry);
                oldObjectAttributes.Add(rhinoObject.Attributes);
                newObjectAttributes.Add(rhinoObject.Attributes);
            }

            for (int i = 0; i < geometryBase.Count; i++)
            {
                newGeometryBases.Add(geometryBase[i]);
                newObjectAttributes.Add(objectAttributes[i]);
                
            }

            // ModifyGeometry replaces the definition's whole contents, which is why the existing
            // items are included.
            bool modified = doc.InstanceDefinitions.ModifyGeometry(instanceDefinition.Index, 
                newGeometryBases, newObjectAttributes);

            if (modified == false)
            {
                // On failure the old lists are written back; the result of this restore is not
                // checked, and false is returned either way.
                doc.InstanceDefinitions.ModifyGeometry(instanceDefinition.Index,
                    oldGeometryBases, oldObjectAttributes);
                return false;
            }

            return true;
        }

        public static bool AddGeometryToInstanceDefinition(InstanceDefinition instanceDefinition, GeometryBase geometryBase, ObjectAttributes objectAttributes, RhinoDoc doc)
        {
            List<GeometryBase> geometryBases = new List<GeometryBase>();
            geometryBases.Add(geometryBase);
            List<ObjectAttributes> attributesList = new List<ObjectAttributes>();
            attributesList.Add(objectAttributes);

            return AddGeometryToInstanceDefinition(instanceDefinition, geometryBases,
                attributesList, doc);
        }

        public static bool AddGeometryToInstanceDefinition(InstanceDefinition instanceDefinition, RhinoObject rhinoObject, RhinoDoc doc)
        {
            // Passes the object's geometry and attributes directly; the object itself is not
            // removed from the document here.
            return AddGeometryToInstanceDefinition(instanceDefinition, rhinoObject.Geometry, rhinoObject.Attributes, doc);
        }
    }
}
