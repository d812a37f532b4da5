/*
 * Lets a Grasshopper plane parameter be set from a UI picker or from an interactive plane prompt
 * in Rhino. Planes are structs, so GetTransformObject transforms a copy, and the simple-geometry
 * base class can rebuild transformed values from its snapshot without altering it. The
 * command-line path stores a new transformed plane only when the picked one differs from the
 * current first value.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHPlaneParamInput : GHSimpleGeometryInput<Plane>
    {
        /// <summary>
        /// Null when Value is not a list of plane lists, because the cast uses as.
        /// </summary>
        public List<List<Plane>> PlaneValue => Value as List<List<Plane>>;
        public Param_Plane Param_Plane => GrasshopperComponent as Param_Plane;

        public GHPlaneParamInput(Param_Plane param_Plane) : base(param_Plane)
        {
        }

        protected GHPlaneParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            return new ApeCommon.Adapters.PlanePickerBinder(
                name: this.Name,
                controlGroup: this.Group,
                value: this.valueForBinder,
                pickMultiple: this.ParamAccess == GH_ParamAccess.list,
                displayOrder: displayOrder,
                isGlobal: this.GlobalParameter,
                concerningObject: this,
                isParent: this.IsParent,
                pInfo: typeof(GHInputBase).GetProperty(nameof(this.Value)), // Can't use this.getPropertyInfo as 'set' is not accessible
                owner: owner
                );
        }

        protected override Plane GetTransformObject(Plane obj, Transform xForm)
        {
            // Plane is a struct, so clone is a copy and the caller's plane is left untouched.
            var clone = obj;
            clone.Transform(xForm);
            return clone;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // With item access and an empty list, the prompt runs with no current plane.
            if (this.ParamAccess == GH_ParamAccess.item || this.ParamValue.Count == 1)
            {
                // The out parameter sets the value.
                Plane value;
                
                // Cancel yields Cancelled; any other non-success result leaves the current value as it is.
                var getResult = RhinoGet.GetPlane(out value);
                if (getResult == Result.Cancel)
                {
                    return CommandLineResult.Cancelled;
                }
                if (getResult != Result.Success)
                {
                    return CommandLineResult.Default;
                }

                // The picked plane is compared against the stored plane before the transform is
                // applied, and an equal plane returns Default; with an empty list the comparison
                // is skipped, so ParamValue[0] is never read.
                if (this.ParamValue.Count == 0 || value != this.ParamValue[0])
                {
                    value.Transform(transform);
                    // The whole list is replaced by one element, so any earlier value is dropped.
                    this.ParamValue = new List<Plane>() { value };
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.Plane;

        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_Plane(pv));
    }
}
