/*
 * Lets a circle input be set from a picker control or from the Rhino command line. On the command
 * line the user picks a circular curve or types the GUID of one. The curve is then turned into a
 * Circle within model tolerance, moved by the command transform in GetTransformObject, and stored
 * as the only value. GetGooCollection exposes the stored circles to Grasshopper as GH_Circle goo.
 */
using ApeCommon.Adapters;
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

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHCircleParamInput : GHSimpleGeometryInput<Circle>
    {
        /// <summary>
        /// Null when the wrapped Grasshopper object is not a Param_Circle.
        /// </summary>
        public Param_Circle ParamCircle => GrasshopperComponent as Param_Circle;

        /// <summary>
        /// Constructor for GHCircleParamInput, creates a new instance of the class with the specified Param_Circle object.
        /// </summary>
        /// <param name="paramCircle">The Param_Circle object to be used in the constructor.</param>
        public GHCircleParamInput(Param_Circle paramCircle) : base(paramCircle) { }

        /// <summary>
        /// Deserialising constructor for GHCircleParamInput
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected GHCircleParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The picker receives valueForBinder and the Value PropertyInfo from GHInputBase, and
            // may hold several circles only for list access.
            return new CirclePickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        protected override Circle GetTransformObject(Circle obj, Transform xForm)
        {
            // Circle is a struct, so only the local copy is transformed, and that copy is
            // returned.
            Circle c = obj;
            c.Transform(xForm);
            return c;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // A list input is only prompted for when it holds exactly one circle; with zero or two
            // or more values the method returns Default.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                GetObject go = new GetObject();
                go.SetCommandPrompt("Select circle " + Name + ", or enter GUID of existing Circle Curve");
                go.AcceptNothing(true);
                go.AcceptString(true);
                // The viewport filter admits only curves that are circles within the model's
                // absolute tolerance; GUID entry is not filtered here and relies on TryGetCircle
                // below.
                go.SetCustomGeometryFilter((x, y, z) => (y is Curve c && c.IsCircle(doc.ModelAbsoluteTolerance)));
                go.Get();

                // An empty entry counts as Success; it picks nothing and ends in Default.
                if (go.CommandResult() != Result.Success) return CommandLineResult.Cancelled;
                Curve curve = null;

                if (go.Result() == GetResult.String)
                {
                    try
                    {
                        Guid guid = Guid.Parse(go.StringResult());
                        RhinoObject obj = doc.Objects.Find(guid);
                        if (obj == null)
                        {
                            RhinoApp.WriteLine($"Object with Id {guid} not found in document");
                            return CommandLineResult.Failed;
                        }

                        // If the GUID names a non-curve object, curve stays null and the result is
                        // Default.
                        if (obj.Geometry is Curve c) curve = c;
                    }
                    catch (FormatException) { RhinoApp.WriteLine("Invalid Guid format"); return CommandLineResult.Failed; }
                    catch { return CommandLineResult.Failed; }
                }
                else if (go.Result() == GetResult.Object) curve = go.Object(0).Curve();

                // Curves that are circular only within tolerance are converted; the command-line
                // transform is applied to the result.
                if (curve != null && curve.TryGetCircle(out Circle circle, doc.ModelAbsoluteTolerance))
                {
                    // For example, a list input holding one circle of radius 2 that is given a
                    // picked circle of radius 5 ends up holding only the radius-5 circle.
                    ParamValue = new List<Circle> { GetTransformObject(circle, transform) };
                    return CommandLineResult.NewValue;
                }
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Circle;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Builds a GH_Circle for each stored circle as the sequence is enumerated.
            return ParamValue.Select(pv => new GH_Circle(pv));
        }
    }
}
