/*
 * A serializable point input built on the simple geometry input base, for Grasshopper point
 * parameters. GetControlBinder binds a point picker to the base Value property, in list mode when
 * the parameter takes a list. From the Rhino command line the user picks one point, which is
 * transformed by the given transform and then assigned. Points are moved with GetTransformObject
 * and exposed to Grasshopper as GH_Point goo.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHPointParamInput : GHSimpleGeometryInput<Point3d>
    {
        /// <summary>
        /// This is null if the wrapped component isn't a Param_Point.
        /// </summary>
        public Param_Point ParamPoint => GrasshopperComponent as Param_Point;

        #region "Constructors"
        public GHPointParamInput(Param_Point paramPoint) : base(paramPoint) { }

        protected GHPointParamInput(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region "Override"
        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The picker writes through GHInputBase.Value by reflection. It switches to
            // multi-point picking only when ParamAccess is list.
            var property = typeof(GHInputBase).GetProperty("Value");
            return new PointPickerBinder(
                    Name,
                    Group,
                    valueForBinder,
                    ParamAccess == GH_ParamAccess.list,
                    displayOrder,
                    GlobalParameter,
                    this,
                    IsParent,
                    property,
                    owner
                );
        }

        /// <summary>
        /// Point3d is a struct, so the transformed copy is returned and the caller's point is left
        /// unchanged.
        /// </summary>
        protected override Point3d GetTransformObject(Point3d obj, Transform xForm)
        {
            var origin = obj;
            origin.Transform(xForm);
            return origin;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // A prompt appears only for item access or a list with exactly one value. A list
            // holding several points is left alone, and the result is Default.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                var getPoint = new GetPoint();
                getPoint.SetCommandPrompt("Select point " + Name);
                getPoint.AcceptNothing(true);
                getPoint.AcceptPoint(true);
                getPoint.Get();

                // Escape or another non-success result reports Cancelled and assigns nothing.
                if (getPoint.CommandResult() != Result.Success)
                    return CommandLineResult.Cancelled;

                var point = getPoint.Point();

                // An invalid point, which can occur when nothing is picked, skips the assignment
                // and falls through to Default.
                if (point.IsValid)
                {
                    // The picked point is moved by the given transform before being assigned, so
                    // Value holds it in the transformed space.
                    point.Transform(transform);
                    AssignValue(point);
                    return CommandLineResult.NewValue;
                }
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Point;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Each stored point is wrapped lazily as GH_Point when the sequence is enumerated.
            return ParamValue.Select(pv => new GH_Point(pv));
        }

        #endregion
    }



}
