using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class InstanceDefinitionTableExtension
    {
        /// <summary>
        /// This method is used to add a new block instance to the <see cref="InstanceDefinitionTable"/> and returns the block index.
        /// </summary>
        /// <param name="blockTable">This is the <see cref="InstanceDefinitionTable"/> being used to store the geometry.</param>
        /// <param name="geometries">This is the list of geometries.</param>
        /// <param name="attributes">This is the list of attributes.</param>
        /// <param name="blockName">This is the name of the block instance to be added.</param>
        /// <param name="basePoint">This is the basePoint of the block insatnce to be added.</param>
        public static int AddInstanceDefinition(this InstanceDefinitionTable blockTable, List<GeometryBase> geometries, List<ObjectAttributes> attributes, string blockName, Point3d basePoint)
        {
            return blockTable.Add(blockName, string.Empty, basePoint, geometries, attributes);
        }
        /// <summary>
        /// This method is used to add the new instance definition added to blockTable to the Rhinodocument and returns the <see cref="InstanceObject"/>.
        /// </summary>
        /// <param name="table">This is the <see cref="ObjectTable"/>.</param>
        /// <param name="instanceDefinitionIndex">This is the index of the instance definition.</param>
        /// <param name="attributes">This is the atteibutes.</param>
        /// <param name="transform">This is the transform.</param>
        public static InstanceObject AddBlockToDocument(this ObjectTable table, int instanceDefinitionIndex, ObjectAttributes attributes, Transform transform)
        {
            var guid = table.AddInstanceObject(instanceDefinitionIndex, transform, attributes);
            if (guid != Guid.Empty)
            {
                return table.Find(guid) as InstanceObject;
            }
            return null;
        }
    }
}
