/*
 * Binds a picker control to a list of Rhino block instances, forwarding every constructor argument
 * to PickerBinder and adding no behaviour of its own.
 */
using ApeCommon.Adapters;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class BlockInstancePickerBinder : PickerBinder<InstanceObject>
    {
        public BlockInstancePickerBinder(string name, string controlGroup, List<InstanceObject> value, bool pickMultiple, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
