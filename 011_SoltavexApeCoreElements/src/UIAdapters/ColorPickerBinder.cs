/*
 * Binds a picker control to a list of System.Drawing colours, forwarding every constructor
 * argument to PickerBinder and adding no behaviour of its own.
 */
using ApeCommon.Adapters;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class ColorPickerBinder : PickerBinder<Color>
    {
        public ColorPickerBinder(string name, string controlGroup, List<Color> value, bool pickMultiple, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
