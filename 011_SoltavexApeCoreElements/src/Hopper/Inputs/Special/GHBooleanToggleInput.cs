/*
 * Connects a Grasshopper boolean toggle to the input base. It reads the toggle's state as the
 * starting value and writes new booleans back, expiring the solution so the document recomputes.
 * It also exposes the value to a UI binder, a Rhino command-line prompt and a one-item GH_Boolean
 * list.
 */
using Soltavex.Ape.Core.Elements.UIAdapters;
using ApeCommon.Adapters;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Special
{
    [Serializable]
    public class GHBooleanToggleInput : GHInputBase, ISerializable
    {
        /// <summary>
        /// This is null when the wrapped object is not a boolean toggle or no component is loaded.
        /// </summary>
        public GH_BooleanToggle GH_BooleanToggle
        {
            get
            {
                return GrasshopperComponent as GH_BooleanToggle;
            }
        }

        public bool BooleanValue
        {
            get
            {
                // The unboxing cast throws when Value does not hold a bool, including when it is
                // null.
                return (bool)Value;
            }
            set
            {
                Value = value;
            }
        }

        public GHBooleanToggleInput(GH_BooleanToggle gH_BooleanToggle) : base(gH_BooleanToggle)
        {
            // InputType is set only after the base constructor has already run Initialize and
            // GetInitialValue.
            this.InputType = GHInputDataType.BooleanToggle;
        }

        protected GHBooleanToggleInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);
            // The base call must come first because GH_BooleanToggle reads the component it
            // stores.
            ParamAccess = GH_BooleanToggle.Access;
        }

        protected override string GetControlName(GH_ActiveObject gH_ActiveObject)
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }
            else
            {
                // Unlike the base, the fallback is the toggle's NickName, which is the label shown
                // on the canvas.
                return gH_ActiveObject.NickName;
            }
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
            try
            {
                // The cast throws for anything but a boxed bool. ExpireSolution(true) then asks
                // Grasshopper to recompute the document with the new state.
                GH_BooleanToggle.Value = (bool)val;
                GrasshopperComponent.ExpireSolution(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            // Writing the field directly takes the toggle's current state without expiring the
            // solution during construction.
            this.value = GH_BooleanToggle.Value;
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The binder receives the base Value property, so UI edits go through its setter and
            // therefore through AssignValue.
            var prop = typeof(GHInputBase).GetProperty("Value");
            return new BooleanToggleBinder(Name, Group, BooleanValue, displayOrder, this, IsParent, prop, owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            var cur = BooleanValue;
            // The current value is the default answer. For example, if the current value is False
            // and the user picks True, the setter pushes True to the toggle and the method returns
            // NewValue. Keeping False returns Default.
            var res = RhinoGet.GetBool("Enter " + Name + " value", true, "False", "True", ref cur);
            if (res == Result.Cancel) { return CommandLineResult.Cancelled; }

            if (cur != BooleanValue)
            {
                BooleanValue = cur;
                return CommandLineResult.NewValue;
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Boolean;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // A toggle always yields exactly one boolean item.
            return new GH_Boolean[] { new GH_Boolean(BooleanValue) };
        }
    }
}
