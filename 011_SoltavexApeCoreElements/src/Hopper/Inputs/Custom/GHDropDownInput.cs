/*
 * A serializable value-list input that mirrors a dropdown on its owning component, which
 * implements IDropDownComponent. The component supplies the name, category, option list and
 * current index. GetControlBinder refreshes the options and name, then builds a dropdown binder.
 * That binder calls the private SelectItem by reflection, so a UI choice goes back to the
 * component and SelectedIndex is re-read from it. Only SelectedIndex is added to the serialized
 * state; the options are fetched again from the component.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using static Grasshopper.Kernel.Special.GH_ValueList;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom
{
    [Serializable]
    public class GHDropDownInput : GHInputBase, ISerializable
    {
        #region "Properties"
        public IDropDownComponent DropDownComponent => GrasshopperComponent as IDropDownComponent;
        /// <summary>
        /// This is null whenever Value isn't a List&lt;object&gt;, for example before
        /// GetInitialValue has run.
        /// </summary>
        public List<object> OptionsList => Value as List<object>;
        public int SelectedIndex { get; set; }
        #endregion

        #region "Constructors and Init"
        /// <summary>
        /// Name and group come from the component at construction and again in Initialize, so both
        /// follow the component's current values.
        /// </summary>
        public GHDropDownInput(IDropDownComponent dropdownComponent) : base(dropdownComponent as GH_Component)
        {
            Name = GetName();
            Group = DropDownComponent.GetControlCategory();
        }

        public GHDropDownInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The entries are scanned instead of calling GetInt32 directly, so data saved without
            // SelectedIndex loads and leaves it at 0.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Name == nameof(SelectedIndex))
                {
                    SelectedIndex = info.GetInt32(nameof(SelectedIndex));
                }
            }
        }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);

            Name = GetName();
            Group = DropDownComponent.GetControlCategory();
        }
        #endregion

        #region "Method"
        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            // The options are taken from the component first. The index is read only when those
            // options form a List<object>; otherwise the previous SelectedIndex is kept.
            Value = DropDownComponent.GetDropdownValues();

            if (OptionsList != null)
                SelectedIndex = DropDownComponent.GetCurrentIndex();
        }

        protected override string GetControlName(GH_ActiveObject gH_ActiveObject)
        {
            // A blank or whitespace name falls back to "Dropdown List".
            var controlName = Name;
            if (!string.IsNullOrWhiteSpace(controlName))
                return controlName;
            else
                return "Dropdown List";
        }

        /// <summary>
        /// The binder calls this by reflection when the user picks an option. The index is read
        /// back from the component afterwards, so SelectedIndex matches what the component actually
        /// holds.
        /// </summary>
        private void SelectItem(int index)
        {
            DropDownComponent.SelectItem(index);
            SelectedIndex = DropDownComponent.GetCurrentIndex();
        }

        private string GetName()
        {
            return DropDownComponent.GetControlName();
        }

        private int SelectedItemIndex()
        {
            return DropDownComponent.GetCurrentIndex();
        }

        /// <summary>
        /// This only passes the value to the base class.
        /// </summary>
        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
        }
        #endregion

        #region "Overrides"
        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // Options and name are fetched again each time a binder is built, so the control shows
            // the component's current list.
            Value = DropDownComponent.GetDropdownValues();
            Name = DropDownComponent.GetControlName();

            var methodName = nameof(SelectItem);
            // The method is found by name among non-public instance methods. nameof keeps the
            // lookup in step if SelectItem is renamed.
            var method = typeof(GHDropDownInput).GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);

            // The starting selection comes from the component, not from the stored SelectedIndex.
            // Each option is shown as its ToString text, in list order.
            return new DropDownListBinder(
                    Name,
                    Group,
                    SelectedItemIndex(),
                    displayOrder,
                    ApeCommon.Adapters.ControlType.DropDown,
                    this,
                    IsParent,
                    null,
                    method,
                    OptionsList.Select(x => x.ToString()).ToList(),
                    owner
                );
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.ValueList;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // The dropdown supplies no goo; its effect goes only through the component's
            // selection.
            return null;
        }

        public override CommandLineResult SetFromRhinoCommandLine(Rhino.RhinoDoc doc, Transform transform)
        {
            // The command line makes no change to the selection.
            return CommandLineResult.Default;
        }
        #endregion

        #region "Serialization"
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key must match the name the deserializing constructor looks for.
            info.AddValue(nameof(SelectedIndex), SelectedIndex);
        }
        #endregion
    }
}
