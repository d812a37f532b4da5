/*
 * Shows a fixed warning text as a non-parent label; UpdateValue is empty, so nothing is written
 * back to the concerning object.
 */
using ApeCommon.Adapters;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class WarningMessageBinder : ControlBinder<string>
    {
        public WarningMessageBinder(string name, string controlGroup, string value, int displayOrder, ControlType controlType, object concerningObject, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, false, pInfo, owner)
        {
        }

        public override void UpdateValue()
        {

        }
    }
}
