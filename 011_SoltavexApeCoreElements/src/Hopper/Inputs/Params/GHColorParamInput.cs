/*
 * Lets a colour input be set through a colour picker or by typing red, green and blue values on
 * the Rhino command line. The command-line path prompts for each channel in turn, starting from
 * the current colour. It stores a new opaque colour only if something changed and every channel is
 * in range. GetGooCollection wraps stored colours as GH_Colour.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHColorParamInput : GHGooInputBase<Color>
    {
        /// <summary>
        /// Null when Value is not a list of Color lists.
        /// </summary>
        public List<List<Color>> ColorValue => Value as List<List<Color>>;
        public Param_Colour Param_Colour => GrasshopperComponent as Param_Colour;


        /// <summary>
        /// Constructor for GHColorParamInput, creates a new instance of the class with the specified Param_Colour object.
        /// </summary>
        /// <param name="param_Colour">The Param_Colour object to be used in the constructor.</param>
        public GHColorParamInput(Param_Colour param_Colour) : base(param_Colour) { }

        /// <summary>
        /// Deserialising constructor for GHColorParamInput
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public GHColorParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // Unlike the geometry inputs, the picker receives ParamValue directly and no
            // GlobalParameter argument.
            return new ColorPickerBinder(Name, Group, ParamValue, ParamAccess == GH_ParamAccess.list, displayOrder, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                // With no stored colour the prompts start at 0, 0, 0 from default(Color), and the
                // empty check below makes any in-range entry count as new.
                var current = ParamValue.Count > 0 ? ParamValue[0] : default;
                int r = current.R;
                int g = current.G;
                int b = current.B;

                // Only Cancel aborts; since nothing is accepted, pressing Enter keeps the number
                // shown.
                if (RhinoGet.GetInteger("Enter " + Name + " R value", true, ref r) == Result.Cancel)
                    return CommandLineResult.Cancelled;

                if (RhinoGet.GetInteger("Enter " + Name + " G value", true, ref g) == Result.Cancel)
                    return CommandLineResult.Cancelled;

                if (RhinoGet.GetInteger("Enter " + Name + " B value", true, ref b) == Result.Cancel)
                    return CommandLineResult.Cancelled;

                // A value is stored when the list was empty or any channel changed, and each
                // channel's absolute value is at most 255; e.g. 300 leaves the colour unchanged
                // and returns Default.
                if ((ParamValue.Count == 0 || r != current.R || g != current.G || b != current.B) && (Math.Abs(r) <= 255 && Math.Abs(g) <= 255 && Math.Abs(b) <= 255))
                {
                    // The sign is dropped, so entering -40 for red gives red 40; the
                    // three-argument FromArgb makes the colour fully opaque.
                    ParamValue = new List<Color> { Color.FromArgb(Math.Abs(r), Math.Abs(g), Math.Abs(b)) };
                    return CommandLineResult.NewValue;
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
            // Each stored colour is wrapped lazily as GH_Colour.
            return ParamValue.Select(pv => new GH_Colour(pv));
        }
    }
}
