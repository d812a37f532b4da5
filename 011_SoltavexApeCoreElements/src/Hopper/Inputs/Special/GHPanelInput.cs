/*
 * Connects a Grasshopper panel to the input base, holding its text as a list of strings.
 * GetFromValue turns a string or a list into that form: a multiline panel gives one entry per
 * line, and a single-line panel gives one entry holding all the text. AssignValue normalises the
 * incoming value, stores the list and writes it back to the panel as text. The binder edits it as
 * one joined string, and goo output gives one GH_String per entry.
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
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Special
{
    [Serializable]
    public class GHPanelInput : GHInputBase
    {
        public GH_Panel GH_Panel
        {
            get
            {
                // This is null when the wrapped object is not a panel or no component is loaded.
                return GrasshopperComponent as GH_Panel;
            }
        }

        public bool Multiline
        {
            get
            {
                // This reads the live panel setting each time, so it needs a loaded component.
                return GH_Panel.Properties.Multiline;
            }
        }

        public List<string> StringValues
        {
            get
            {
                // The as-cast returns null instead of throwing when Value is not a List<string>.
                return Value as List<string>;
            }
            set
            {
                Value = value;
            }
        }
        
        public GHPanelInput(GH_Panel gh_Panel) : base(gh_Panel)
        {
            
        }

        public GHPanelInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// The base Value setter has already stored the raw argument, and this overwrites it with
        /// the normalised list, so Value reads back as a list. For example, on a multiline panel
        /// "a\nb" is stored as ["a","b"], and the panel text becomes "a", a newline and "b".
        /// </summary>
        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
            var valList = GetFromValue(val);
            this.value = valList;

            if (Multiline)
            {
                GH_Panel.SetUserText(string.Join(Environment.NewLine, valList));
            }
            else 
            {
                // In single-line mode GetFromValue returns exactly one element, so index 0 holds
                // the whole text.
                GH_Panel.SetUserText(valList[0]);
            }
        }

        /// <summary>
        /// The result depends on Multiline. A string splits into lines, and a list is joined into a
        /// single string. Any other type, including null, throws ArgumentException.
        /// </summary>
        private List<string> GetFromValue(object val) 
        {
            var valList = new List<string>();
            if (val is string strVal) 
            {
                if (Multiline)
                {
                    // CRLF is listed before the single characters, so a Windows line break
                    // produces one split and not an extra empty entry. Blank lines are kept:
                    // "x\r\n\r\ny" gives ["x","","y"].
                    valList = strVal.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).ToList();
                }
                else 
                {
                    valList.Add(strVal);
                }
            }
            else if (val is List<string> stringListVal)
            {
                if (Multiline)
                {
                    // The caller's list is kept as the same instance, not copied.
                    valList = stringListVal;
                }
                else
                {
                    // A list sent to a single-line panel becomes one entry with its items joined
                    // by newlines.
                    valList.Add(string.Join(Environment.NewLine, stringListVal));
                }
            }
            else 
            {
                throw new ArgumentException("Invalid input type for Grasshopper Panel", nameof(val));
            }
            return valList;
        }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);
            // The base call stores the component before GH_Panel reads it.
            ParamAccess = GH_Panel.Access;
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            // The panel's current text goes through the same normalisation, so the starting value
            // is already a list.
            this.value = GetFromValue(GH_Panel.UserText);

        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The binder needs one string. A list is joined by newlines, and any other state
            // leaves it empty.
            var defaultValue = "";
            if (value is string strVal)
            {
                defaultValue = strVal;
            }
            else if (value is List<string> stringListVal)
            {
                defaultValue = string.Join(Environment.NewLine, stringListVal);
            }

            var prop = typeof(GHInputBase).GetProperty("Value");
            return new TextboxBinder(Name, Group, defaultValue, displayOrder, this, IsParent, prop, owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // A prompt is shown for an item-access single-line panel, or for any panel holding
            // exactly one string. Otherwise Default is returned with no prompt.
            if ((ParamAccess == GH_ParamAccess.item && !Multiline) || StringValues.Count == 1)
            {
                var cur = StringValues[0];
                var res = RhinoGet.GetString("Enter " + Name + " value", true, ref cur);
                if (res == Result.Cancel) { return CommandLineResult.Cancelled; }

                // A changed answer replaces the whole value with a one-item list, which
                // AssignValue then writes to the panel.
                if (cur != StringValues[0])
                {
                    this.StringValues = new List<string>() { cur };
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.String;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Each stored line or entry becomes its own GH_String.
            return StringValues.Select(v => new GH_String(v));
        }
    }
}
