/*
 * Binds a list of picked meshes, passing every constructor argument, including isGlobal, straight
 * to GeometryPickerBinder, which carries all of the behaviour.
 */
using System.Collections.Generic;
using System.Reflection;
using Rhino.Geometry;

namespace ApeCommon.Adapters
{
    public class MeshPickerBinder : GeometryPickerBinder<Mesh>
    {
        public MeshPickerBinder(string name, string controlGroup, List<Mesh> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, isGlobal, concerningObject, isParent, pInfo, owner)
        {
            
        }
    }
}
