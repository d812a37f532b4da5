/*
 * Lets a Grasshopper rectangle parameter be set from a UI picker, storing Rectangle3d structs that
 * the simple-geometry base class transforms through GetTransformObject. Rectangles have no
 * command-line entry.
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
    public class GHRectangleParamInput : GHSimpleGeometryInput<Rectangle3d>
    {
        /// <summary>
        /// Null when Value is not a list of rectangle lists, because the cast uses as.
        /// </summary>
        public List<List<Rectangle3d>> RectangleValue => Value as List<List<Rectangle3d>>;
        public Param_Rectangle Param_Rectangle => GrasshopperComponent as Param_Rectangle;

        public GHRectangleParamInput(Param_Rectangle param_Rectangle) : base(param_Rectangle)
        {
        }

        protected GHRectangleParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            return new ApeCommon.Adapters.RectanglePickerBinder(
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

        protected override Rectangle3d GetTransformObject(Rectangle3d obj, Transform xForm)
        {
            // Rectangle3d is a struct, so clone is a copy and the caller's rectangle is left
            // unchanged.
            var clone = obj;
            clone.Transform(xForm);
            return clone;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Always returns Default without prompting, whatever the access mode or value count.
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.Rectangle;

        /// <summary>
        /// Yields one GH_Rectangle for each stored rectangle, in ParamValue order.
        /// </summary>
        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_Rectangle(pv));
    }
}
