/*
 * Lets a Grasshopper curve parameter be set either from a UI picker control or from the Rhino
 * command line. GetControlBinder gives the picker the untransformed curves for global parameters
 * and the current ones otherwise, and allows several picks only for list access.
 * SetFromRhinoCommandLine prompts for one curve, picked in a viewport or named by a typed GUID,
 * applies the given transform to it and stores it through AssignValue, which also refreshes the
 * untransformed snapshot kept by the geometry base class. GetGooCollection wraps each stored curve
 * as Grasshopper goo.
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
    public class GHCurveParamInput : GHGeometryInput<Curve>
    {
        /// <summary>
        /// Null when Value is not a list of curve lists, because the cast uses as.
        /// </summary>
        public List<List<Curve>> CurvesValue => Value as List<List<Curve>>;
        public Param_Curve Param_Curve => GrasshopperComponent as Param_Curve;

        public GHCurveParamInput(Param_Curve param_Curve) : base(param_Curve)
        {
        }

        public GHCurveParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            return new ApeCommon.Adapters.CurvePickerBinder(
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

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Prompts only for item access or for a list holding exactly one curve; lists with
            // zero or several values skip the prompt and return Default.
            if (this.ParamAccess == GH_ParamAccess.item || this.ParamValue.Count == 1)
            {
                // Initial get object
                var go = new GetObject();
                go.SetCommandPrompt("Select curve " + this.Name + ", or enter GUID of existing Curve");

                go.AcceptNothing(true);
                go.AcceptString(true); // Allow GUID input
                go.DisablePreSelect();
                // The filter limits viewport picks to curves; a typed GUID is not filtered, so the
                // type test further down checks it instead.
                go.GeometryFilter = ObjectType.Curve;

                // Get the input
                go.Get();

                // Check if the user cancelled
                if (go.CommandResult() != Result.Success)
                {
                    return CommandLineResult.Cancelled;
                }

                // A get result that is neither a string nor an object leaves curve null, which
                // ends in Default.
                Curve curve = null;

                // Check if we have already a result from the GetObject (if input directly a GUID)
                if (go.Result() == GetResult.String)
                {
                    try
                    {
                        Guid guid = Guid.Parse(go.StringResult());
                        var obj = doc.Objects.Find(guid);
                        if (obj == null)
                        {
                            RhinoApp.WriteLine($"Object with Id {guid} not found in document");
                            return CommandLineResult.Failed;
                        }
                        var geom = obj.Geometry;
                        // A GUID that names a non-curve object leaves curve null, so the method
                        // returns Default rather than Failed.
                        if (geom is Curve crv)
                        {
                            curve = crv;
                        }
                    }
                    catch (FormatException)
                    {
                        RhinoApp.WriteLine("Invalid Guid format");
                        return CommandLineResult.Failed;
                    }
                    catch
                    {
                        // Any other exception during the lookup gives Failed with no message
                        // written.
                        return CommandLineResult.Failed;
                    }
                }
                else if (go.Result() == GetResult.Object)
                {
                    //Otherwise the GetObject has retrieved the curve from viewport
                    curve = go.Object(0).Curve();
                }

                // Finished with selecting in rhino viewport, return back to window
                if (curve != null)
                {
                    // The transform is applied in place before storing, so the value handed to
                    // AssignValue is already transformed.
                    curve.Transform(transform);
                    this.AssignValue(curve);
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.Curve;

        /// <summary>
        /// Yields one GH_Curve for each stored curve, in ParamValue order.
        /// </summary>
        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_Curve(pv));
    }
}
