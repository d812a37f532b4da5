/*
 * Binds a DrillSet value with a caller-chosen control type; its UpdateValue only clears
 * NeedsUpdate, so nothing is written back to the set.
 */
using ApeCommon.Elements.Features;
using DrillRow = ApeCommon.Elements.Features.DrillRow;
using System.Reflection;

namespace ApeCommon.Adapters
{
    public class DrillRowBinder : ControlBinder<DrillRow.DrillSet>
    {
        public DrillRowBinder(string name, string controlGroup, DrillRow.DrillSet value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
        }

        public override void UpdateValue()
        {
            if (NeedsUpdate)
            {
                NeedsUpdate = false;
            }
        }
    }
}
