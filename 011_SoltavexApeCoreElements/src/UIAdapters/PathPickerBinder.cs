/*
 * Binds a picker control to a list of path strings, forwarding the picker arguments to
 * PickerBinder and storing an IsDirectory flag that this class does not read itself.
 */
using ApeCommon.Adapters;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class PathPickerBinder : PickerBinder<string>
    {
        public bool IsDirectory { get; set; }
        public PathPickerBinder(string name, string controlGroup, List<string> value, bool pickMultiple, bool isDirectory, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, concerningObject, isParent, pInfo, owner)
        {
            IsDirectory = isDirectory;
        }
    }
}
