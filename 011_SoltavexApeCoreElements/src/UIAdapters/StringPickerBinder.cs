/*
 * Binds a picker control to a list of strings, forwarding every constructor argument to
 * PickerBinder and adding no behaviour of its own.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class StringPickerBinder : PickerBinder<string>
    {
        public StringPickerBinder(string name, string controlGroup, List<string> value, bool pickMultiple, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
