/*
 * Binds a drop-down to an integer index into a list of item labels, and writes the chosen index
 * back by invoking a method on the concerning object through reflection.
 */
using ApeCommon.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class DropDownListBinder : ControlBinder<int>
    {
        internal MethodInfo MethodInfo { get; private set; }
        public List<string> ValueItems { get; private set; }
        public DropDownListBinder(string name, string controlGroup, int value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, MethodInfo methodInfo, List<string> valueItems, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
            ValueItems = valueItems;
            MethodInfo = methodInfo;
            IsParent = isParent;
            // An index past the end resets to the first item, e.g. value 5 with three items
            // becomes 0; the field is written rather than the Value property.
            if(value >= valueItems.Count)
                this.value = 0;
        }

        public void SelectItem(int index)
        {
            Value = index;
        }
        public string GetCurrentItem()
        {
            return ValueItems[Value];
        }
        public override void UpdateValue()
        {
            // The method is invoked only for a pending change, and the flag is cleared so a
            // repeated call does nothing.
            if (NeedsUpdate)
            {
                MethodInfo.Invoke(ConcerningObject, new object[] { this.Value });
                NeedsUpdate = false;
            }
        }
    }
}
