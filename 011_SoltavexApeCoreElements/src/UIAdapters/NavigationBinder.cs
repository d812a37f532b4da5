/*
 * Binds previous and next buttons to an integer index into a list of item labels. It steps through
 * the list with or without wrap-around and writes the index back by invoking a method through
 * reflection.
 */
using ApeCommon.Adapters;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class NavigationBinder : ControlBinder<int>
    {
        public bool Cyclic { get; private set; }
        internal MethodInfo MethodInfo { get; private set; }
        public List<string> ValueItems { get; private set; }
        public NavigationBinder(string name, string controlGroup, int value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, MethodInfo methodInfo, bool cyclic, List<string> valueItems, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
        {
            Cyclic = cyclic;
            ValueItems = valueItems;
            MethodInfo = methodInfo;
        }
        public void NextItem()
        {
            // With wrap-around the index cycles, e.g. with three items, 2 becomes 0; without it,
            // the index stops at the last item.
            if (Cyclic)
                Value = (Value + 1) % ValueItems.Count;
            else
            {
                Value = Value + 1 < ValueItems.Count ? Value + 1 : ValueItems.Count - 1;
            }
        }
        public void PreviousItem()
        {
            // Adding the count before subtracting keeps the remainder non-negative, e.g. with
            // three items, 0 becomes (3 + 0 - 1) % 3 = 2. Without wrap-around the index stops at
            // 0.
            if (Cyclic)
                Value = (ValueItems.Count + Value - 1) % ValueItems.Count;
            else
            {
                Value = Value - 1 > -1 ? Value - 1 : 0;
            }
        }
        public string GetCurrentItem()
        {
            return ValueItems[Value];
        }
        public override void UpdateValue()
        {
            // The method is invoked only for a pending change, and then the flag is cleared.
            if (NeedsUpdate)
            {
                MethodInfo.Invoke(ConcerningObject, new object[] { this.Value });
                NeedsUpdate = false;
            }
        }
    }
}
