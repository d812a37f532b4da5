/*
 * Connects a Grasshopper colour swatch to the input base, keeping its value as a list of colours.
 * The swatch colour is read into a one-item list at construction. AssignValue writes a single
 * Color, or a list's first colour, to SwatchColour and expires the solution. The UI uses the
 * colour picker binder. The command line edits R, G and B when exactly one colour is held, and goo
 * output gives one GH_Colour per list entry.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Soltavex.Ape.Core.Elements.UIAdapters;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Special
{
    [Serializable]
    public class GHColorSwatchInput : GHInputBase, ISerializable
    {
        public GH_ColourSwatch GH_ColourSwatch
        {
            get
            {
                // This is null when the wrapped object is not a colour swatch or no component is
                // loaded.
                return GrasshopperComponent as GH_ColourSwatch;
            }
        }

        public List<Color> ColorValue
        {
            get
            {
                // The direct cast expects Value to hold a List<Color>, as set by GetInitialValue
                // and the command-line path.
                return (List<Color>)Value;
            }
            set
            {
                Value = value;
            }
        }

        public GHColorSwatchInput(GH_ColourSwatch gH_ColourSwatch) : base(gH_ColourSwatch)
        {
            this.InputType = GHInputDataType.Parameter;
        }

        protected GHColorSwatchInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);
            ParamAccess = GH_ColourSwatch.Access;
        }

        /// <summary>
        /// A single Color, or the first entry of a non-empty list, replaces SwatchColour. An empty
        /// list or another type leaves the swatch unchanged, but ExpireSolution(true) still runs.
        /// </summary>
        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
            try
            {
                if (val is System.Drawing.Color)
                {
                    var color = (Color)val;
                    GH_ColourSwatch.SwatchColour = color;
                }
                else if (val is List<System.Drawing.Color> colorList)
                {
                    if (colorList.Count > 0)
                    {
                        GH_ColourSwatch.SwatchColour = colorList[0];
                    }
                }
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
            // The field is written directly so construction does not trigger AssignValue or a
            // recompute.
            this.value = new List<Color>() { GH_ColourSwatch.SwatchColour };

        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            var prop = typeof(GHInputBase).GetProperty("Value");
            // The same binder type as the colour picker is used, bound to the base Value property
            // so UI edits reach AssignValue.
            return new ColorPickerBinder(Name, Group, ColorValue, false, displayOrder, this, IsParent, prop, owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Only a one-colour list is prompted for; otherwise the method returns Default at
            // once.
            if (ColorValue.Count == 1)
            {
                var cur = ColorValue[0];
                int curR = cur.R;
                int curG = cur.G;
                int curB = cur.B;
                var resR = RhinoGet.GetInteger("Enter " + Name + " R value", true, ref curR);
                if (resR == Result.Cancel) { return CommandLineResult.Cancelled; }
                var resG = RhinoGet.GetInteger("Enter " + Name + " G value", true, ref curG);
                if (resG == Result.Cancel) { return CommandLineResult.Cancelled; }
                var resB = RhinoGet.GetInteger("Enter " + Name + " B value", true, ref curB);
                if (resB == Result.Cancel) { return CommandLineResult.Cancelled; }

                // A change in any channel counts as an edit. If any entered value exceeds 255,
                // nothing is stored and Default is returned. Otherwise, for example from (0,0,0)
                // to (0,128,255), a new one-item list with full alpha is assigned and NewValue is
                // returned.
                if (curR != cur.R || curG != cur.G || curB != cur.B)
                {
                    if (curR <= 255 && curG <= 255 && curB <= 255)
                    {
                        this.ColorValue = new List<System.Drawing.Color>()
                        {
                            System.Drawing.Color.FromArgb(Math.Abs(curR), Math.Abs(curG), Math.Abs(curB))
                        };
                        return CommandLineResult.NewValue;
                    }
                }
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Color;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // One GH_Colour is produced per list entry, read lazily from the current Value.
            return ColorValue.Select(cv => new GH_Colour(cv));
        }
    }
}
