/*
 * Binds a picker control to a list of Rhino transforms, forwarding the picker arguments to
 * PickerBinder and adding no behaviour of its own.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class TransformPickerBinder : PickerBinder<Transform>
    {
        public TransformPickerBinder(string name, string controlGroup, List<Transform> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
