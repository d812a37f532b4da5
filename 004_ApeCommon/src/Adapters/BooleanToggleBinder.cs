using System;
using System.Reflection;

namespace ApeCommon.Adapters
{
    /// <summary>
    /// Control Binder for Boolean type parameters. Value can be represented by a checkbox
    /// </summary>
    public class BooleanToggleBinder : ControlBinder<bool>
    {
        /// <summary>
        /// Control Binder for Boolean type parameters. Value can be represented by a checkbox
        /// </summary>
        /// <param name="name">The display name of the parameter</param>
        /// <param name="controlGroup">The grouping which will display this parameter within a list--(Positional/OptionalF/ect.)</param>
        /// <param name="value">The value which you want to control</param>
        /// <param name="displayOrder">Order which this parameter should appear in within the controlGroup</param>
        /// <param name="concerningObject">The object which owns the parameter which you want to control. This allows for the attribute to be updated automatically upon UI changes.</param>
        /// <param name="pInfo">The PropertyInfo associated with the parameter you wish to control</param>
        /// <param name="owner">The Adapter which owns this parameter.</param>
        public BooleanToggleBinder(string name, string controlGroup, bool value, int displayOrder, object concerningObject, bool isParent, PropertyInfo pInfo,  IUIAdapter owner) : base(name, controlGroup, value, displayOrder, ControlType.CheckBox, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
