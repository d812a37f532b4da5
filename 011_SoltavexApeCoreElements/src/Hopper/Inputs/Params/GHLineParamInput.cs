/*
 * Lets a Grasshopper line parameter be set from a UI picker or from the Rhino command line,
 * storing Line structs. On the command line a linear curve is picked or named by GUID, reduced to
 * a line between its start and end points, transformed and written to ParamValue. Transforms work
 * on struct copies through GetTransformObject, which the simple-geometry base class also uses in
 * ApplyTransform.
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
    public class GHLineParamInput : GHSimpleGeometryInput<Line>
    {
        /// <summary>
        /// Null when the wrapped Grasshopper object is not a Param_Line.
        /// </summary>
        public Param_Line Param_Line => GrasshopperComponent as Param_Line;

        public GHLineParamInput(Param_Line param_Line) : base(param_Line)
        {
        }

        protected GHLineParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            return new ApeCommon.Adapters.LinePickerBinder(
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

        protected override Line GetTransformObject(Line obj, Transform xForm)
        {
            // Line is a struct, so clone is a copy and Transform changes only that copy; the
            // caller's line is left as it was.
            var clone = obj;
            clone.Transform(xForm);
            return clone;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Prompts only for item access or for a one-element list; any other count returns
            // Default without prompting.
            if (this.ParamAccess == GH_ParamAccess.item || this.ParamValue.Count == 1)
            {
                // Initial get object
                var go = new GetObject();
                go.SetCommandPrompt("Select line " + this.Name + ", or enter GUID of existing LineCurve");

                go.AcceptNothing(true);
                go.AcceptString(true); // Allow GUID input
                // Only curves that are linear within the document's absolute model tolerance can
                // be picked in a viewport.
                go.SetCustomGeometryFilter((x, y, z) =>
                    {
                        var linearCurve = y as Curve;
                        return linearCurve != null && linearCurve.IsLinear(doc.ModelAbsoluteTolerance);
                    });

                // Get the input
                go.Get();

                // Check if the user cancelled
                if (go.CommandResult() != Result.Success)
                {
                    return CommandLineResult.Cancelled;
                }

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
                        // The GUID path tests only for a curve, not for linearity; an object that
                        // is not a curve leaves curve null and the method returns Default.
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
                    // Only the endpoints are kept; the command-line transform is applied to the line.
                    this.ParamValue = new List<Line>() { GetTransformObject(new Line(curve.PointAtStart, curve.PointAtEnd), transform) };
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

            public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.Line;

        /// <summary>
        /// Yields one GH_Line for each stored line, in ParamValue order.
        /// </summary>
        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_Line(pv));
    }
}
