/*
 * Lets an arc input of a Grasshopper definition be set either from a UI picker or from the Rhino
 * command line. GetControlBinder gives the picker the current values and the Value property.
 * SetFromRhinoCommandLine accepts a picked arc curve or a typed GUID, turns the curve into an Arc
 * within model tolerance, and stores it through GetTransformObject. GetGooCollection wraps the
 * stored arcs as Grasshopper goo for the definition.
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
    public class GHArcParamInput : GHSimpleGeometryInput<Arc>
    {
        /// <summary>
        /// Null when the wrapped Grasshopper object is not a Param_Arc.
        /// </summary>
        public Param_Arc ParamArc => GrasshopperComponent as Param_Arc;

        /// <summary>
        /// Constructor for GHArcParam, creates a new instance of the class with the specified Param_Arc object.
        /// </summary>
        /// <param name="paramArc">The Param_Arc object to be used in the constructor.</param>
        public GHArcParamInput(Param_Arc paramArc) : base(paramArc) { }

        /// <summary>
        /// Deserialising constructor for GHArcParam
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected GHArcParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The list flag is true only for list access, which lets the picker hold several arcs;
            // the PropertyInfo for Value is taken from GHInputBase rather than from this class.
            return new ArcPickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        protected override Arc GetTransformObject(Arc obj, Transform xForm)
        {
            // Arc is a struct, so the copy is transformed and returned while the caller's arc is
            // left as it was.
            Arc arc = obj;
            arc.Transform(xForm);
            return arc;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Only item inputs, or list inputs holding exactly one arc, are prompted for; a list
            // with zero or several values skips the prompt and returns Default.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                GetObject go = new GetObject();
                go.SetCommandPrompt("Select arc " + Name + ", or enter GUID of existing ArcCurve");
                go.AcceptNothing(true);
                go.AcceptString(true);
                // Only curves that are arcs within the document's absolute tolerance can be
                // clicked; a GUID typed as text bypasses this filter and is checked later by
                // TryGetArc.
                go.SetCustomGeometryFilter((x, y, z) => (y is Curve c && c.IsArc(doc.ModelAbsoluteTolerance)));
                go.Get();

                // Pressing Enter with nothing, allowed by AcceptNothing, counts as Success; it
                // picks nothing and ends in Default.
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

                        // An object that exists but is not a curve leaves curve null, so the call
                        // ends in Default rather than Failed.
                        if (obj.Geometry is Curve c) curve = c;
                    }
                    catch (FormatException) { RhinoApp.WriteLine("Invalid Guid format"); return CommandLineResult.Failed; }
                    catch { return CommandLineResult.Failed; }
                }
                else if (go.Result() == GetResult.Object) curve = go.Object(0).Curve();

                // As with the polysurface input, the command-line transform is applied to the arc.
                if (curve != null && curve.TryGetArc(out Arc arc, doc.ModelAbsoluteTolerance))
                {
                    // The stored list is replaced by a one-item list, so a previous arc is dropped
                    // rather than added to.
                    ParamValue = new List<Arc> { GetTransformObject(arc, transform) };
                    return CommandLineResult.NewValue;
                }
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Arc;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Select is lazy, so each GH_Arc is built only when the caller enumerates the result.
            return ParamValue.Select(pv => new GH_Arc(pv));
        }
    }
}
