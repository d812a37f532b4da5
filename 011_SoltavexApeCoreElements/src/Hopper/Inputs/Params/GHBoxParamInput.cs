using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    /// <summary>
    /// Box input; editing is offered only through the panel.
    /// </summary>
    [Serializable]
    public class GHBoxParamInput : GHSimpleGeometryInput<Box>
    {
        public Param_Box Param_Box => GrasshopperComponent as Param_Box;

        /// <summary>
        /// Constructor for GHBoxParam, creates a new instance of the class with the specified Param_Box object.
        /// </summary>
        /// <param name="param_Box">The Param_Box object to be used in the constructor.</param>
        public GHBoxParamInput(Param_Box param_Box) : base(param_Box) { }

        /// <summary>
        /// Deserialising constructor for GHBoxParam
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected GHBoxParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            return new BoxPickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);

        }

        /// <summary>
        /// Box is a struct, so transforming the local copy leaves the argument unchanged.
        /// </summary>
        protected override Box GetTransformObject(Box obj, Transform xForm)
        {
            Box box = obj;
            box.Transform(xForm);
            return box;
        }

        /// <summary>
        /// Boxes cannot be set from the command line; the default result leaves the value
        /// unchanged.
        /// </summary>
        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            //Get user to go into grasshopper and change it.
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Box;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            return ParamValue.Select(pv => new GH_Box(pv));
        }
    }
}
