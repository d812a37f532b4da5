using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.FileIO;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class File3dmExtension
    {
        /// <summary>
        /// Method for adding <see cref="RhinoObject"/>s to a file 3dm.
        /// </summary>
        /// <param name="file3dm">The extended File3dm.</param>
        /// <param name="rhinoObjects">The <see cref="RhinoObject"/>s to add.</param>
        /// <returns>
        /// Returns a <see cref="System.Guid"/> list of the added <see cref="GeometryBase"/>s.
        /// </returns>
        public static List<System.Guid> AddRhinoObjects(this File3dm file3dm, List<RhinoObject> rhinoObjects)
        {
            var guids = new List<System.Guid>();
            foreach (var rObject in rhinoObjects)
            {
                var attributes = file3dm.CopyAttributesFromRhinoObject(rObject);
                System.Guid guid;
                switch(rObject.ObjectType)
                {
                    case ObjectType.InstanceReference:
                        var iObject = rObject as InstanceObject;
                        // The definition is added first, or reused by name, because the instance
                        // has to refer to its index in the file.
                        var iDef = AddRhinoInstanceDefinition(file3dm, iObject.InstanceDefinition);
                        guid = file3dm.Objects.AddInstanceObject(iDef.Index, iObject.InstanceXform, attributes);
                        break;
                    case ObjectType.Point:
                        guid = file3dm.Objects.AddPoint((rObject.Geometry as Rhino.Geometry.Point).Location, attributes);
                        break;
                    case ObjectType.PointSet:
                        guid = file3dm.Objects.AddPointCloud(rObject.Geometry as PointCloud, attributes);
                        break;
                    case ObjectType.Curve:
                        guid = file3dm.Objects.AddCurve(rObject.Geometry as Curve, attributes);
                        break;
                    case ObjectType.Surface:
                        guid = file3dm.Objects.AddSurface(rObject.Geometry as Surface, attributes);
                        break;
                    case ObjectType.Brep:
                        guid = file3dm.Objects.AddBrep(rObject.Geometry as Brep, attributes);
                        break;
                    case ObjectType.Mesh:
                        guid = file3dm.Objects.AddMesh(rObject.Geometry as Mesh, attributes);
                        break;
                    case ObjectType.TextDot:
                        guid = file3dm.Objects.AddTextDot(rObject.Geometry as TextDot, attributes);
                        break;
                    case ObjectType.Extrusion:
                        guid = file3dm.Objects.AddExtrusion(rObject.Geometry as Extrusion, attributes);
                        break;
                    case ObjectType.Hatch:
                        guid = file3dm.Objects.AddHatch(rObject.Geometry as Hatch, attributes);
                        break;
                    default:
                        throw new System.Exception("Cannot write this object type to File3dm: " + rObject.ObjectType);
                }
                guids.Add(guid);
            }
            return guids;
        }

        
        /// <summary>
        /// Reuses a definition already in the file under the same name, even if its content
        /// differs. Nested blocks are copied recursively, from the innermost first.
        /// </summary>
        public static InstanceDefinitionGeometry AddRhinoInstanceDefinition(this File3dm file3dm, InstanceDefinition instanceDefinition)
        {
            var geometries = new List<GeometryBase>();
            var attributes = new List<ObjectAttributes>();
            var rObjects = instanceDefinition.GetObjects();

            var existingDefinition = file3dm.AllInstanceDefinitions.FindName(instanceDefinition.Name);
            if (existingDefinition != null)
                return existingDefinition;

            var contentGuids = new List<System.Guid>();
            foreach (var rObject in rObjects)
            {
                if (rObject is InstanceObject iObject)
                {
                    var instanceDefinition_Sub = AddRhinoInstanceDefinition(file3dm, iObject.InstanceDefinition);
                    var att = file3dm.CopyAttributesFromRhinoObject(iObject);
                    // A nested instance is added to the file only to get its geometry and
                    // attributes in the file's form. It is deleted again after the definition is
                    // built.
                    var guid = file3dm.Objects.AddInstanceObject(instanceDefinition_Sub.Index, iObject.InstanceXform, att);
                    var addedObject = file3dm.Objects.FindId(guid);
                    geometries.Add(addedObject.Geometry);
                    attributes.Add(addedObject.Attributes);
                    contentGuids.Add(guid);
                }
                else
                {
                    geometries.Add(rObject.Geometry);
                    var att = file3dm.CopyAttributesFromRhinoObject(rObject);
                    attributes.Add(att);
                }
            }

            int defIndex = file3dm.AllInstanceDefinitions.Add(instanceDefinition.Name,
                instanceDefinition.Description, Plane.WorldXY.Origin, geometries, attributes);

            // Runs before the defIndex check, so the temporary nested instances are removed even
            // when Add fails.
            file3dm.Objects.Delete(contentGuids);
            if (defIndex == -1)
                return null;
            return file3dm.AllInstanceDefinitions.FindName(instanceDefinition.Name);
        }

        /// <summary>
        /// Duplicates the attributes and recreates the object's layer path in the file. Mode is set
        /// to Normal so hidden or locked objects do not stay that way, unless setToNormalMode is
        /// false.
        /// </summary>
        public static ObjectAttributes CopyAttributesFromRhinoObject(this File3dm file3Dm, RhinoObject rObject, bool setToNormalMode = true)
        {
            var attributes = rObject.Attributes.Duplicate();

            if(setToNormalMode)
                attributes.Mode = ObjectMode.Normal;

            var layer = rObject.Document.Layers[rObject.Attributes.LayerIndex];
            var file3dmLayer = file3Dm.AddLayerByFullPath(layer.FullPath, layer.Color, layer.IsVisible, layer.IsLocked);
            if (file3dmLayer == null)
                throw new System.Exception("Could not add layer to file3dm: " + layer.FullPath);
            attributes.LayerIndex = file3dmLayer.Index;
            return attributes;
        }

        public static ObjectAttributes CopyAttributesFromFile3dmRhinoObject(this File3dm file, RhinoDoc doc, File3dmObject rObject, bool setToNormalMode = true)
        {
            var attributes = rObject.Attributes.Duplicate();

            if (setToNormalMode)
                attributes.Mode = ObjectMode.Normal;

            var layer = file.AllLayers.FindIndex(rObject.Attributes.LayerIndex);

            // The file layer is added to the document as is. On a return of -1 the existing
            // document layer with the same full path is used after the warning.
            int layerIndex = doc.Layers.Add(layer);

            if (layerIndex == -1)
            {
                RhinoApp.WriteLine("The layer called " + layer.FullPath + " already exists in the document. " + layer.FullPath + " might be different from the homonimous layer of the file the block is imported from");
                layerIndex = doc.Layers.FindByFullPath(layer.FullPath, -1);
            }
            attributes.LayerIndex = layerIndex;
            return attributes;
        }

        /// <summary>
        /// Used to add a layer to a <see cref="File3dm"/>.
        /// This function also ensures that a layer with the same parent and name will not be added.
        /// </summary>
        /// <param name="file3dm">Extended <see cref="File3dm"/>.</param>
        /// <param name="name">The name of the layer.</param>
        /// <param name="color">The <see cref="Color"/> for the layer.</param>
        /// <param name="isVisible">Bool value to determine whether layer is visible or hidden. (visible by default)</param>
        /// <param name="isLocked">Bool value to determine whether layer is locked or not. (unlocked by default)</param>
        /// <param name="parentLayerIndex">The <see cref="Layer"/> index of the parent for the layer. (-1 by default)</param>
        /// <returns>
        /// A <see cref="Layer"/> within a <see cref="File3dm"/>.
        /// </returns>
        public static Layer AddLayer(this File3dm file3Dm, string name, Color color = default(Color), bool isVisible = true, bool isLocked = false, int parentLayerIndex = -1)
        {
            if (!Layer.IsValidName(name))
                return null;

            foreach (var layer in file3Dm.AllLayers)
            {
                if (layer.IsDeleted)
                    continue;

                if (layer.Name == name)
                {
                    var id = layer.ParentLayerId;
                    var parent = file3Dm.AllLayers.FindId(id);
                    int index = id != System.Guid.Empty ? parent.Index : -1;
                    if (index == parentLayerIndex)
                        return layer;
                }
            }

            var newLayer = new Layer();

            newLayer.Color = color;
            newLayer.Name = name;
            newLayer.IsLocked = isLocked;
            newLayer.IsVisible = isVisible;

            if (parentLayerIndex >= 0)
            {
                var parent = file3Dm.AllLayers.FindIndex(parentLayerIndex);
                newLayer.ParentLayerId = parent.Id;
            }

            // The file table stores a copy of the layer. The stored layer is looked up again and
            // its properties are set on that copy.
            file3Dm.AllLayers.Add(newLayer);

            var foundLayer = file3Dm.AllLayers?.Select(x => x).Where(x => x.Name == newLayer.Name && x.ParentLayerId == newLayer.ParentLayerId)?.FirstOrDefault();

            if (foundLayer == null)
                return null;

            foundLayer.Color = color;
            foundLayer.Name = name;
            foundLayer.IsLocked = isLocked;
            foundLayer.IsVisible = isVisible;

            if (parentLayerIndex >= 0)
            {
                var parent = file3Dm.AllLayers.FindIndex(parentLayerIndex);
                foundLayer.ParentLayerId = parent.Id;
            }

            return foundLayer;
        }
        /// <summary>
        /// Used to add a layer to a <see cref="File3dm"/>.
        /// This function allows for layers to be added by defining their full path.
        /// This function also ensures that a layer with the same parent and name will not be added.
        /// </summary>
        /// <param name="file3dm">Extended <see cref="File3dm"/>.</param>
        /// <param name="name">The name of the layer.</param>
        /// <param name="color">The <see cref="Color"/> for the layer.</param>
        /// <param name="isVisible">Bool value to determine whether layer is visible or hidden. (visible by default)</param>
        /// <param name="isLocked">Bool value to determine whether layer is locked or not. (unlocked by default)</param>
        /// <returns>
        /// A <see cref="Layer"/> within a <see cref="File3dm"/>.
        /// </returns>
        public static Layer AddLayerByFullPath(this File3dm file3Dm, string name, Color color = default(Color), bool isVisible = true, bool isLocked = false)
        {
            if (!Layer.IsValidName(name))
                return null;

            Layer layer = null;

            string[] seperator = { "::" };
            if (name.Contains(seperator[0]))
            {
                var strings = name.Split(seperator, System.StringSplitOptions.None);
                int parentIndex = -1;
                foreach (var s in strings)
                {
                    layer = file3Dm.AddLayer(s, color, isVisible, isLocked, parentIndex);
                    parentIndex = layer.Index;
                }
            }
            else
            {
                layer = file3Dm.AddLayer(name, color, isVisible, isLocked);
            }

            return layer;
        }
    }
}
