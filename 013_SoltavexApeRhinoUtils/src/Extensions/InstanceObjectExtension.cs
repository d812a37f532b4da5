using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class InstanceObjectExtension
    {
        /// <summary>
        /// Method used to get the geometries and attributes of all the objects in an <see cref="InstanceObject"/>.
        /// </summary>
        /// <param name="instanceObject">The extended <see cref="InstanceObject"/>.</param>
        /// <param name="geometries">A list of all the geometries found in the <see cref="InstanceObject"/>.</param>
        /// <param name="attributes">A list of all the attributes found in the <see cref="InstanceObject"/>.</param>
        public static void GetInternalBlockGeometries(this InstanceObject instanceObject, out List<GeometryBase> geometries, out List<ObjectAttributes> attributes)
        {
            geometries = new List<GeometryBase>();
            attributes = new List<ObjectAttributes>();

            foreach (RhinoObject rhinoObject in instanceObject.InstanceDefinition.GetObjects())
            {
                if (rhinoObject is InstanceObject rhinoInstanceObject)
                {
                    rhinoInstanceObject.GetInternalBlockGeometries(out var subGeometries, out var subAttributes);
                    foreach (var subGeometry in subGeometries)
                        subGeometry.Transform(instanceObject.InstanceXform);
                    geometries.AddRange(subGeometries);
                    attributes.AddRange(subAttributes);
                }
                else
                {
                    var geometry = rhinoObject.Geometry.Duplicate();
                    geometry.Transform(instanceObject.InstanceXform);

                    geometries.Add(geometry);
                    attributes.Add(rhinoObject.Attributes.Duplicate());
                }
            }
        }
    }
}
