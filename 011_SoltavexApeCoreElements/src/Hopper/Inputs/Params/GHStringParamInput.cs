/*
 * Wraps a Grasshopper string parameter that can be edited through a textbox control or a Rhino
 * command-line prompt. AssignValue turns a single string into a one-element list before handing it
 * to the base class, and the command-line path replaces ParamValue with one string only when the
 * entry has changed.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHStringParamInput : GHGooInputBase<string>
    {
        /// <summary>
        /// Null when the wrapped Grasshopper object is not a Param_String.
        /// </summary>
        public Param_String Param_String => GrasshopperComponent as Param_String;

        public GHStringParamInput(Param_String param_String) : base(param_String)
        {

        }

        public GHStringParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        protected override void AssignValue(object val)
        {
            List<string> list = null;

            // A single string is wrapped; any other value goes through the as cast, so a value
            // that is not a string list reaches the base class as null.
            if (val is string str)
            {
                list = new List<string>() { str };
            }
            else
            {
                list = val as List<string>;
            }

            base.AssignValue(list);
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            string text = "";
            // A raw string value is shown as it is; otherwise each list item is followed by a
            // space, so ["a", "b"] shows as "a b " with a trailing space.
            if (this.value is string valueString)
            {
                text = valueString;
            }
            else
            {
                foreach (var item in this.ParamValue)
                {
                    text += item + " ";
                }
            }

            return new ApeCommon.Adapters.TextboxBinder(
                name: this.Name,
                controlGroup: this.Group,
                value: text,
                displayOrder: displayOrder,
                concerningObject: this,
                isParent: this.IsParent,
                pInfo: typeof(GHInputBase).GetProperty(nameof(this.Value)), // Can't use this.getPropertyInfo as 'set' is not accessible
                owner: owner
                );
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Rhino.Geometry.Transform transform)
        {
            if (this.ParamAccess == GH_ParamAccess.item || this.ParamValue.Count == 1)
            {
                // ParamValue[0] requires at least one entry; with item access and an empty list,
                // the prompt starts from an empty string.
                string value = this.ParamValue.Count > 0 ? this.ParamValue[0] : "";
                // Only Cancel ends the method early; any other result goes on to the comparison,
                // using the value that GetString may have edited through ref.
                if (RhinoGet.GetString("Enter " + this.Name + " value", true, ref value) == Result.Cancel)
                {
                    return CommandLineResult.Cancelled;
                }

                // An unchanged entry, such as "abc" kept as "abc", returns Default, so no new
                // value is reported.
                if (this.ParamValue.Count == 0 || value != this.ParamValue[0])
                {
                    this.ParamValue = new List<string>() { value };
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.String;

        /// <summary>
        /// Yields one GH_String for each stored string, in ParamValue order.
        /// </summary>
        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_String(pv));
    }
}
