/*
 * Base for hole binders whose type argument must be a Hole. It supplies the updatedProperties list
 * that subclass setters fill, and a default UpdateValue that only clears NeedsUpdate without
 * touching the hole, so subclasses override it to apply staged edits.
 */
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using System.Collections.Generic;
using System.Reflection;

namespace ApeCommon.Adapters
{
    public abstract class HoleBinder<T> : ControlBinder<T> where T : Hole
    {
        protected List<string> updatedProperties = new List<string>();
        protected HoleBinder(string name, string controlGroup, T value, int displayOrder, ControlType controlType, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, displayOrder, controlType, concerningObject, isParent, pInfo, owner)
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
