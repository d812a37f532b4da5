/*
 * Non-generic view of a control binder, so adapters can hold binders of any value type in one list
 * and call UpdateValue and CopyValue on them.
 */
using ApeCommon.Adapters;
using System.Reflection;

namespace ApeCommon.Adapters
{
    public interface IControlBinder
    {
        IUIAdapter Owner { get; }

        string Name { get; set; }
        string ControlGroup { get; set; }
        int DisplayOrder { get; }
        ControlType ControlType { get; }
        object ConcerningObject { get; }
        PropertyInfo PropertyInfo { get; }
        bool NeedsUpdate { get; set; }
        bool Expanded { get; set; }
        bool ShowControl { get; set; }
        bool IsParent { get; set; }
        bool ReadOnly { get; set; }

        void UpdateValue();
        void CopyValue(IControlBinder binder);
    }
}
